// The parts are built with their debug symbols; Conditional calls need them at the call site too.
#define RENSAREN_DEBUG_LOG
#define RENSAREN_DEBUG_ASSERT
#define RENSAREN_DEBUG_SCREENLOG
using System;
using System.Collections.Generic;
using System.IO;
using Rensaren.Core;
using UniRx;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;
using CoreAssert = Rensaren.Core.Assert;

namespace Rensaren.Tests.Core
{
    /// <summary>
    /// Small key set shared by the PoolList, Message and SpeedTable tests; None is 0, so Idle is 1
    /// and Run is 3.
    /// </summary>
    public enum Id { None, Idle, Walk, Run }
    /// <summary>
    /// Key comparer passed as a type argument to the SpeedTable base; two ids are equal only when
    /// the enum values match, and the hash is the enum's integer value, so distinct ids never
    /// collide.
    /// </summary>
    public class IdComparer : IEqualityComparer<Id>
    {
        public bool Equals(Id a, Id b) => a == b;
        public int GetHashCode(Id id) => (int)id;
    }
    /// <summary>
    /// Serializable payload whose single field matches the "value" entries in the SpeedTable JSON
    /// written below.
    /// </summary>
    [Serializable] public struct Speed { public float value; }

    public class CoreTests
    {
        // Writes a JSON asset where Resources.Load reads it.
        internal static void WriteResource(string path, string json)
        {
            // The asset lands at BaseDirectory/Resources/<path>.json; for "CoreTests/SpeedTable"
            // that is Resources/CoreTests/SpeedTable.json, and the nested folder is created first
            // because File.WriteAllText does not create directories.
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", path + ".json");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, json);
        }

        /// <summary>
        /// Runs the action with Console.Out swapped for a StringWriter and restores the old writer
        /// in finally, so output is captured and the console is put back even if the action throws.
        /// </summary>
        static string Captured(Action action)
        {
            var old = Console.Out;
            var sw = new StringWriter();
            Console.SetOut(sw);
            try { action(); } finally { Console.SetOut(old); }
            return sw.ToString();
        }

        [Fact]
        public void Crc32OfIdle()
        {
            // ComputeInt gives the signed form of the checksum, and an empty byte array hashes to
            // 0; the checked variants agree with ComputeInt on "IDLE" but reject "I" and "9lives"
            // with ArgumentException.
            Assert.Equal(-357476191, CRC32.ComputeInt("IDLE"));
            Assert.Equal(0u, CRC32.Compute(new byte[0]));
            Assert.Equal(CRC32.ComputeInt("IDLE"), CRC32.ComputeIntWithCheck("IDLE"));
            Assert.Throws<ArgumentException>(() => CRC32.ComputeIntWithCheck("I"));
            Assert.Throws<ArgumentException>(() => CRC32.ComputeWithCheck("9lives"));
        }

        [Fact]
        public void StateMachineSwitchesOnUpdateAndCountsTime()
        {
            // Requests are queued rather than applied: activeState stays None until Update runs,
            // and after two requests the later one, Second, is the state entered.
            var sm = new StateMachineDemo();
            sm.Request((int)StateMachineDemo.State.First);
            sm.Request((int)StateMachineDemo.State.Second);
            Assert.Equal((int)StateMachineDemo.State.None, sm.activeState);

            sm.Update(0.5f);
            Assert.Equal((int)StateMachineDemo.State.Second, sm.activeState);
            Assert.True(sm.isFirstTime);

            // The switching Update(0.5) is not counted, so stateTime after the next Update(0.25)
            // is 0.25, and isFirstTime is true only on the update that entered the state.
            sm.Update(0.25f);
            Assert.Equal(0.25f, sm.stateTime);
            Assert.False(sm.isFirstTime);
        }

        [Fact]
        public void PoolListMovesNodesBetweenListsAndThePool()
        {
            // Capacity 2 means two Allocs use every node (restNodeCount 0), and a third Alloc
            // throws InvalidOperationException instead of growing.
            var pool = new PoolList<Id, string>(2);
            var a = pool.Alloc(Id.Idle, "a");
            pool.Alloc(Id.Walk, "b");
            Assert.Equal(0, pool.restNodeCount);
            Assert.Throws<InvalidOperationException>(() => pool.Alloc(Id.Idle, "c"));

            // Lending from Idle and returning under Run moves node a between lists: Idle ends
            // empty and Run's first node holds "a".
            pool.Lend(Id.Idle, a);
            pool.Return(Id.Run, a);
            Assert.Empty(pool.List(Id.Idle));
            Assert.Equal("a", pool.List(Id.Run).First.Value);

            // Remove clears the node's value and gives it back to the pool, raising restNodeCount
            // from 0 to 1.
            pool.Remove(Id.Run, a);
            Assert.Null(a.Value);
            Assert.Equal(1, pool.restNodeCount);
        }

