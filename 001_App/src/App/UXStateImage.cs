/*
 * An image that shows one sprite per integer state, picked from a serialized array. Setting State
 * clamps the value and assigns the matching sprite through Sprite, so the parent's resize also
 * runs. It then calls DoOnReflect unless ReflectSilent is on.
 */
using UnityEngine.UI;
using UnityEngine;
using Rensaren.GameFrame;

namespace App
{
    /// <summary>
    /// 시트 이미지를 적용한 상태 패턴을 구현할 수 있는 UX 스크립트
    /// </summary>
    public class UXStateImage : UXSpriteChangeImage
    {
        [SerializeField]
        protected int m_stateCount = c_nDefaultStateCount;
        protected const int c_nDefaultStateCount = 2;
        [SerializeField]
        protected Sprite[] m_stateSpriteArray = new Sprite[c_nDefaultStateCount];

        [SerializeField]
        protected int m_state = 0;

        public virtual int State
        {
            get
            {
                return m_state;
            }
            set
            {
                // Clamped to [0, m_stateCount - 1]. With the default count of 2, setting 5 gives 1
                // and setting -3 gives 0. The array is indexed with the result, so m_stateCount
                // should not exceed the array's length.
                m_state = UnityEngine.Mathf.Clamp(value, 0, m_stateCount - 1);
                ReflectValue();
            }
        }

        public int StateCount => m_stateCount;

        public bool IsActive
        {
            get
            {
                return gameObject.activeSelf;
            }
            set
            {
                gameObject.SetActive(value);
            }
        }

        private bool m_bReflectSilent = false;

        public bool ReflectSilent
        { 
            get
            {
                return m_bReflectSilent;
            }
            set
            {
                m_bReflectSilent = value;
            }
        }

        protected void ReflectValue()
        {
            if (null != m_stateSpriteArray
            && 0 < m_stateSpriteArray.Length)
            {
                // A null or empty array leaves the current sprite unchanged, but DoOnReflect still
                // runs.
                Sprite = m_stateSpriteArray[m_state];
            }

            if (false == m_bReflectSilent)
            {
                DoOnReflect();
            }
        }

        protected virtual void DoOnReflect()
        {
        }

        /// <summary>
        /// 컴포넌트를 생성할 때 객체에서 얻어온 기본 상태
        /// </summary>
        protected override void OnCreate()
        {
            base.OnCreate();

            var bSilent = ReflectSilent;

            // Shows the serialized state's sprite at creation without firing DoOnReflect, then
            // restores the caller's silent setting.
            ReflectSilent = true;
            ReflectValue();
            ReflectSilent = bSilent;
        }
    }
}
