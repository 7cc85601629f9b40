/*
 * Scrolls the Image material's _UVOffset vector over time, adding m_shiftSpeed times the frame
 * delta to a starting offset. An image with an update master does not scroll its own offset.
 * Instead it advances the master's offset onto its own material, and only while the master is
 * created but not active and enabled. DeltaShift runs at most once per frame for each instance, so
 * several callers cannot advance the same offset more than once a frame.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

namespace App
{
    /// <summary>
    /// 상속받으면 Material의 _UVOffset 프로퍼티 값을 지속적으로 변경해
    /// Image 컴포넌트 일 경우 _MainTex의 특정 방향 uv값을 주기적으로 변화시킬 수 있음.
    /// </summary>
    public class UXUVScrolledImage : UXFormattedImage
    {
        [SerializeField]
        private UXUVScrolledImage m_updateMaster = null;

        /// <summary>
        /// The frame of the last applied shift; DeltaShift returns early when it is called again in
        /// the same frame.
        /// </summary>
        private int m_nLastDeltaShiftFrameCount = 0;

        private NamedShaderPropertyTracker m_shaderGradProperty = new NamedShaderPropertyTracker();

        private Vector2 m_v2CumulativeShift = Vector2.zero;

        [SerializeField]
        private Vector2 m_initialShiftOffset = Vector2.zero;

        [SerializeField]
        private Vector2 m_shiftSpeed = Vector2.one;

        protected NamedShaderPropertyTracker ShaderGradProperty { get { return m_shaderGradProperty; } set { m_shaderGradProperty = value; } }

        protected UXUVScrolledImage UpdateMaster
        {
            get
            {
                return m_updateMaster;
            }
        }

        protected bool HasUpdateMaster
        {
            get
            {
                return null != m_updateMaster;
            }
        }

        // 호출되는 시점은 Awake 다음에 Update 하기 전, 프리팹이 처음으로 순회되는 타이밍
        protected override void OnCreate()
        {
            base.OnCreate();

            m_shaderGradProperty.PropertyName = "_UVOffset";
            // The ID must exist before DeltaShift runs, because DeltaShift checks the material for
            // it.
            m_shaderGradProperty.GeneratePropertyId();

            m_v2CumulativeShift = m_initialShiftOffset;

            // A zero delta writes the initial offset to the material without advancing it.
            DeltaShift(Image.material, 0.0f);
        }
        public void DeltaShift(Material _material, float _fDeltaTime)
        {
            if (Time.frameCount == m_nLastDeltaShiftFrameCount)
                return;

            if (null == _material)
                return;

            if (false == _material.HasProperty(m_shaderGradProperty.PropertyId))
                return;

            // For example, a speed of (0.5, 0) with a 0.1 s delta adds (0.05, 0).
            m_v2CumulativeShift += m_shiftSpeed * _fDeltaTime;

            MathUtils.Repeat(ref m_v2CumulativeShift, 1.0f);

            _material.SetVector(m_shaderGradProperty.PropertyId, m_v2CumulativeShift);

            m_nLastDeltaShiftFrameCount = Time.frameCount;
        }

        public bool ScrollEnabled
        {
            set
            {
                enabled = value;
            }
        }

        protected sealed override System.Action<float> UpdateAction => _update;

        private void _update(float _fDeltaTime)
        {
            if (HasUpdateMaster)
            {
                // While the master is active and enabled it advances itself, so a follower does
                // nothing. Setting ScrollEnabled = false on the master hands the stepping over to
                // its followers.
                if (false == UpdateMaster.isActiveAndEnabled && UpdateMaster.IsCreated)
                {
                    UpdateMaster.DeltaShift(Image.material, _fDeltaTime);
                }
            }
            else
            {
                DeltaShift(Image.material, _fDeltaTime);
            }
        }

        protected override void DoDispose()
        {
            if (null != Image
            && null != Image.material
            && Image.material.HasProperty(m_shaderGradProperty.PropertyId))
            {
                // Reset before base.DoDispose, which drops the Image reference this check needs.
                Image.material.SetVector(m_shaderGradProperty.PropertyId, Vector2.zero);
            }

            base.DoDispose();

            if (null != m_shaderGradProperty)
            {
                m_shaderGradProperty.Dispose();
                m_shaderGradProperty = null;
            }

            m_updateMaster = null;
        }
    }
}
