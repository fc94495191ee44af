// Stand-in for the EasyEditor inspector extension (EasyEditor): own code. The attribute only marks a member for
// the Unity editor's inspector; there is no editor here.
using System;

namespace EasyEditor
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class InspectorAttribute : Attribute { }
}
