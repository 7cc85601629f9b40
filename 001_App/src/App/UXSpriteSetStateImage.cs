/*
 * A state image whose per-state sprites come from a UXSpriteSet instead of the serialized array.
 * On creation, and whenever ReplaceSpriteSet gets a different set that is not null, the state
 * count and sprite array are rebuilt from the set, one sprite per index.
 */
using UnityEngine;

namespace App
{
    /// <summary>
    /// 시트 이미지를 적용한 상태 패턴을 구현할 수 있는 UX 스크립트
    /// </summary>
    public class UXSpriteSetStateImage : UXStateImage
    {
        [SerializeField]
        private UXSpriteSet m_spriteSet = null;

        [SerializeField]
        private bool m_allowNullSpriteSet = false;

        private bool IsSpriteSetReal => null != m_spriteSet;

        private void SetUpFromSpriteSet()
        {
            m_stateCount = m_spriteSet.SpriteCount;
            m_stateSpriteArray = new Sprite[m_stateCount];
            for (int i = 0; i < m_stateCount; ++i)
            {
                m_stateSpriteArray[i] = m_spriteSet.GetSprite(i);
            }
        }

        public void ReplaceSpriteSet(UXSpriteSet _spriteSet)
        {
            if (m_spriteSet == _spriteSet)
                return;

            if (null == _spriteSet)
            {
                // A null set is rejected either way and the current set is kept;
                // m_allowNullSpriteSet only silences the error.
                if (false == m_allowNullSpriteSet)
                    UnityEngine.Debug.LogError("null _spriteSet!");

                return;
            }

            m_spriteSet = _spriteSet;
            // Only the state table is rebuilt, and the displayed sprite changes on the next State
            // assignment.
            SetUpFromSpriteSet();
        }

        /// <summary>
        /// 컴포넌트를 생성할 때 객체에서 얻어온 기본 상태
        /// </summary>
        protected override void OnCreate()
        {
            // The base has already shown the serialized array's sprite for the current state
            // before the set replaces the array.
            base.OnCreate();

            if (IsSpriteSetReal)
                SetUpFromSpriteSet();
        }
    }
}
