/*
 * Exposes two inspector-set values read-only: a ground type ID that defaults to NONE, and an
 * optional water surface Transform that defaults to null.
 */
using Rensaren.Core;
using Rensaren.GameFrame;
using UnityEngine;

namespace App
{
    /// <summary>
    /// 足場の地形タイプ：地面のコライダーに付けると、その上に立つアクターの地形タイプ（足音・エフェクト）になる。
    /// ゾーンイベント（InGameEvent_StepMaterial）の引数にすると、ゾーン内のアクターの地形タイプを上書きする。
    /// </summary>
    [AddComponentMenu("App/ForStage/StepMaterial")]
    public class StepMaterial : GameFrameBehaviour
    {
        /// <summary>
        /// Private and serialized, so only the inspector sets it; colliderStepMaterial is its
        /// read-only view.
        /// </summary>
        [EnumHierachy, SerializeField]
        private DataTableStageGroundType.ID m_colliderStepMaterial = DataTableStageGroundType.ID.NONE;

        /// <summary>
        /// 水面（水の地形のときの水面の高さ）
        /// </summary>
        [SerializeField]
        private Transform m_waterTransform = null;

        public DataTableStageGroundType.ID colliderStepMaterial => m_colliderStepMaterial;

        public Transform waterTransform => m_waterTransform;
    }
}
