/*
 * Adds nine custom systems to Unity's player loop at startup, each exposing a static Action event
 * that fires at a fixed point within a frame phase. RegistlationPlayerLoop clears all the events,
 * then walks the loop's top-level phases alongside callbackTable. It splices each table entry into
 * the matching phase's subsystem list and applies the edited loop with SetPlayerLoop. Other code
 * subscribes to a struct's function event to run at that point every frame.
 */
using UnityEngine;
using UnityEngine.LowLevel;
using UnityEngine.PlayerLoop;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Rensaren.Core
{
    public class PlayerLoop
    {
        /// <summary>
        /// BeforeSplashScreen runs this once when the player starts, before the first scene loads.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSplashScreen)]
        static void InitBeforeSplashScreen()
        {
            RegistlationPlayerLoop();
        }

        /// <summary>
        /// Each Rensaren struct is only a type tag for PlayerLoopSystem.type plus a static event.
        /// callback raises the event and is the delegate Unity calls; initialize drops every
        /// subscriber. This one is appended at the end of the TimeUpdate phase.
        /// </summary>
        public struct RensarenTimeUpdate
        {
            public static event Action function;
            public static void callback()
            {
                function?.Invoke();
            }
            public static void initialize()
            {
                function = null;
            }
        }

        /// <summary>
        /// Appended at the end of the Initialization phase.
        /// </summary>
        public struct RensarenInitialization
        {
            public static event Action function;
            public static void callback()
            {
                function?.Invoke();
            }
            public static void initialize()
            {
                function = null;
            }
        }

        /// <summary>
        /// Appended at the end of the EarlyUpdate phase.
        /// </summary>
        public struct RensarenEarlyUpdate
        {
            public static event Action function;
            public static void callback()
            {
                function?.Invoke();
            }
            public static void initialize()
            {
                function = null;
            }
        }

        /// <summary>
        /// Inserted right after ScriptRunBehaviourFixedUpdate, so it runs after the MonoBehaviour
        /// FixedUpdate calls of each fixed step.
        /// </summary>
        public struct RensarenFixedUpdate
        {
            public static event Action function;
            public static void callback()
            {
                function?.Invoke();
            }
            public static void initialize()
            {
                function = null;
            }
        }

        /// <summary>
        /// Appended to FixedUpdate after the entry above has been inserted, so it is the last of
        /// the two FixedUpdate hooks.
        /// </summary>
        public struct RensarenFixedUpdateLast
        {
            public static event Action function;
            public static void callback()
            {
                function?.Invoke();
            }
            public static void initialize()
            {
                function = null;
            }
        }

        /// <summary>
        /// Appended at the end of the PreUpdate phase.
        /// </summary>
        public struct RensarenPreUpdate
        {
            public static event Action function;
            public static void callback()
            {
                function?.Invoke();
            }
            public static void initialize()
            {
                function = null;
            }
        }

        /// <summary>
        /// Inserted right after ScriptRunBehaviourUpdate, so it runs after the MonoBehaviour Update
        /// calls.
        /// </summary>
        public struct RensarenUpdate
        {
            public static event Action function;
            public static void callback()
            {
                function?.Invoke();
            }
            public static void initialize()
            {
                function = null;
            }
        }

        /// <summary>
        /// Inserted in PreLateUpdate right after ScriptRunBehaviourLateUpdate.
        /// </summary>
        public struct RensarenLateUpdate
        {
            public static event Action function;
            public static void callback()
            {
                function?.Invoke();
            }
            public static void initialize()
            {
                function = null;
            }
        }

        /// <summary>
        /// Appended at the end of the PostLateUpdate phase.
        /// </summary>
        public struct RensarenPostLateUpdate
        {
            public static event Action function;
            public static void callback()
            {
                function?.Invoke();
            }
            public static void initialize()
            {
                function = null;
            }
        }


        /// <summary>
        /// One insertion request. category is the top-level phase type, and insertPoint is the
        /// subsystem to insert after, or null to append at the end of the phase.
        /// </summary>
        public class PlayerLoopInsertData
        {
            public Type category;
            public Type insertPoint;
            public PlayerLoopSystem playerLoopSystem;
        }


        /// <summary>
        /// This runs on every registration, so any handler subscribed before RegistlationPlayerLoop
        /// runs is discarded.
        /// </summary>
        static void initializeEntryPoints()
        {
            RensarenTimeUpdate.initialize();
            RensarenInitialization.initialize();
            RensarenEarlyUpdate.initialize();
            RensarenFixedUpdate.initialize();
            RensarenFixedUpdateLast.initialize();
            RensarenPreUpdate.initialize();
            RensarenUpdate.initialize();
            RensarenLateUpdate.initialize();
            RensarenPostLateUpdate.initialize();
        }


        /// <summary>
        /// Entries must follow the phase order of the current player loop, because registration
        /// walks this table with one index that only moves forward. If an entry's phase is never
        /// met in that order, that entry and every later one are skipped. Entries for the same
        /// phase must be adjacent and listed in insertion order.
        /// </summary>
        static PlayerLoopInsertData[] callbackTable =
        {
            new PlayerLoopInsertData()
            {
                category        = typeof(UnityEngine.PlayerLoop.TimeUpdate),
                insertPoint     = null,
                playerLoopSystem= new PlayerLoopSystem()
                {
                    type            = typeof(RensarenTimeUpdate),
                    updateDelegate  = RensarenTimeUpdate.callback
                }
            },
            new PlayerLoopInsertData()
            {
                category        = typeof(UnityEngine.PlayerLoop.Initialization),
                insertPoint     = null,
                playerLoopSystem= new PlayerLoopSystem()
                {
                    type            = typeof(RensarenInitialization),
                    updateDelegate  = RensarenInitialization.callback
                }
            },
            new PlayerLoopInsertData()
            {
                category        = typeof(UnityEngine.PlayerLoop.EarlyUpdate),
                insertPoint     = null,
                playerLoopSystem= new PlayerLoopSystem()
                {
                    type = typeof(RensarenEarlyUpdate),
                    updateDelegate = RensarenEarlyUpdate.callback
                }
            },
            new PlayerLoopInsertData()
            {
                category = typeof(UnityEngine.PlayerLoop.FixedUpdate),
                insertPoint = typeof(UnityEngine.PlayerLoop.FixedUpdate.ScriptRunBehaviourFixedUpdate),
                playerLoopSystem = new PlayerLoopSystem()
                {
                    type = typeof(RensarenFixedUpdate),
                    updateDelegate = RensarenFixedUpdate.callback
                }
            },
            new PlayerLoopInsertData()
            {
                category = typeof(UnityEngine.PlayerLoop.FixedUpdate),
                insertPoint = null,
                playerLoopSystem = new PlayerLoopSystem()
                {
                    type = typeof(RensarenFixedUpdateLast),
                    updateDelegate = RensarenFixedUpdateLast.callback
                }
            },
            new PlayerLoopInsertData()
            {
                category = typeof(UnityEngine.PlayerLoop.PreUpdate),
                insertPoint = null,
                playerLoopSystem = new PlayerLoopSystem()
                {
                    type = typeof(RensarenPreUpdate),
                    updateDelegate = RensarenPreUpdate.callback
                }
            },
            new PlayerLoopInsertData()
            {
                category = typeof(UnityEngine.PlayerLoop.Update),
                insertPoint = typeof(UnityEngine.PlayerLoop.Update.ScriptRunBehaviourUpdate),
                playerLoopSystem = new PlayerLoopSystem()
                {
                    type = typeof(RensarenUpdate),
                    updateDelegate = RensarenUpdate.callback
                }
            },
            new PlayerLoopInsertData()
            {
                category = typeof(UnityEngine.PlayerLoop.PreLateUpdate),
                insertPoint = typeof(UnityEngine.PlayerLoop.PreLateUpdate.ScriptRunBehaviourLateUpdate),
                playerLoopSystem = new PlayerLoopSystem()
                {
                    type = typeof(RensarenLateUpdate),
                    updateDelegate = RensarenLateUpdate.callback
                }
            },
            new PlayerLoopInsertData()
            {
                category = typeof(UnityEngine.PlayerLoop.PostLateUpdate),
                insertPoint = null,
                playerLoopSystem = new PlayerLoopSystem()
                {
                    type = typeof(RensarenPostLateUpdate),
                    updateDelegate = RensarenPostLateUpdate.callback
                }
            },
        };

        static void RegistlationPlayerLoop()
        {
            PlayerLoopSystem	playerLoops = UnityEngine.LowLevel.PlayerLoop.GetCurrentPlayerLoop();
            initializeEntryPoints();

            // idx carries over from one phase to the next; the inner loop consumes each
            // consecutive entry whose category equals the current phase.
            int idx = 0;
            for (int j = 0; j < playerLoops.subSystemList.Length; j++)
            {
                var categoryLoop = playerLoops.subSystemList[j];

                for(; idx < callbackTable.Length && callbackTable[idx].category == categoryLoop.type; idx++)
                {
                    // The list is rebuilt from categoryLoop, which is updated after each insert,
                    // so the second FixedUpdate entry sees the first one already in place.
                    var list = new List<PlayerLoopSystem>(categoryLoop.subSystemList);
                    int insertIndex = list.Count;

                    if(callbackTable[idx].insertPoint != null)
                    {
                        // If the insert point is not in this phase, insertIndex stays -1 and
                        // List.Insert throws ArgumentOutOfRangeException, so SetPlayerLoop is
                        // never reached.
                        insertIndex = -1;

                        for (int i = 0; i < list.Count; ++i)
                        {
                            if (list[i].type == callbackTable[idx].insertPoint)
                            {
                                insertIndex = i + 1;
                                break;
                            }
                        }
                    }

                    // A system of the same type already in this phase is left alone, so
                    // registering on a loop that already holds the hooks adds no duplicates.
                    bool isRegister = false;
                    for(int i=0;i<list.Count;i++)
                    {
                        if(list[i].type == callbackTable[idx].playerLoopSystem.type)
                        {
                            isRegister = true;
                            break;
                        }
                    }

                    if(!isRegister)
                    {
                        list.Insert(insertIndex, callbackTable[idx].playerLoopSystem);
                        // PlayerLoopSystem is a struct, so the edited copy has to be stored back
                        // into the parent's array.
                        categoryLoop.subSystemList = list.ToArray();
                        playerLoops.subSystemList[j] = categoryLoop;
                    }
                }
            }

            // Nothing changes in Unity until the edited loop is applied here.
            UnityEngine.LowLevel.PlayerLoop.SetPlayerLoop(playerLoops);
        }

        /// <summary>
        /// Conditional removes every call to this method unless PLAYERLOOP_DEBUG is defined. It
        /// logs each phase name followed by its subsystems, one per line.
        /// </summary>
        [Conditional("PLAYERLOOP_DEBUG")]
        private static void print(in PlayerLoopSystem playerLoop)
        {
            var sb = new System.Text.StringBuilder();

            foreach (var categoryLoop in playerLoop.subSystemList)
            {
                sb.AppendFormat("------{0}------ {1}\n", categoryLoop.type.Name, categoryLoop.type);

                foreach (var loop in categoryLoop.subSystemList)
                {
                    sb.AppendFormat("{0}.{1}\n", categoryLoop.type.Name, loop.type.Name);
                }
            }

            Debug.Log(sb.ToString());
        }
    }
}
