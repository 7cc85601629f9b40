namespace App
{
    /// <summary>
    /// 생성 시의 크기를 기준으로 한 비율로 너비/높이를 조절할 수 있는 UX 이미지 스크립트
    /// </summary>
    public class UXNormalizedSlicedImage : UXFormattedImage
    {
        /// <summary>
        /// Size captured in OnCreate that the ratios scale. It stays (1, 1) until then.
        /// </summary>
        private UnityEngine.Vector2 m_v2BaseSizeDelta = UnityEngine.Vector2.one;

        /// <summary>
        /// 컴포넌트를 생성할 때 객체에서 얻어온 기본 상태
        /// </summary>
        protected override void OnCreate()
        {
            base.OnCreate();

            m_v2BaseSizeDelta = Image.rectTransform.sizeDelta;
        }

        /// <summary>
        /// 곱했을 때 원래 크기가 되는 비율로 설정함
        /// </summary>
        /// <param name="_fTWidth">[0f, 1f] 사이 값이 되는 비율</param>
        public void SetNormalizedWidth(float _fTWidth)
        {
            // Before OnCreate the base size is not captured yet, so calls are ignored.
            if (false == IsCreated)
                return;

            // The ratio is clamped first; e.g. 0.5 on a base width of 200 gives 100.
            float fWidth = _fTWidth.ClampToTSpace() * m_v2BaseSizeDelta.x;
            Image.rectTransform.SetWidth(fWidth);
        }
        /// <summary>
        /// 곱했을 때 원래 크기가 되는 비율로 설정함
        /// </summary>
        /// <param name="_fTHeight">[0f, 1f] 사이 값이 되는 비율</param>
        public void SetNormalizedHeight(float _fTHeight)
        {
            if (false == IsCreated)
                return;

            float fHeight = _fTHeight.ClampToTSpace() * m_v2BaseSizeDelta.y;
            Image.rectTransform.SetHeight(fHeight);
        }
    }
}
