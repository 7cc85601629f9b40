/*
 * Supplies the Steam answers to the platform base: mouse and keyboard support, Steam Deck switches
 * for transparency and legibility, and a date format and default language taken from the active
 * language and from Steam. DLC and achievement calls go through AppSteamManager only after its
 * Steam API is initialized. Screenshots are captured by a coroutine at the end of the frame into
 * the SaveData folder under the persistent data path, using a string builder created during async
 * setup. Achievements unlock as binary ones, with progressive ones passed through the base
 * threshold check; PlayGo is off and the region is International.
 */
using System.Collections;
using Cysharp.Text;
using Cysharp.Threading.Tasks;
using System.Threading;
using Rensaren.GameFrame;
using Rensaren.Tool.DataTable;
using Steamworks;
using UnityEngine;
using App;

public sealed class SteamManager : PlatformSpecificManager
{
    public override string      GetPerPlatformAssetAddress(ref App.DataTablePerPlatformAsset.DataPack _assetDatum) {  return _assetDatum.assetAddressSteam; }

    public override bool        IsLeftAnalogAboveDPad           { get { return true; } }
    public override bool        SupportsMouseAndKeyboard        { get { return true; } }

    public override bool        IsLowEndHardware                { get { return false; } }

    /// <summary>
    /// Both switch on only on Steam Deck, replacing the low-end default.
    /// </summary>
    public override bool        ShouldLimitTransparencies       { get { return AppSteamManager.IsSteamDeck; } }
    public override bool        EnhanceTextLegibility           { get { return AppSteamManager.IsSteamDeck; } }


    public override App.DataTableText.ID            ActiveDateFormatTemplate
    {
        get { return CartridgeBase<App.Core.GameManager>.Instance.ActiveLanguageDatum.DefaultDisplayDateFormat; }
    }

    /// <summary>
    /// Ignored while a capture is pending, so repeated requests run at most one coroutine at a
    /// time.
    /// </summary>
    public override void        TakeScreenshot()
    {
        if (!m_bIsRunningTakeScreenshotAtEndOfFrame) { StartCoroutine(TakeScreenshotAtEndOfFrame()); }
    }

    private Utf16ValueStringBuilder m_workStringBuilder;
    private bool                    m_bIsRunningTakeScreenshotAtEndOfFrame;

    /// <summary>
    /// Waits for the end of the frame so the image holds the fully rendered frame. The path is
    /// persistentDataPath/SaveData/ followed by the localized game title, a space, the date in the
    /// active language's format and .png.
    /// </summary>
    private IEnumerator         TakeScreenshotAtEndOfFrame()
    {
        m_bIsRunningTakeScreenshotAtEndOfFrame = true;
        yield return new WaitForEndOfFrame();

        try
        {
            var sScreenshotDateTime = System.DateTime.Now.ToString(
                CartridgeBase<App.Core.GameManager>.Instance.ActiveLanguageDatum.DefaultStringDateFormat);

            m_workStringBuilder.Clear();
            m_workStringBuilder.AppendFormat("{0}/SaveData/{1} {2}.png",
                            Application.persistentDataPath,
                            App.DataTableExtensions.GetLocalizedText(App.DataTableText.ID.SaveDataMemory_GameTitle),
                            sScreenshotDateTime);

            ScreenCapture.CaptureScreenshot(m_workStringBuilder.ToString());
        }
        catch (System.Exception e)
        {
            Debug.LogError($"CaptureScreenshot: Exception: {e.Message} (FPath: {m_workStringBuilder.ToString()})");
        }

        // Reset after the try block, so a failed capture does not block later ones.
        m_bIsRunningTakeScreenshotAtEndOfFrame = false;
    }

    /// <summary>
    /// Maps Steam's language names to the options; any language not listed falls back to English.
    /// </summary>
    public sealed override AppConsts.Options.Language      DefaultLanguage
    {
        get
        {
            var sLanguage = SteamApps.GetCurrentGameLanguage();

            switch (sLanguage)
            {
                case "japanese":
                    return AppConsts.Options.Language.Japanese;
                case "english":
                    return AppConsts.Options.Language.English;
                case "koreana":
                    return AppConsts.Options.Language.Korean;
                case "tchinese":
                    return AppConsts.Options.Language.ChineseTraditional;
                case "schinese":
                    return AppConsts.Options.Language.ChineseSimplified;
            }

            return AppConsts.Options.Language.English;
        }
    }

    public override bool        IsDLCEntitlementStateKnown
    {
        get
        {
            // Known only once AppSteamManager exists and has initialized the Steam API.
            if (AppSteamManager.Instance != null && AppSteamManager.Instance.IsSteamAPIInitialized) { return true; }
            return false;
        }
    }

    protected override bool     HasNonNONEDLCEntitlement(App.DataTableDLCEntitlement.ID _eDLCEntitlementID)
    {
        // Reports no DLC while Steam is unavailable.
        return AppSteamManager.Instance != null && AppSteamManager.Instance.IsSteamAPIInitialized && AppSteamManager.Instance.IsDLC(_eDLCEntitlementID);
    }

    protected override bool SupportsTrophySystem { get { return true; } }

    /// <summary>
    /// Unlocks the achievement keyed by the row's ps5UDSTrophyID and stores the stats. It returns
    /// true even when Steam is not initialized, so AdvanceTrophy still records the backup flag.
    /// </summary>
    protected override bool UnlockBinaryTrophy(ref App.DataTableTrophy.DataPack _trophyDatum)
    {
        if (AppSteamManager.Instance != null && AppSteamManager.Instance.IsSteamAPIInitialized)
        {
            AppSteamManager.Instance.UnlockAchievement(_trophyDatum.ps5UDSTrophyID);
            SteamUserStats.StoreStats();
        }

        return true;
    }

    protected override bool     RefreshProgressTrophy(ref App.DataTableTrophy.DataPack _trophyDatum, long _lProgressValue)
    {
        return RefreshProgressTrophyAsBinary(ref _trophyDatum, _lProgressValue);
    }
    protected override bool SupportsPlayGo { get { return false; } }

    public override AppConsts.Publishing.Region Region { get { return AppConsts.Publishing.Region.International; } }

    public override bool ShouldNeverShowWarningLogo { get { return true; } }

    /// <summary>
    /// After the base hook, creates the reusable builder that screenshot paths are built in.
    /// </summary>
    protected override async UniTask DoOnAsyncInitialize(CancellationToken _cToken)
    {
        await base.DoOnAsyncInitialize(_cToken);
        m_workStringBuilder = ZString.CreateStringBuilder();
    }

    protected override void OnDestroy()
    {
        if (m_workStringBuilder.Length > 0) { m_workStringBuilder.Dispose(); }
        base.OnDestroy();
    }
}
