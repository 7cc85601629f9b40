using System.Collections.Generic;

/// <summary>
/// Constants shared across the app: options (languages, key sprite types), publishing regions,
/// platform controller types, UI facial expressions and general axes.
/// </summary>
public static class AppConsts
{
    public static class Options
    {
        /// <summary>
        /// Game languages. Values run 0..4 in the order of the localized tables' columns (JPN, ENG,
        /// CHT, CHS, KOR); the save data clamps into that range and the title's language ring uses
        /// the value as its index. Select marks a language not chosen yet; it is no language and has
        /// no LanguageData (the title's ring leaves it out).
        /// </summary>
        public enum Language
        {
            Select = -1,
            Japanese = 0,
            English,
            ChineseTraditional,
            ChineseSimplified,
            Korean,
        }

        /// <summary>
        /// Per-language settings.
        /// </summary>
        public sealed class LanguageDatum
        {
            /// <summary>Short code, used in addresses such as RUNTIMEUIFONT_{Code}FONTDATUM.</summary>
            public string Code { get; }
            /// <summary>The language's name written in that language.</summary>
            public string UniversalName { get; }
            /// <summary>Date format template shown to the player.</summary>
            public App.DataTableText.ID DefaultDisplayDateFormat { get; }
            /// <summary>DateTime format string for file names; no characters invalid in paths.</summary>
            public string DefaultStringDateFormat { get; }
            /// <summary>Whether a movie's English override is played instead of the default one.</summary>
            public bool PreferEnglishOverrideMovies { get; }

            public LanguageDatum(string _sCode, string _sUniversalName, App.DataTableText.ID _eDefaultDisplayDateFormat, string _sDefaultStringDateFormat, bool _bPreferEnglishOverrideMovies)
            {
                Code                        = _sCode;
                UniversalName               = _sUniversalName;
                DefaultDisplayDateFormat    = _eDefaultDisplayDateFormat;
                DefaultStringDateFormat     = _sDefaultStringDateFormat;
                PreferEnglishOverrideMovies = _bPreferEnglishOverrideMovies;
            }
        }

        public static readonly IReadOnlyDictionary<Language, LanguageDatum> LanguageData = new Dictionary<Language, LanguageDatum>
        {
            { Language.Japanese,           new LanguageDatum("JP", "日本語",   App.DataTableText.ID.DateFormat_YYYYMMDD, "yyyy-MM-dd HH-mm-ss", false) },
            { Language.English,            new LanguageDatum("EN", "English",  App.DataTableText.ID.DateFormat_MMDDYYYY, "MM-dd-yyyy HH-mm-ss", true) },
            { Language.ChineseTraditional, new LanguageDatum("TC", "繁體中文", App.DataTableText.ID.DateFormat_YYYYMMDD, "yyyy-MM-dd HH-mm-ss", true) },
            { Language.ChineseSimplified,  new LanguageDatum("SC", "简体中文", App.DataTableText.ID.DateFormat_YYYYMMDD, "yyyy-MM-dd HH-mm-ss", true) },
            { Language.Korean,             new LanguageDatum("KR", "한국어",   App.DataTableText.ID.DateFormat_YYYYMMDD, "yyyy-MM-dd HH-mm-ss", true) },
        };

        // Key sprite types (KeySpriteController.ActiveInputUIType): the four gamepad types are
        // consecutive from the XInput one, the keyboard comes after them.
        public const int KEY_SPRITE_TYPE_ID_X_INPUT_CONTROLLER = 0;
        public const int KEY_SPRITE_TYPE_ID_PS4_CONTROLLER     = 1;
        public const int KEY_SPRITE_TYPE_ID_PS5_CONTROLLER     = 2;
        public const int KEY_SPRITE_TYPE_ID_SWITCH_CONTROLLER  = 3;
        public const int KEY_SPRITE_TYPE_ID_KEYBOARD           = 4;

        /// <summary>
        /// Helpers on the KEY_SPRITE_TYPE_ID_* values.
        /// </summary>
        public static class eInputUIType
        {
            public static bool IsGamepadType(int _nInputUIType)
            {
                return (uint)(_nInputUIType - KEY_SPRITE_TYPE_ID_X_INPUT_CONTROLLER) <= (uint)(KEY_SPRITE_TYPE_ID_SWITCH_CONTROLLER - KEY_SPRITE_TYPE_ID_X_INPUT_CONTROLLER);
            }

            /// <summary>
            /// The controller whose sprites a key sprite type shows; the keyboard and unknown
            /// types read as XInput.
            /// </summary>
            public static Platform.UIControllerType ToUIControllerType(int _nInputUIType)
            {
                switch (_nInputUIType)
                {
                    case KEY_SPRITE_TYPE_ID_PS4_CONTROLLER:    return Platform.UIControllerType.PS4;
                    case KEY_SPRITE_TYPE_ID_PS5_CONTROLLER:    return Platform.UIControllerType.PS5;
                    case KEY_SPRITE_TYPE_ID_SWITCH_CONTROLLER: return Platform.UIControllerType.Switch;
                    default:                                   return Platform.UIControllerType.XInput;
                }
            }
        }
    }

    public static class Publishing
    {
        /// <summary>
        /// Publishing regions, in the order of DataTableRegionalAsset's columns.
        /// </summary>
        public enum Region
        {
            Japan,
            International,
            NorthAmerica,
            Europe,
            Asia,
        }

        public sealed class RegionDatum
        {
            public Options.Language DefaultLanguage { get; }

            public RegionDatum(Options.Language _eDefaultLanguage)
            {
                DefaultLanguage = _eDefaultLanguage;
            }
        }

        public static readonly IReadOnlyDictionary<Region, RegionDatum> RegionData = new Dictionary<Region, RegionDatum>
        {
            { Region.Japan,         new RegionDatum(Options.Language.Japanese) },
            { Region.International, new RegionDatum(Options.Language.English) },
            { Region.NorthAmerica,  new RegionDatum(Options.Language.English) },
            { Region.Europe,        new RegionDatum(Options.Language.English) },
            { Region.Asia,          new RegionDatum(Options.Language.English) },
        };
    }

    public static class Platform
    {
        public enum UIControllerType
        {
            PS4,
            PS5,
            XInput,
            Switch,
        }
    }

    public static class UI
    {
        /// <summary>
        /// Buddy face expressions in the face sprite set's order (the value is the sprite state);
        /// DataTableBattleBuddyExpression's facialExpression2D holds these values.
        /// </summary>
        public enum eFacialExpression
        {
            NORMAL,
            DANGER,
            JOYFUL,
            ANGERED,
            SORROWFUL,

            Count,
        }
    }

    public static class General
    {
        public enum eAxis
        {
            X,
            Y,
        }
    }
}