        [Fact]
        public void RotateBufferKeepsTheNewestItems()
        {
            // With capacity 3, adding 1 to 4 drops the oldest value 1, and index 0 is the newest,
            // giving 4, 3, 2.
            var buffer = new RotateBuffer<int>(3);
            foreach (var i in new[] { 1, 2, 3, 4 }) buffer.Add(i);
            Assert.Equal(3, buffer.GetLength());
            Assert.Equal(new[] { 4, 3, 2 }, new[] { buffer.GetFromIndex(0), buffer.GetFromIndex(1), buffer.GetFromIndex(2) });
        }

        [Fact]
        public void MessageReachesEverySubscriber()
        {
            // Each subscriber receives the same packet in subscription order, so the list gets
            // argObject 5 first, then id Run.
            var message = new Message<Id>();
            var got = new List<object>();
            message.Reciver().Subscribe(p => got.Add(p.argObject));
            message.Reciver().Subscribe(p => got.Add(p.id));
            message.Sender().OnNext(new Message<Id>.Packet(Id.Run, 5));
            Assert.Equal(new object[] { 5, Id.Run }, got);
        }

        public class SpeedTable : DictionaryScriptableObjectBase<SpeedTable, Speed, Id, IdComparer> { }

        [Fact]
        public void DictionaryScriptableObjectAnswersFromItsLoadedAsset()
        {
            StandIn.Engine.Reset();
            // The JSON names the type by its nested assembly-qualified name and pairs m_keys with
            // m_datas by position; Data(Id.Run) answers 3 from the second entry, Data(0) answers
            // 0.5 from the first, and the dictionary holds both entries.
            WriteResource("CoreTests/SpeedTable", "{\"type\":\"Rensaren.Tests.Core.CoreTests+SpeedTable, Rensaren.Tests\","
                + "\"fields\":{\"m_keys\":[1,\"Run\"],\"m_datas\":[{\"value\":0.5},{\"value\":3}]}}");

            Assert.NotNull(Resources.Load<SpeedTable>("CoreTests/SpeedTable"));
            Assert.Equal(3f, SpeedTable.Data(Id.Run).value);
            Assert.Equal(0.5f, SpeedTable.Data(0).value);
            Assert.Equal(2, SpeedTable.Dictionary().Count);
        }

        class Game : SingletonBehaviour<Game> { }
        class Settings : SingletonScriptableObjectBase<Settings> { }
        class Counter { public int count; }

        [Fact]
        public void SingletonsFollowTheirObjectsLifetime()
        {
            StandIn.Engine.Reset();
            // The plain Singleton hands back one shared instance on every access.
            Singleton<Counter>.instance.count++;
            Assert.Same(Singleton<Counter>.instance, Singleton<Counter>.instance);

            // Game.instance is set once the component is added; the ready flag starts false and
            // follows SetReady and ResetReady.
            var game = new GameObject("game").AddComponent<Game>();
            Assert.Same(game, Game.instance);
            Assert.False(game.IsReady());
            game.SetReady();
            Assert.True(game.IsReady());
            game.ResetReady();
            Assert.False(game.IsReady());
            UnityEngine.Object.Destroy(game.gameObject);
            // Destroy takes effect at the end of a frame, so a frame must run before instance
            // reads null.
            StandIn.Engine.Frame();
            Assert.Null(Game.instance);

            var settings = ScriptableObject.CreateInstance<Settings>();
            Assert.Same(settings, Settings.instance);
            // DestroyImmediate clears the scriptable-object singleton at once, with no frame
            // needed.
            UnityEngine.Object.DestroyImmediate(settings);
            Assert.Null(Settings.instance);
        }

        [Fact]
        public void LogWritesCallerAndColor()
        {
            // Each line ends with two spaces and a bracketed caller; PutsR wraps the text in red,
            // and PutsWarningCheck prints in yellow only when its condition is false.
            var output = Captured(() =>
            {
                Log.Puts("plain");
                Log.PutsR("red");
                Log.PutsWarningCheck(true, "quiet");
                Log.PutsWarningCheck(false, "loud");
            });
            Assert.Contains("plain  [", output);
            Assert.Contains("<color=#FF0000>red  [", output);
            Assert.DoesNotContain("quiet", output);
            Assert.Contains("<color=#FFFF00>loud  [", output);
        }

        [Fact]
        public void AssertAndExceptionCheckThrowOnlyWhenTheCheckFails()
        {
            // Message callbacks run only on failure: IsNotNull on a live object never calls the
            // throwing callback, while the failing IsNull uses the callback's "late" as the
            // exception message.
            CoreAssert.IsTrue(true, "fine");
            CoreAssert.IsNotNull(new object(), () => throw new Exception("callback must not run"));
            var e = Assert.ThrowsAny<Exception>(() => CoreAssert.IsTrue(false, "broken"));
            Assert.Contains("broken", e.Message);
            Assert.Equal("late", Assert.ThrowsAny<Exception>(() => CoreAssert.IsNull(new object(), () => "late")).Message);

            // The format arguments are applied only on failure, turning "bad {0}" with 1 into "bad
            // 1"; Argument throws ArgumentException instead.
            ExceptionCheck.Expected(true, "unused {0}", 1);
            Assert.Equal("bad 1", Assert.Throws<Exception>(() => ExceptionCheck.Expected(false, "bad {0}", 1)).Message);
            Assert.Throws<ArgumentException>(() => ExceptionCheck.Argument(false, "arg"));
        }

