using System.Threading;

namespace App
{
    using Cysharp.Threading.Tasks;
    using App.Core;
    using Rensaren.GameFrame;

    /// <summary>
    /// 플랫폼마다 표시하는 이미지가 다른 경우 사용하는 UX 스크립트
    /// Steam / PS4 / PS5 / Switch 등 대상 플랫폼에 맞는 이미지를 자동으로 로드함
    /// </summary>
    public sealed class UXPerPlatformAddressableSpriteImage : UXAddressableSpriteImage
    {
        /// <summary>
        /// Row of DataTablePerPlatformAsset whose per-input addresses are chosen from. NONE skips
        /// the load in AsyncInit and makes ApplySprite log and return false.
        /// </summary>
        [UnityEngine.SerializeField]
        private DataTablePerPlatformAsset.ID m_perPlatformAssetID = DataTablePerPlatformAsset.ID.NONE;

        /// <summary>
        /// 키보드/게임패드 등 입력 타입에 변경이 일어났을 때
        /// 해당 입력의 종류에 맞는 이미지를 로드함
        /// </summary>
        public bool ApplySprite()
        {
            // 이미지 에셋 ID가 설정되어 있지 않다면 무시
            if (DataTablePerPlatformAsset.ID.NONE == m_perPlatformAssetID)
            {
                UnityEngine.Debug.LogError("m_perPlatformAssetID is NONE!");
                return false;
            }

            DataTable dataTable = DataTableExtensions.GetDataTable();
            SaveDataOrganizer saveDataOrganizer = SaveDataOrganizer.Instance;
            // Used while no save slot is loaded, which always selects the Steam address.
            var eGuideHelpDisplay = OptionsData.GuideHelpDisplay.XInputController;

            // 세이브 데이터가 로드되어 있다면
            if (saveDataOrganizer.IsSlotDataLoaded)
            {
                // 현재 설정되어 있는 입력 타입으로 지정함
                eGuideHelpDisplay = saveDataOrganizer.saveData.steamData.GuideHelpDisplay;
            }

            var perPlatformAssetPack = dataTable.GetTable<DataTablePerPlatformAsset>().Data(m_perPlatformAssetID);
            string sPerPlatformAssetAddress;

            // 현재 설정되어 있는 입력 타입에 따라 로드될 에셋 주소를 구함
            switch(eGuideHelpDisplay)
            {
                // Keyboard and XInput both use the Steam address.
                case OptionsData.GuideHelpDisplay.XInputController:
                case OptionsData.GuideHelpDisplay.Keyboard:
                {
                    sPerPlatformAssetAddress = perPlatformAssetPack.assetAddressSteam;
                }
                break;

                case OptionsData.GuideHelpDisplay.PS4Controller:
                {
                    sPerPlatformAssetAddress = perPlatformAssetPack.assetAddressPS4;
                }
                break;

                case OptionsData.GuideHelpDisplay.PS5Controller:
                {
                    sPerPlatformAssetAddress = perPlatformAssetPack.assetAddressPS5;
                }
                break;

                case OptionsData.GuideHelpDisplay.SwitchController:
                {
                    sPerPlatformAssetAddress = perPlatformAssetPack.assetAddressSwitch;
                }
                break;

                // Any other input type logs and falls back to the Steam address, so a new enum
                // value still shows an image.
                default:
                {
                    UnityEngine.Debug.Log($"Unsupported eGuideHelpDisplay: {eGuideHelpDisplay}");

                    // Default to Steam asset if platform is not supported
                    sPerPlatformAssetAddress = perPlatformAssetPack.assetAddressSteam;
                }
                break;
            }

            return LoadSpriteAtAddress(sPerPlatformAssetAddress);
        }

        /// <summary>
        /// Waits for GameFrame to be fully ready before the first load, since ApplySprite reads the
        /// data table and save data. The wait is cancelled by the app-wide token.
        /// </summary>
        protected override System.Func<CancellationToken, UniTask> AsyncInitFunc => AsyncInit;

        private async UniTask AsyncInit(CancellationToken _cancellationToken)
        {
            await GameFrame.AllReadyWaitTask().WithCancellation(GameFrame.appCancelToken);
            if (DataTablePerPlatformAsset.ID.NONE != m_perPlatformAssetID)
                ApplySprite();
        }
    }
}
