using Rensaren.Tool.DataTable;
using Rensaren.GameFrame;
using App.Core;
using Rensaren.Core;
using System;
using UnityEngine;

#if UNITY_EDITOR
using Rensaren.ToolData;
#endif


namespace App
{
    /// <summary>
    /// アクションの同期ゲームメッセージ.
    /// </summary>
    public class ActPlaybackInGameMessage : ActPlaybackBase<ActPlaybackInGameMessage.Parameter>
    {
        [System.Serializable]
        public struct InGameMessageParameter
        {
            public DataTableMessage.ID id;
            public Vector3 value;
            public void Initialize()
            {
                id = DataTableMessage.ID.NONE;
                value = Vector3.zero;
            }

            public override string ToString()
            {
                return string.Format("id:{0} value:{1} ", id, value);
            }
        }

        [System.Serializable]
        public struct Parameter : IActPlaybackParameter
        {
            public InGameMessageParameter inGameMessageParameter;
            public ActPlaybackSystemParameter systemData;


            public void Initialize()
            {
                inGameMessageParameter.Initialize();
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
            SetArray(collection.dataInGameMessage);
        }

        protected override void OnEvent(in Parameter current, int dataIndex)
        {
            var message = new GameManagerMessage.Packet(
                current.inGameMessageParameter.id,
                0,
                current.inGameMessageParameter.value,
                actor,
                null
                );
            CartridgeBase<GameManager>.Instance.Send(message);
        }

        protected override void OnExit()
        {
        }
    }
}
