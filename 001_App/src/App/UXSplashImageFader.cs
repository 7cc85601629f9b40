/*
 * Fades the Image's color toward a target alpha over a set duration, using unscaled time.
 * StartFadeIn or StartFadeOut sets the target alpha and the duration and resets the elapsed time.
 * Each update then lerps the current color toward the target, with a factor that grows with the
 * square of the progress.
 */
namespace App
{
    /// <summary>
    /// 이미지를 목표 알파값으로 페이드 인/아웃 시키는 UX 스크립트
    /// </summary>
    public sealed class UXSplashImageFader : UXFormattedImage
    {
        [UnityEngine.SerializeField]
        [UnityEngine.Min(0f)]
        private float m_fadeInDuration = 3.0f;
        [UnityEngine.Min(0f)]
        [UnityEngine.SerializeField]
        private float m_fadeOutDuration = 1.0f;

        [UnityEngine.SerializeField]
        [UnityEngine.Min(0f)]
        private float m_fadeInAlpha = 0.3f;

        /// <summary>
        /// Starts past any duration, so IsFading is false and the update does nothing until a fade
        /// is started.
        /// </summary>
        private float m_fElapsed = 999f;
        private float m_fTime;
        private UnityEngine.Color m_cTargetColor = UnityEngine.Color.white;

        public void StartFadeIn()
        {
            m_cTargetColor.a = UnityEngine.Mathf.Clamp01(m_fadeInAlpha);
            m_fTime = m_fadeInDuration;
            m_fElapsed = 0f;
        }

        public void StartFadeOut()
        {
            m_cTargetColor.a = 0f;
            m_fTime = m_fadeOutDuration;
            m_fElapsed = 0f;
        }

        public bool IsFading()
        {
            return m_fElapsed < m_fTime;
        }

        protected override System.Action<float> UpdateAction => _update;

        private void _update(float _fDeltaTime)
        {
            if (m_fElapsed >= m_fTime)
                return;

            float fTLinear = m_fElapsed / m_fTime;

            // The progress is squared. Halfway through (elapsed 0.5 of a 1.0 s fade) the factor is
            // 0.25, so that frame the color covers a quarter of the distance left to the target.
            float t = fTLinear * fTLinear;

            Image.color = UnityEngine.Color.Lerp(Image.color, m_cTargetColor, t);

            // 러프 시간에 시간 배율이 적용되지 않으니, 최대 0.05로 제한하여 러프 시간을 일정하게 유지함
            m_fElapsed += UnityEngine.Mathf.Min(UnityEngine.Time.unscaledDeltaTime, 0.05f);
        }

        /// <summary>
        /// 컴포넌트를 생성할 때 객체에서 얻어온 기본 상태
        /// </summary>
        protected override void OnCreate()
        {
            base.OnCreate();

            m_cTargetColor.a = 0;
            // The target is white, so this replaces the Image's color with fully transparent
            // white, and later fades keep the RGB white.
            Image.color = m_cTargetColor;
        }
    }
}
