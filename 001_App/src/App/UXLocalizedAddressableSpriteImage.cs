namespace App
{
    /// <summary>
    /// 각각의 각 언어에 대해 UI 이미지를 편집자가 에셋의 이름으로 할당하기 등의 방식의 불편함을 보완하는
    /// 데이터 테이블 ID가 중심이 되어 이미지가 불러와지는(Addressable 로드로) UX 이미지 스크립트
    /// </summary>
    public sealed class UXLocalizedAddressableSpriteImage : UXAddressableSpriteImage
    {
        /// <summary>
        /// ID of the last localized sprite that loaded; NONE means none. A value set in the
        /// inspector is loaded in OnCreate.
        /// </summary>
        [UnityEngine.SerializeField]
        private DataTableLocalizedAsset.ID m_localizedAssetID = DataTableLocalizedAsset.ID.NONE;

        /// <summary>
        /// 다음 언어에 대응하는 이미지가 무엇인지는 현재 주어진 언어에 대응해서 알아서 로드함
        /// Addressables에서는 이미지를 로카리제이션(localization)할 때 DataTable에서 키와 값을
        /// 구성해서 하는 것이 가장 좋아보임.
        /// </summary>
        public bool LoadLocalizedSprite(DataTableLocalizedAsset.ID _eAssetID)
        {
            // 해당 로컬라이즈 에셋 ID가 설정되어 있고 바뀐것이 없다면 무시
            if (_eAssetID == m_localizedAssetID)
                return true;

            // Passing the stored ID returns true without reloading, so a language change needs
            // RelocalizeSprite instead. On failure the stored ID is kept, so the same ID can be
            // tried again.
            bool bResult = LoadSpriteAtAddress(_eAssetID.GetLocalizedAssetAddress());

            // 로드 성공한 후에 에셋 ID를 저장해 둠
            if (bResult == true)
                m_localizedAssetID = _eAssetID;

            return bResult;
        }

        /// <summary>
        /// 다시 현재 언어에 대해 로컬라이즈된 이미지를 리로드해버림(언어 설정이 바뀌었을 때 호출하면 됨)
        /// </summary>
        public bool RelocalizeSprite()
        {
            // 이미지 에셋 ID가 설정되어 있지 않다면 무시
            if (DataTableLocalizedAsset.ID.NONE == m_localizedAssetID)
            {
                UnityEngine.Debug.LogError("m_localizedAssetID is NONE!");
                return false;
            }

            // 로컬라이즈된 스프라이트를 다시 로드함
            return LoadSpriteAtAddress(m_localizedAssetID.GetLocalizedAssetAddress());
        }

        protected override void OnCreate()
        {
            base.OnCreate();

            // 미리 로드해둘 에셋이 설정되어 있다면 로드해둠.
            if (DataTableLocalizedAsset.ID.NONE != m_localizedAssetID)
                RelocalizeSprite();
        }
    }
}
