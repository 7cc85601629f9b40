// Stand-in engine: boots the parts ([RuntimeInitializeOnLoadMethod]) and runs frames through the current PlayerLoop.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.LowLevel;
using PL = UnityEngine.PlayerLoop;

namespace StandIn
{
    public static class Engine
    {
        public static event Action Resetting;
        public static event Action<Type> CategoryStarting;
        public static event Action<Type> CategoryFinished;
        public static int ErrorCount { get; internal set; }   // errors and exceptions logged (Debug.LogError/LogException) since start or Reset

        public static void Boot(params Assembly[] assemblies)
        {
            var order = new[] { RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded, RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad, RuntimeInitializeLoadType.AfterSceneLoad };
            var found = new List<KeyValuePair<RuntimeInitializeLoadType, MethodInfo>>();
            foreach (var a in assemblies)
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
                foreach (var t in types)
                    foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attr != null && m.GetParameters().Length == 0 && !m.ContainsGenericParameters) found.Add(new KeyValuePair<RuntimeInitializeLoadType, MethodInfo>(attr.loadType, m));
                    }
            }
            // All five load types run back to back in this call; unlike Unity, no scene is loaded
            // between BeforeSceneLoad and AfterSceneLoad, so those methods see the same world.
            foreach (var lt in order)
                foreach (var kv in found)
                    if (kv.Key == lt)
                    {
                        try { kv.Value.Invoke(null, null); }
                        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    }
        }

        public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }

        public static void Frame()
        {
            Time.Advance();
            var loop = PlayerLoop.s_current;
            if (loop.subSystemList != null)
                foreach (var category in loop.subSystemList)
                    // the fixed step runs as often as scaled time has gone on by it: once a frame, none while time stands still
                    for (int n = category.type == typeof(PL.FixedUpdate) ? Time.FixedSteps() : 1; n > 0; n--)
                    {
                        CategoryStarting?.Invoke(category.type);
                        Run(category);
                        CategoryFinished?.Invoke(category.type);
                    }
            World.RunCoroutines(true);
            World.ProcessDestroyQueue();
        }

        static void Run(PlayerLoopSystem system)
        {
            var t = system.type;
            if (t == typeof(PL.FixedUpdate.ScriptRunBehaviourFixedUpdate))
            {
                World.RunStarts();
                Time.s_inFixed = true;
                try { World.RunMessage("FixedUpdate"); } finally { Time.s_inFixed = false; }
            }
            else if (t == typeof(PL.FixedUpdate.PhysicsFixedUpdate)) Physics.Step(Time.fixedDeltaTime);
            else if (t == typeof(PL.Update.ScriptRunDelayedStartupFrame)) World.RunStarts();
            else if (t == typeof(PL.Update.ScriptRunBehaviourUpdate)) World.RunMessage("Update");
            else if (t == typeof(PL.Update.ScriptRunDelayedDynamicFrameRate)) World.RunCoroutines(false);
            else if (t == typeof(PL.PreLateUpdate.ScriptRunBehaviourLateUpdate)) World.RunMessage("LateUpdate");
            if (system.updateDelegate != null)
            {
                try { system.updateDelegate(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            if (system.subSystemList != null) foreach (var s in system.subSystemList) Run(s);
        }

        // Physics finds no contact by itself: a caller raises the engine's trigger message ("OnTriggerEnter", "OnTriggerStay",
        // "OnTriggerExit") for two touching colliders, and each side's object (and its body's object) gets it with the other collider.
        public static void RaiseTrigger(string message, Collider collider, Collider other)
        {
            if (!Touching(collider, other)) return;
            World.SendContact(collider, message, other);
            World.SendContact(other, message, collider);
        }
        // The same for "OnCollisionEnter"/"OnCollisionStay"/"OnCollisionExit", with one contact point (normal pointing toward collider's side).
        public static void RaiseCollision(string message, Collider collider, Collider other, Vector3 point, Vector3 normal)
        {
            if (!Touching(collider, other)) return;
            World.SendContact(collider, message, new Collision { m_Collider = other, m_Contacts = new[] { new ContactPoint { m_Point = point, m_Normal = normal } } });
            World.SendContact(other, message, new Collision { m_Collider = collider, m_Contacts = new[] { new ContactPoint { m_Point = point, m_Normal = -normal } } });
        }
        static bool Touching(Collider a, Collider b) => a != null && b != null && a.enabled && b.enabled && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy;

        public static void Reset()
        {
            World.Clear();
            Assets.Clear();
            PlayerLoop.s_current = PlayerLoop.GetDefaultPlayerLoop();
            Time.Reset();
            PlayerPrefs.Reset();
            UnityEngine.Random.Reset();
            Cursor.Reset();
            Application.Reset();
            ErrorCount = 0;
            Resetting?.Invoke();
        }
    }
}
