/*
 * Describes, as serialized inspector data, a sequence of elements that a gimmick runs in order and
 * repeats. The base LayoutParameterExecute returns null from Data. Each subclass keeps its own
 * serialized data field and overrides Data to return it, and that data class overrides executeList
 * to hand back its concrete element list typed as IReadOnlyList<IElementData>. Code holding only
 * the base type can then read the start mode, loop count, start delay, interruption flag and each
 * element's stopAfterExecute without knowing whether the elements are keyframes or spawns.
 */
using System;
using System.Collections.Generic;
using Rensaren.Core;
using UnityEngine;

namespace App
{
    /// <summary>
    /// 実行するギミックのレイアウトパラメーター：要素のリストを順に実行し、ループ回数だけ繰り返す。
    /// メッセージで実行・停止が切り替わる。
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterExecute")]
    public class LayoutParameterExecute : LayoutParameterGimmick
    {
        /// <summary>
        /// 実行する要素
        /// </summary>
        public interface IElementData
        {
            /// <summary>
            /// この要素を実行したら停止する
            /// </summary>
            bool stopAfterExecute { get; }
        }

        /// <summary>
        /// 実行の設定
        /// </summary>
        [Serializable]
        public class ExecuteData
        {
            /// <summary>
            /// Start ならすぐ実行、Stop ならメッセージを待つ
            /// </summary>
            public LayoutParameterExecuteMode mode = LayoutParameterExecuteMode.Start;
            /// <summary>
            /// ループ回数（-1 は無制限、0 は実行しない）
            /// </summary>
            public int loopTimes = -1;
            /// <summary>
            /// 実行を始めるまでの時間
            /// </summary>
            public float startDelayTime = 0.0f;
            /// <summary>
            /// メッセージでループを止めない
            /// </summary>
            public bool isInvalidLoopInterruption = false;

            /// <summary>
            /// 実行する要素のリスト
            /// </summary>
            public virtual IReadOnlyList<IElementData> executeList => null;
        }

        /// <summary>
        /// 実行の設定（派生の data）
        /// </summary>
        public virtual ExecuteData Data => null;
    }

    /// <summary>
    /// キーフレームで移動するギミック
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterMovePositionGimmick")]
    public class LayoutParameterMovePositionGimmick : LayoutParameterExecute
    {
        /// <summary>
        /// キーフレーム：waitTime 止まってから easeTime かけて次のキーフレームへ
        /// </summary>
        [Serializable]
        public class MovePosition : IElementData
        {
            /// <summary>
            /// 初期位置からの位置
            /// </summary>
            public Vector3 position = Vector3.zero;
            /// <summary>
            /// 初期の向きからの角度
            /// </summary>
            public Vector3 eularAngle = Vector3.zero;
            /// <summary>
            /// 回転の中心からの距離
            /// </summary>
            public Vector3 rotationOffset = Vector3.zero;
            /// <summary>
            /// 回転の中心回りの角度
            /// </summary>
            public Vector3 rotationAngles = Vector3.zero;
            /// <summary>
            /// With the defaults a keyframe has no pause and eases over 1.0 along a linear curve.
            /// </summary>
            public float waitTime = 0.0f;
            public float easeTime = 1.0f;
            public Tweening.EaseType easeType = Tweening.EaseType.Linear;
            /// <summary>
            /// 次のキーフレームへ瞬間移動する
            /// </summary>
            public bool warp = false;
            /// <summary>
            /// Act IDs tied to reaching and leaving this keyframe; both default to NONE.
            /// </summary>
            [EnumHierachy] public DataTableAct.ID arrivalAction = DataTableAct.ID.NONE;
            [EnumHierachy] public DataTableAct.ID departureAction = DataTableAct.ID.NONE;
            /// <summary>
            /// Public so Unity serializes it; the interface reads it through the explicit property
            /// below.
            /// </summary>
            public bool stopAfterExecute = false;

            /// <summary>
            /// A field cannot implement an interface property, so this explicit implementation
            /// forwards to the field; it is reachable only through an IElementData reference.
            /// </summary>
            bool IElementData.stopAfterExecute => stopAfterExecute;
        }

