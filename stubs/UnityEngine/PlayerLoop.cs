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
        public IntPtr updateFunction;
        public IntPtr loopConditionFunction;
        public override string ToString() => type?.Name;
    }

    public static class PlayerLoop
    {
        internal static PlayerLoopSystem s_current = GetDefaultPlayerLoop();
        public static PlayerLoopSystem GetCurrentPlayerLoop() => Copy(s_current);
        public static void SetPlayerLoop(PlayerLoopSystem loop) => s_current = Copy(loop);
        public static PlayerLoopSystem GetDefaultPlayerLoop()
        {
            PlayerLoopSystem Cat(Type t, params Type[] subs) => new PlayerLoopSystem { type = t, subSystemList = Array.ConvertAll(subs, s => new PlayerLoopSystem { type = s }) };
            return new PlayerLoopSystem
            {
                subSystemList = new[]
                {
                    Cat(typeof(UnityEngine.PlayerLoop.TimeUpdate), typeof(UnityEngine.PlayerLoop.TimeUpdate.WaitForLastPresentationAndUpdateTime)),
                    Cat(typeof(UnityEngine.PlayerLoop.Initialization), typeof(UnityEngine.PlayerLoop.Initialization.PlayerUpdateTime), typeof(UnityEngine.PlayerLoop.Initialization.SynchronizeInputs)),
                    Cat(typeof(UnityEngine.PlayerLoop.EarlyUpdate), typeof(UnityEngine.PlayerLoop.EarlyUpdate.UpdatePreloading), typeof(UnityEngine.PlayerLoop.EarlyUpdate.UpdateInputManager)),
                    Cat(typeof(UnityEngine.PlayerLoop.FixedUpdate), typeof(UnityEngine.PlayerLoop.FixedUpdate.ScriptRunBehaviourFixedUpdate), typeof(UnityEngine.PlayerLoop.FixedUpdate.ScriptRunDelayedFixedFrameRate)),
                    Cat(typeof(UnityEngine.PlayerLoop.PreUpdate), typeof(UnityEngine.PlayerLoop.PreUpdate.PhysicsUpdate), typeof(UnityEngine.PlayerLoop.PreUpdate.NewInputUpdate)),
                    Cat(typeof(UnityEngine.PlayerLoop.Update), typeof(UnityEngine.PlayerLoop.Update.ScriptRunDelayedStartupFrame), typeof(UnityEngine.PlayerLoop.Update.ScriptRunBehaviourUpdate), typeof(UnityEngine.PlayerLoop.Update.ScriptRunDelayedDynamicFrameRate)),
                    Cat(typeof(UnityEngine.PlayerLoop.PreLateUpdate), typeof(UnityEngine.PlayerLoop.PreLateUpdate.ScriptRunBehaviourLateUpdate)),
                    Cat(typeof(UnityEngine.PlayerLoop.PostLateUpdate), typeof(UnityEngine.PlayerLoop.PostLateUpdate.PlayerSendFrameComplete), typeof(UnityEngine.PlayerLoop.PostLateUpdate.FinishFrameRendering)),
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
    public struct TimeUpdate { public struct WaitForLastPresentationAndUpdateTime { } }
    public struct Initialization { public struct PlayerUpdateTime { } public struct SynchronizeInputs { } }
    public struct EarlyUpdate { public struct UpdatePreloading { } public struct UpdateInputManager { } }
    public struct FixedUpdate { public struct ScriptRunBehaviourFixedUpdate { } public struct ScriptRunDelayedFixedFrameRate { } }
    public struct PreUpdate { public struct PhysicsUpdate { } public struct NewInputUpdate { } }
    public struct Update { public struct ScriptRunDelayedStartupFrame { } public struct ScriptRunBehaviourUpdate { } public struct ScriptRunDelayedDynamicFrameRate { } }
    public struct PreLateUpdate { public struct ScriptRunBehaviourLateUpdate { } }
    public struct PostLateUpdate { public struct PlayerSendFrameComplete { } public struct FinishFrameRendering { } }
}
