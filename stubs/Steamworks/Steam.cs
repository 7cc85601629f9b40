// Stand-in for Steamworks.NET (Steamworks): plain. The API initializes (a Steam client answers), but no user is signed in:
// nothing is owned, no DLC is listed, achievements and stats are not taken, the machine is not a Steam Deck.
namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
    }

    public static class SteamAPI
    {
        public static bool Init() => true;
        public static void RunCallbacks() { }
        public static void Shutdown() { }
    }

    public static class SteamApps
    {
        // Steam's default language.
        public static string GetCurrentGameLanguage() => "english";
        public static int GetDLCCount() => 0;
        public static bool BGetDLCDataByIndex(int iDLC, out AppId_t pAppID, out bool pbAvailable, out string pchName, int cchNameBufferSize)
        {
            pAppID = default; pbAvailable = false; pchName = "";
            return false;
        }
        public static bool BIsDlcInstalled(AppId_t appID) => false;
    }

    public static class SteamUtils
    {
        public static bool IsSteamRunningOnSteamDeck() => false;
    }

    public static class SteamUserStats
    {
        public static bool SetAchievement(string pchName) => false;
        public static bool StoreStats() => false;
    }
}
