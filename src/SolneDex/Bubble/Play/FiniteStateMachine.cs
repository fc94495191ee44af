/*
 * Holds named states whose enter, update and exit callbacks are plain delegates, either set by
 * hand after AddEmptyState or bound by reflection in AddState. TriggerState runs the current
 * state's exit, switches, then runs the new state's enter; Update runs only the current state's
 * update and must be called by the owner each frame. Callbacks that are not found stay null and
 * are skipped.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// Named states with enter / update / exit callbacks.
    /// AddState binds the methods NAME_OnEnter, NAME_OnUpdate and NAME_OnExit
    /// of the target (the machine itself when none is given, e.g. a nested subclass).
    /// </summary>
    public class FiniteStateMachine
    {
        public class FsmState
        {
            public Action OnEnter;
            public Action OnUpdate;
            public Action OnExit;
        }

        /// <summary>
        /// Instance methods of any visibility can be bound, so the state methods may be private.
        /// </summary>
        private const BindingFlags BIND_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private readonly Dictionary<string, FsmState> m_states = new Dictionary<string, FsmState>();
        private readonly object m_target;

        public string m_name { get; private set; }
        public FsmState m_curState { get; private set; }

        public FiniteStateMachine(string name, object target = null)
        {
            m_name = name;
            // With no target the machine binds methods on itself, which lets a subclass declare
            // its state methods.
            m_target = target ?? this;
        }

        public FsmState AddEmptyState(string name)
        {
            var state = new FsmState();
            // Adding a name again replaces the earlier state; if that one was current, m_curState
            // still holds the old object.
            m_states[name] = state;
            return state;
        }

        public FsmState AddState(string name)
        {
            var state = AddEmptyState(name);
            // For "Idle" this binds Idle_OnEnter, Idle_OnUpdate and Idle_OnExit; a missing one
            // leaves that callback null.
            state.OnEnter = BindMethod(name + "_OnEnter");
            state.OnUpdate = BindMethod(name + "_OnUpdate");
            state.OnExit = BindMethod(name + "_OnExit");
            return state;
        }

        private Action BindMethod(string methodName)
        {
            // Each base type is searched with DeclaredOnly, because GetMethod does not return
            // private methods declared on base classes.
            for (var type = m_target.GetType(); type != null; type = type.BaseType)
            {
                // Only parameterless methods match; an overload that takes arguments is ignored.
                var method = type.GetMethod(methodName, BIND_FLAGS | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    return (Action)Delegate.CreateDelegate(typeof(Action), m_target, method);
                }
            }
            return null;
        }

        public void TriggerState(string name)
        {
            FsmState next;
            if (!m_states.TryGetValue(name, out next))
            {
                // An unknown name leaves the current state as it was and runs no callbacks.
                Debug.LogError(m_name + ": unknown state " + name);
                return;
            }

            if (m_curState != null && m_curState.OnExit != null)
            {
                // Exit runs before the switch, so the old state is still current inside it;
                // triggering the current state again runs its exit and then its enter.
                m_curState.OnExit();
            }
            // Set before OnEnter, so a TriggerState called from OnEnter switches on from the new
            // state.
            m_curState = next;
            if (next.OnEnter != null)
            {
                next.OnEnter();
            }
        }

        public void Update()
        {
            if (m_curState != null && m_curState.OnUpdate != null)
            {
                m_curState.OnUpdate();
            }
        }
    }
}
