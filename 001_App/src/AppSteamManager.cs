using Steamworks;
using UnityEngine;

/// <summary>
/// Holds the Steam API for the whole run: ChapterBoot creates it and waits until it is fully
/// initialized, SteamManager asks it for the Steam Deck, DLC and achievements, and the persistent UI
/// reads the screen's aspect ratio that it settles once at start.
/// </summary>
public sealed class AppSteamManager : MonoBehaviour
{
    public static AppSteamManager Instance { get; private set; }

    /// <summary>Steam Deck is only known with the API up; otherwise the screen is treated as a desktop.</summary>
    public static bool IsSteamDeck
    {
        get { return Instance != null && Instance.IsSteamAPIInitialized && SteamUtils.IsSteamRunningOnSteamDeck(); }
    }

    public static bool HasDeterminedAspectRatioFit { get { return AspectRatioFit.HasValue; } }
    public static UXUtils.AspectRatioFit? AspectRatioFit { get; private set; }

    private static int s_nScreenWidth;
    private static int s_nScreenHeight;

    public bool IsSteamAPIInitialized { get; private set; }
    private bool m_bIsFullyInitialized;

    /// <summary>Creates the single instance; a second call keeps the first.</summary>
    public static void CreateInstance()
    {
        if (Instance != null) { return; }
        var go = new GameObject(nameof(AppSteamManager));
        DontDestroyOnLoad(go);
        go.AddComponent<AppSteamManager>();
    }

    public static bool IsInstancedAndFullyInitialized()
    {
        return Instance != null && Instance.m_bIsFullyInitialized;
    }

    /// <summary>The aspect ratio of the screen as it was when the fit was settled.</summary>
    public static float CalcAspectRatio()
    {
        return UXUtils.CalcAspectRatio(s_nScreenWidth, s_nScreenHeight);
    }

    private void Awake()
    {
        Instance = this;

        // The game goes on without Steam: ownership and achievements then read as unavailable.
        IsSteamAPIInitialized = SteamAPI.Init();
        if (!IsSteamAPIInitialized)
        {
            Debug.LogWarning("AppSteamManager: SteamAPI.Init failed, running without Steam.");
        }

        s_nScreenWidth = Screen.width;
        s_nScreenHeight = Screen.height;
        AspectRatioFit = UXUtils.DetermineAspectRatioFit(s_nScreenWidth, s_nScreenHeight);

        m_bIsFullyInitialized = true;
    }

    private void Update()
    {
        if (IsSteamAPIInitialized) { SteamAPI.RunCallbacks(); }
    }

    /// <summary>Whether the DLC of the entitlement is owned: the Steam DLC at the entitlement's index must be installed.</summary>
    public bool IsDLC(App.DataTableDLCEntitlement.ID _eDLCEntitlementID)
    {
        if (!IsSteamAPIInitialized) { return false; }

        var table = App.DataTableExtensions.GetDataTable<App.DataTableDLCEntitlement>();
        if (table == null || !table.TryGetData(_eDLCEntitlementID, out var datum)) { return false; }

        if (datum.index < 0 || datum.index >= SteamApps.GetDLCCount()) { return false; }
        if (!SteamApps.BGetDLCDataByIndex(datum.index, out AppId_t appId, out bool bAvailable, out string sName, 128)) { return false; }

        return SteamApps.BIsDlcInstalled(appId);
    }

    /// <summary>Achievements are named on Steam by the trophy's number.</summary>
    public void UnlockAchievement(int _nAchievementID)
    {
        if (!IsSteamAPIInitialized) { return; }
        SteamUserStats.SetAchievement(_nAchievementID.ToString());
    }

    private void OnDestroy()
    {
        if (Instance != this) { return; }
        if (IsSteamAPIInitialized) { SteamAPI.Shutdown(); }
        Instance = null;
    }
}
