// Stand-in for UnityEngine.LowLevel.PlayerLoop / PlayerLoopSystem and the UnityEngine.PlayerLoop category and system types.
using System;

namespace UnityEngine.LowLevel
{
    public struct PlayerLoopSystem
    {
        public delegate void UpdateFunction();
        public Type type;
        public PlayerLoopSystem[] subSystemList;
        public UpdateFunction updateDelegate;
        public override string ToString() => type?.Name;
    }

    public static class PlayerLoop
    {
        internal static PlayerLoopSystem s_current = GetDefaultPlayerLoop();
        public static PlayerLoopSystem GetCurrentPlayerLoop() => Copy(s_current);
        public static void SetPlayerLoop(PlayerLoopSystem loop) => s_current = Copy(loop);
        // The engine's categories in order; its own systems are recognised by type in StandIn.Engine.
        public static PlayerLoopSystem GetDefaultPlayerLoop()
        {
            // Each category gets only the few systems listed here, and no system has an update
            // function. In Unity, the default loop fills every category with its native systems.
            PlayerLoopSystem Cat(Type t, params Type[] subs) => new PlayerLoopSystem { type = t, subSystemList = Array.ConvertAll(subs, s => new PlayerLoopSystem { type = s }) };
            return new PlayerLoopSystem
            {
                subSystemList = new[]
                {
                    Cat(typeof(UnityEngine.PlayerLoop.TimeUpdate)),
                    Cat(typeof(UnityEngine.PlayerLoop.Initialization)),
                    Cat(typeof(UnityEngine.PlayerLoop.EarlyUpdate)),
                    Cat(typeof(UnityEngine.PlayerLoop.FixedUpdate), typeof(UnityEngine.PlayerLoop.FixedUpdate.ScriptRunBehaviourFixedUpdate), typeof(UnityEngine.PlayerLoop.FixedUpdate.PhysicsFixedUpdate)),
                    Cat(typeof(UnityEngine.PlayerLoop.PreUpdate)),
                    Cat(typeof(UnityEngine.PlayerLoop.Update), typeof(UnityEngine.PlayerLoop.Update.ScriptRunDelayedStartupFrame), typeof(UnityEngine.PlayerLoop.Update.ScriptRunBehaviourUpdate), typeof(UnityEngine.PlayerLoop.Update.ScriptRunDelayedDynamicFrameRate)),
                    Cat(typeof(UnityEngine.PlayerLoop.PreLateUpdate), typeof(UnityEngine.PlayerLoop.PreLateUpdate.ScriptRunBehaviourLateUpdate)),
                    Cat(typeof(UnityEngine.PlayerLoop.PostLateUpdate)),
                }
            };
        }
        static PlayerLoopSystem Copy(PlayerLoopSystem s)
        {
            if (s.subSystemList != null) s.subSystemList = Array.ConvertAll(s.subSystemList, Copy);
            return s;
        }
    }
}

namespace UnityEngine.PlayerLoop
{
    public struct TimeUpdate { }
    public struct Initialization { }
    public struct EarlyUpdate { }
    public struct FixedUpdate { public struct ScriptRunBehaviourFixedUpdate { } public struct PhysicsFixedUpdate { } }
    public struct PreUpdate { }
    public struct Update { public struct ScriptRunDelayedStartupFrame { } public struct ScriptRunBehaviourUpdate { } public struct ScriptRunDelayedDynamicFrameRate { } }
    public struct PreLateUpdate { public struct ScriptRunBehaviourLateUpdate { } }
    public struct PostLateUpdate { }
}
