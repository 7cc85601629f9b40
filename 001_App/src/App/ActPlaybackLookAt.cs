/*
 * Turns the actor toward a look-at target when an action timeline reaches one of its look-at
 * entries, by registering the entry's settings with the controller's targetLookAt each time one
 * fires.
 */
using System;
using Rensaren.Tool.DataTable;
using Rensaren.GameFrame;
using App.Core;
using Rensaren.Core;
using UnityEngine;
using Cysharp.Threading.Tasks;

using App.ActorCartridge;
namespace App
{
    public class ActPlaybackLookAt : ActPlaybackBase<ActPlaybackLookAt.Parameter>
    {
        [System.Serializable]
        public struct Parameter : IActPlaybackParameter
        {
            public float duration;
            public float degreePerFrame;
            public float length;
            public float angle;
            public bool bEnableStickDirection;
            public ActPlaybackSystemParameter systemData;

            /// <summary>
            /// Defaults: duration 1/12, 10 degrees per frame, length 5 and angle 30.
            /// </summary>
            public void Initialize()
            {
                duration = 1f / 12f;
                degreePerFrame = 10f;
                length = 5f;
                angle = 30f;
                bEnableStickDirection = false;
            }
            public double startTime
            {
                get => systemData.start;
            }

            public void SetSystemData(double start, double end, int trackIndex)
            {
                systemData.SetData(start: start, end: end, trackIndex: trackIndex);
            }

            public int CompareTo(Parameter b)
            {
                return systemData.CompareTo(b.systemData);
            }
        }

        protected override void OnEntry(in ActPlaybackDataCollection collection)
        {
            SetArray(collection.dataLookAt);
        }

        protected override void OnEvent(in Parameter current, int dataIndex)
        {
            // The angle is doubled before registering, so an authored 30 arrives as 60.
            // actor.controller must be non-null.
            actor.controller.targetLookAt.Register(current.duration, current.degreePerFrame, current.length, current.angle * 2, current.bEnableStickDirection);
        }

        protected override void OnExit()
        {
        }
    }
}
