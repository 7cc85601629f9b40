/*
 * Starts homing for the actor when an action timeline reaches one of its homing entries. Each
 * event passes the actor and the entry's settings to the homing manager on the actor's controller,
 * which does the tracking. This class only schedules those registrations and keeps no state of its
 * own.
 */
using Rensaren.Tool.DataTable;
using Rensaren.GameFrame;
using App.Core;
using Rensaren.Core;
using UnityEngine;

namespace App
{
    /// <summary>
    /// アクション再生：ホーミング.
    /// </summary>
    public class ActPlaybackHoming : ActPlaybackBase<ActPlaybackHoming.Parameter>
    {
        /// <summary>
        /// The homing manager receives these settings unchanged. Defaults are TargetPlayer,
        /// Velocity mode, time 3, validAngle 90 and homingAngle 1.5; how they are applied is
        /// decided by the manager.
        /// </summary>
        [System.Serializable]
        public struct HomingParameter
        {
            public enum TargetMode
            {
                TargetPlayer,   // @note プレイヤーを追跡 デフォルト設定の仕様.
                TargetEnemy,    // @note 最寄の敵を追跡.
                Target          // @note 持ち主の敵AIのターゲットを追跡.
            };
            public enum HomingMode
            {
                Velocity,   // @note 速度に強制移動入力を上書 デフォルト設定の仕様.
                Rotation,   // @note 進行方向を回転
            };

            public TargetMode targetMode;
            public HomingMode homingMode;
            public float time;
            public float validAngle;
            public float homingAngle;

            public void Initialize()
            {
                targetMode = TargetMode.TargetPlayer;
                homingMode = HomingMode.Velocity;
                time = 3f;
                validAngle = 90f;
                homingAngle = 1.5f;
            }
        }

        /// <summary>
        /// Timeline entry; ordering comes from systemData.CompareTo.
        /// </summary>
        [System.Serializable]
        public struct Parameter : IActPlaybackParameter
        {
            public HomingParameter homingParameter;
            public ActPlaybackSystemParameter systemData;

            public void Initialize()
            {
                homingParameter.Initialize();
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
            SetArray(collection.dataHoming);
        }

        protected override void OnEvent(in Parameter current, int dataIndex)
        {
            // Requires actor.controller to be set; there is no null check here. Each event that
            // fires registers again.
            actor.controller.homingManager.Register(actor, current.homingParameter);
        }

        protected override void OnExit()
        {
        }
    }
}
