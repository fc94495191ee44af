/*
 * Holds the kernel scene's name as a static string.
 */
namespace SolneDex.Bubble
{
    public static class Definition
    {
        public static string KernelSceneName = "KernelScene";
    }
}