        [Fact]
        public void ScreenLogGathersLinesForTheText()
        {
            StandIn.Engine.Reset();
            var text = new GameObject("log").AddComponent<TMPro.TextMeshProUGUI>();
            // Clear empties the gathered lines so only this test's lines reach the text; every
            // line ends with Environment.NewLine, and the coloured overload wraps its line in a
            // color tag built from the eight-digit hex value.
            ScreenLog.Clear();
            ScreenLog.Puts("fps {0}", 60);
            ScreenLog.Puts(0xFF0000FF, "hp {0}", 3);
            ScreenLog.OutPutToUnityText(text);
            Assert.Equal("fps 60" + Environment.NewLine + "<color=#FF0000FF>hp 3</color>" + Environment.NewLine, text.text);

            ScreenLog.Clear();
            ScreenLog.OutPutToUnityText(text);
            Assert.Equal("", text.text);
        }

        class Marker : MonoBehaviour { }

        [Fact]
        public void GameObjectExtensionsSearchTheHierarchy()
        {
            StandIn.Engine.Reset();
            var root = new GameObject("root");
            var a = new GameObject("a"); a.transform.SetParent(root.transform);
            var b = new GameObject("b"); b.transform.SetParent(root.transform);
            var deep = new GameObject("a"); deep.transform.SetParent(b.transform);
            deep.AddComponent<Marker>();
            deep.AddComponent<MeshRenderer>();

            // ExFindChild and ExFindChildren look at direct children only, so the deeper "a" under
            // b is found only by the Depth variants, where "*" matches any name.
            Assert.Same(a, root.ExFindChild("a"));
            Assert.Null(root.ExFindChild("missing"));
            Assert.Equal(new[] { a }, root.ExFindChildren("a"));
            Assert.Equal(new[] { a, deep }, root.ExFindChildrenDepth("a"));
            Assert.Equal(new[] { b, deep }, root.ExFindChildrenDepth("*").GetRange(1, 2));
            Assert.Same(deep, b.ExFindChildDepth("a"));
            Assert.Equal(new[] { deep }, root.ExFindChildrenDepthComponent<Marker>());
            var markers = new List<Marker>();
            root.ExFindComponentDepth(markers);
            Assert.Single(markers);

            // ExSafeAddComponent returns an existing component instead of adding a second, and
            // adds one where none exists.
            Assert.Same(deep.GetComponent<Marker>(), deep.ExSafeAddComponent<Marker>());
            Assert.True(root.ExSafeAddComponent<Marker>() != null && root.ExHasComponent<Marker>());
            // Visibility and activity reach the grandchild: its renderer is disabled and it
            // becomes inactive in the hierarchy.
            root.ExSetVisible(false, true);
            Assert.False(deep.GetComponent<Renderer>().enabled);
            root.ExSetActive(false);
            Assert.False(deep.activeInHierarchy);
        }

        [Fact]
        public void FloatAndStringExtensions()
        {
            // 5 is halfway along 0 to 10, mapping to 150 on 100 to 200; ExArrayRemap interpolates
            // between neighbouring keys (15 lies midway between the values 1 and 4, giving 2.5)
            // and clamps to the first and last values outside the keys.
            Assert.Equal(150f, 5f.ExRemap(0f, 10f, 100f, 200f));
            var keys = new[] { 0f, 10f, 20f };
            var values = new[] { 0f, 1f, 4f };
            Assert.Equal(2.5f, 15f.ExArrayRemap(keys, values));
            Assert.Equal(0f, (-5f).ExArrayRemap(keys, values));
            Assert.Equal(4f, 50f.ExArrayRemap(keys, values));
            Assert.Equal("a/b/", "a/b/c.png".ExWithoutFileName());
            Assert.Equal(1.35f, BodyInformation.defaultCapsule.TopCenter(Vector3.zero, Vector3.up).y, 4);
        }

        [Fact]
        public void RayCast3DFindsNothingInThePlainPhysics()
        {
            StandIn.Engine.Reset();
            // An empty world gives a hit count of 0 and no hit, and filling the result from a
            // default RaycastHit still leaves isHit false.
            Assert.Equal(0, RayCast3D.Raycast(out var hit, Vector3.zero, Vector3.forward * 5f, ~0));
            Assert.False(hit.isHit);
            hit.setInfoWithHitState(default(RaycastHit), Vector3.forward);
            Assert.False(hit.isHit);
        }
    }
}