        /// <summary>
        /// Adds the keyframe list to the shared execute settings.
        /// </summary>
        [Serializable]
        public class MovePositionData : ExecuteData
        {
            /// <summary>
            /// Starts empty rather than null, so executeList is not null on a freshly constructed
            /// instance.
            /// </summary>
            public List<MovePosition> movePositions = new List<MovePosition>();

            /// <summary>
            /// Returns the same list object, not a copy: IReadOnlyList&lt;T&gt; is covariant and
            /// MovePosition is a class implementing IElementData, so no conversion is needed, and
            /// edits to movePositions show through executeList.
            /// </summary>
            public override IReadOnlyList<IElementData> executeList => movePositions;
        }

        /// <summary>
        /// Initialized inline so Data does not return null on a fresh component.
        /// </summary>
        public MovePositionData data = new MovePositionData();

        /// <summary>
        /// Points the base's Data at this subclass's field, so base-typed readers reach the
        /// keyframes.
        /// </summary>
        public override ExecuteData Data => data;
    }

    /// <summary>
    /// 動く床
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterFloorMove")]
    public class LayoutParameterFloorMove : LayoutParameterMovePositionGimmick
    {
    }

    /// <summary>
    /// 動く刃の罠
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterGimmickTrapBlade")]
    public class LayoutParameterGimmickTrapBlade : LayoutParameterMovePositionGimmick
    {
    }

    /// <summary>
    /// 動く玉
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterGimmickBall")]
    public class LayoutParameterGimmickBall : LayoutParameterMovePositionGimmick
    {
    }

    /// <summary>
    /// 生成器：要素毎に待ってからアクターを出し、待ってから次の要素へ
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterGenerator")]
    public class LayoutParameterGenerator : LayoutParameterExecute
    {
        /// <summary>
        /// Element of the generator's sequence; like MovePosition, it forwards stopAfterExecute
        /// through an explicit interface implementation.
        /// </summary>
        [Serializable]
        public class SpawnData : IElementData
        {
            /// <summary>
            /// Defaults to NONE, while spawnActorAction below defaults to IDLE.
            /// </summary>
            [EnumHierachy] public DataTableActor.ID spawnActor = DataTableActor.ID.NONE;
            /// <summary>
            /// 出したアクターの最初のアクト
            /// </summary>
            [EnumHierachy] public DataTableAct.ID spawnActorAction = DataTableAct.ID.IDLE;
            /// <summary>
            /// 出すときの生成器のアクト
            /// </summary>
            [EnumHierachy] public DataTableAct.ID action = DataTableAct.ID.NONE;
            /// <summary>
            /// 出したアクターが死んだら送るメッセージ
            /// </summary>
            [EnumHierachy] public DataTableMessage.ID deadSendMessageId = DataTableMessage.ID.NONE;
            public float startWaitTime = 0.0f;
            public float endWaitTime = 0.0f;
            public bool stopAfterExecute = false;

            bool IElementData.stopAfterExecute => stopAfterExecute;
        }

        [Serializable]
        public class GeneratorData : ExecuteData
        {
            public List<SpawnData> spawnData = new List<SpawnData>();
            /// <summary>
            /// 出す向き（生成器の向きからの角度）
            /// </summary>
            public Vector3 eularOffset = Vector3.zero;
            /// <summary>
            /// 出す速さ
            /// </summary>
            public float speed = 0.0f;
            /// <summary>
            /// 出したアクターの空気抵抗
            /// </summary>
            public float drag = 0.0f;

            /// <summary>
            /// Same covariance as MovePositionData: the live spawnData list is the element list,
            /// while eularOffset, speed and drag belong to the generator as a whole rather than to
            /// each element.
            /// </summary>
            public override IReadOnlyList<IElementData> executeList => spawnData;
        }

        public GeneratorData data = new GeneratorData();

        /// <summary>
        /// Exposed through Data the same way as the keyframe gimmick's data.
        /// </summary>
        public override ExecuteData Data => data;
    }
}
