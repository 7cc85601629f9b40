/*
 * Checks that the Core player-loop systems each run once per frame, interleaved with the
 * MonoBehaviour callbacks in a fixed order. Each test resets the StandIn engine and boots it from
 * the Core assembly. It then appends a recorder to every system's function delegate and reads the
 * shared call log after running frames. The second test boots twice and counts the calls, to show
 * that registering again does not insert any system a second time.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using CorePlayerLoop = Rensaren.Core.PlayerLoop;

namespace Rensaren.Tests.Core
{
    public class PlayerLoopTests
    {
        /// <summary>
        /// Static so that the Recorder component, which the engine creates and calls, writes into
        /// the same log the test reads.
        /// </summary>
        static readonly List<string> s_calls = new List<string>();

        class Recorder : MonoBehaviour
        {
            void FixedUpdate() => s_calls.Add("FixedUpdate");
            void Update() => s_calls.Add("Update");
            void LateUpdate() => s_calls.Add("LateUpdate");
        }

        static void Hook()
        {
            CorePlayerLoop.RensarenTimeUpdate.function += () => s_calls.Add("R.TimeUpdate");
            CorePlayerLoop.RensarenInitialization.function += () => s_calls.Add("R.Initialization");
            CorePlayerLoop.RensarenEarlyUpdate.function += () => s_calls.Add("R.EarlyUpdate");
            CorePlayerLoop.RensarenFixedUpdate.function += () => s_calls.Add("R.FixedUpdate");
            CorePlayerLoop.RensarenFixedUpdateLast.function += () => s_calls.Add("R.FixedUpdateLast");
            CorePlayerLoop.RensarenPreUpdate.function += () => s_calls.Add("R.PreUpdate");
            CorePlayerLoop.RensarenUpdate.function += () => s_calls.Add("R.Update");
            CorePlayerLoop.RensarenLateUpdate.function += () => s_calls.Add("R.LateUpdate");
            CorePlayerLoop.RensarenPostLateUpdate.function += () => s_calls.Add("R.PostLateUpdate");
        }

        /// <summary>
        /// Twelve entries: the nine systems hooked above plus the three Recorder callbacks, each
        /// expected exactly once per frame.
        /// </summary>
        static readonly string[] s_frame =
        {
            "R.TimeUpdate", "R.Initialization", "R.EarlyUpdate", "FixedUpdate", "R.FixedUpdate", "R.FixedUpdateLast",
            "R.PreUpdate", "Update", "R.Update", "LateUpdate", "R.LateUpdate", "R.PostLateUpdate",
        };

        [Fact]
        public void SystemsRunEachFrameInTheEngineOrder()
        {
            StandIn.Engine.Reset();
            StandIn.Engine.Boot(typeof(CorePlayerLoop).Assembly);
            Hook();
            new GameObject("recorder").AddComponent<Recorder>();
            // Clearing after setup drops any calls made while hooking and adding the component, so
            // only frame calls are counted.
            s_calls.Clear();

            StandIn.Engine.Frames(2);

            // Two slices of twelve cover frame one and frame two. GetRange throws if fewer than 24
            // calls were logged.
            Assert.Equal(s_frame, s_calls.GetRange(0, s_frame.Length));
            Assert.Equal(s_frame, s_calls.GetRange(s_frame.Length, s_frame.Length));
        }

        [Fact]
        public void RegisteringTwiceAddsNoDuplicateSystems()
        {
            StandIn.Engine.Reset();
            StandIn.Engine.Boot(typeof(CorePlayerLoop).Assembly);
            StandIn.Engine.Boot(typeof(CorePlayerLoop).Assembly);
            Hook();
            s_calls.Clear();

            StandIn.Engine.Frame();

            // No Recorder here, so one frame should log only the nine hooks. A system inserted
            // again by the second Boot would push the count above 9.
            Assert.Equal(9, s_calls.Count);
        }
    }
}
