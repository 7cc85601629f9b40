/*
 * Swaps the font asset and shared material of TextMeshPro texts for those of the active language.
 * The constructor builds two lookups from the data tables: one from font name to font type, and
 * one from each type's material suffix to a material slot. RequestRelocalize must run to
 * completion first; it loads the language font datum through a single-asset loader. After that,
 * hierarchy or single-text requests map each text's current font and material to a type and slot,
 * then take the replacement from that datum. Dispose releases the datum, the loader and both
 * lookups.
 */
using System.Collections.Generic;
using System.Threading;
using Cysharp.Text;
using Cysharp.Threading.Tasks;
using UnityEngine;
using App;
using App.Core;
using static AppConsts.Options;
using Rensaren.GameFrame.Cartridge;
using TMPro;

/// <summary>
/// 言語フォントの登録/解除を担うコントローラ
/// </summary>
public sealed class FontLanguageController : IUXRelocalizable, System.IDisposable {
#region Object References

    // UI State Data
    private PersistentUIControllerGF m_master;

    // Font Table References
    private DataTableFont m_fontTable;
    private DataTableFontType m_fontTypeTable;

    // Font Table Lookup Dictionary
    private Dictionary<string, DataTableFontType.ID> m_fontNameToTypeDictionary;
    /// <summary>
    /// For each font type, maps a material suffix to its slot index, 0 to 5. It is filled once in
    /// the constructor and only read afterwards.
    /// </summary>
    private Dictionary<DataTableFontType.ID, Dictionary<string, int>> m_fontTypeAndSuffixToMaterialIndexDictionary;

    // Shared Font Datum Maps
    private UXTMPLanguageFontDatum m_loadedLanguageFontDatum;
    /// <summary>
    /// Kept across relocalizations: RequestRelocalize creates it on first use, and on later calls
    /// asks it to release the previous asset before loading the next.
    /// </summary>
    private SingleAssetLoader<UXTMPLanguageFontDatum> m_languageFontDatumLoader;

#endregion

#region Font Assignment

    /// <summary>
    /// TMPフォントと対応するフォントタイプtableのIDを検索する
    /// </summary>
    /// <param name="_sFontAssetName">検索するTMPフォント名</param>
    /// <returns>適合する DataTableFontType.ID、なければ DataTableFontType.ID.NONE</returns>
    private DataTableFontType.ID DetermineFontTypeFromName(string _sFontAssetName) {
        //_sFontAssetName をテーブルから探す
        if (!m_fontNameToTypeDictionary.ContainsKey(_sFontAssetName)) {
            // Names are registered in the constructor from the font table, so any TMP font whose
            // name is not listed there ends up here.
            Debug.LogError($"_sFontAssetName: {_sFontAssetName} not in dictionary!");
            return DataTableFontType.ID.NONE;
        }
        //発見したためマッチするTypeを返す
        return m_fontNameToTypeDictionary[_sFontAssetName];
    }

    /// <summary>
    /// フォントのタイプとフォントマテリアルの対応するサフィックスを使って、フォントタイプで設定されているマテリアルを確認するようにする.
    /// 各言語用のフォントマテリアルは考慮される.
    /// </summary>
    private int DetermineFontMaterialIndexFromTypeAndSuffix(DataTableFontType.ID _eTypeID, string _eSuffix) {
        // Index 0 is the fallback for both a missing type and a missing suffix, so the text then
        // receives the datum's first material.
        if (!m_fontTypeAndSuffixToMaterialIndexDictionary.ContainsKey(_eTypeID)) {
            Debug.LogError($"_eTypeID: {_eTypeID} not in dictionary!");
            return 0;
        }
        Dictionary<string, int> MaterialIndexBySuffix = m_fontTypeAndSuffixToMaterialIndexDictionary[_eTypeID];

        if (!MaterialIndexBySuffix.ContainsKey(_eSuffix)) {
            Debug.LogError($"_eSuffix: {_eSuffix} not in dictionary!");
            return 0;
        }
        return MaterialIndexBySuffix[_eSuffix];
    }

#endregion

#region Font Loading

    /// <summary>
    /// 読み込まれているフォントデータムを解放する
    /// </summary>
    private void ReleaseLoadedLanguageFontDatum() {
        if (null != m_loadedLanguageFontDatum) {
            m_loadedLanguageFontDatum.Dispose(); //内部データを無効化
            // Clearing the field makes FontDatumLoadedForLangauge report null, so
            // IsFontDatumRequiredAndLoaded stays false until a later load finishes.
            m_loadedLanguageFontDatum = null;
        }
    }

    /// <summary>
    /// これからデータロードしようとしている、あるいはロード中のフォントデータムのロケール。
    /// まだ未着手ならばnull。
    /// </summary>
    private Language? FontDatumLoadedForLangauge {
        get { return (null == m_loadedLanguageFontDatum) ? (Language?) null : m_loadedLanguageFontDatum.Language; }
    }

    /// <summary>
    /// フォントデータムロード中=true
    /// </summary>
    public bool IsFontDatumLoading {
        // False before the first RequestRelocalize, because the loader is only created there.
        get { return (null == m_languageFontDatumLoader) ? false : m_languageFontDatumLoader.IsLoading; }
    }

    /// <summary>
    /// 読み込みがされていて、かつロード完了済か。
    /// </summary>
    private bool IsFontDatumRequiredAndLoaded {
        get {
            // True only when a datum is held, the loader exists and the loader has finished.
            // RequestRelocalize stores the datum right after loading ends, so this reflects a
            // completed load.
            if (!FontDatumLoadedForLangauge.HasValue) return false;
            if (null == m_languageFontDatumLoader) return false;
            return !m_languageFontDatumLoader.IsLoading;
        }
    }

    /// <summary>
    /// 現在の言語フォントデータムのアドレスを計算する
    /// </summary>
    /// <param name="_eLanguage">フォント付を求める言語</param>
    /// <returns>読み込みたいフォントデータムへのアドレス</returns>
    private string CalcFontAddressablePath(Language _eLanguage) {
        // The builder belongs to m_master, so it is cleared before use. For a language whose code
        // is xx, the address becomes RUNTIMEUIFONT_xxFONTDATUM.
        Utf16ValueStringBuilder builder = m_master.WorkStringBuilder;
        builder.Clear();
        builder.AppendFormat("RUNTIMEUIFONT_{0}FONTDATUM", AppConsts.Options.LanguageData[_eLanguage].Code);
        return builder.ToString();
    }

#endregion

#region TMP Replacement

    /// <summary>
    /// TMPフォントの置換は常にここで行う
    /// </summary>
    public void RequestTMPFontReplacement(TextMeshProUGUI _targetText) {
        // Each of the three checks below logs an error and leaves the text unchanged.
        if (null == _targetText) {
            Debug.LogError("_targetText is null!");
            return;
        }
        TMP_FontAsset fontAssetByTMP = _targetText.font;
        if (null == fontAssetByTMP) {
            Debug.LogError($"Font missing for text: {_targetText?.gameObject?.name}!");
            return;
        }
        string sFontNameByTMP = fontAssetByTMP.name;

        Material materialByTMP = _targetText.fontSharedMaterial;
        if (null == materialByTMP) {
            Debug.LogError($"fontSharedMat missing for text: {_targetText?.gameObject?.name}!");
            return;
        }

        // The text's current font name selects the font type, and the loaded datum supplies that
        // type's replacement, so the datum must already have been loaded by RequestRelocalize.
        DataTableFontType.ID eSearchedFontType = DetermineFontTypeFromName(sFontNameByTMP);
        UXBaseTMPFontDatum dispatchFontDatumBySearchedFontType = m_loadedLanguageFontDatum.GetFontDatumForType(eSearchedFontType);

        Utf16ValueStringBuilder builder = m_master.WorkStringBuilder;

        builder.Clear();
        builder.Append(materialByTMP.name);

        // The suffix is what remains of the material name once the font name is removed. For
        // example, font FontA with material FontA_Outline gives _Outline, which is then looked up
        // among that type's suffixes. Replace removes every occurrence of the font name, not only
        // a leading one.
        builder.Replace(sFontNameByTMP, string.Empty);
        string materialSuffix = builder.ToString();

        int nSelectedMaterialIndex = DetermineFontMaterialIndexFromTypeAndSuffix(eSearchedFontType, materialSuffix);
        TMP_FontAsset replacedFontAsset = dispatchFontDatumBySearchedFontType.FontAsset;
        Material replacedMaterial = dispatchFontDatumBySearchedFontType.GetMaterial(nSelectedMaterialIndex);

        //全てのデータが取得できたら、フォントアセットとマテリアルをテキストに反映させる
        _targetText.font = replacedFontAsset;
        _targetText.fontSharedMaterial = replacedMaterial;
    }

#endregion

#region Replace Check Logic

    /// <summary>
    /// テキストのフォントデータを基本ロケール（日本語）と統一すべきかどうか.
    /// </summary>
    /// <param name="_text">判定対象となるテキストコンポーネント</param>
    /// <returns>true:基本フォントを維持する.false:基本フォントを破棄する</returns>
    private bool IsKeepBaseFont(Component _text) {
        // A null or destroyed component counts as keep, so it is skipped rather than replaced.
        if (null == _text) return true;

        //参照が実行時に取れない（破棄済みの）場合も実行しない
        if (null == _text.gameObject) return true;

        // Only a component implementing IUXKeepBaseFont on the text's own GameObject opts it out;
        // parent objects are not checked.
        return (null != _text.gameObject.GetComponent<IUXKeepBaseFont>());
    }

#endregion

#region Hierarchy-based Font Override

    /// <summary>
    /// 指定したUIオブジェクト以下について、TMPのフォントを現在指定言語（内部で確認）に合わせて置換あるいは拡張する
    /// </summary>
    /// <param name="_sectionParent">フォントオーバーライドを行いたいUIオブジェクト階層の親オブジェクト</param>
    /// <param name="_bIsInternalCall">内部呼び出しかどうかのフラグ</param>
    /// <param name="_bForceRelocalizeForDefaultLanguageIfLoaded">フォントデータムがロード済みなら、初期言語でも置換を行うかどうか</param>
    public void RequestApplyFontOverrideToHierarchySection(Transform _sectionParent,
        bool _bIsInternalCall = false, bool _bForceRelocalizeForDefaultLanguageIfLoaded = false) {
        if (null == _sectionParent) {
            Debug.LogError("null _sectionParent!");
            return;
        }

        // Replacement proceeds in two cases: the caller forces it while a datum is fully loaded,
        // or the active language is not the default.
        bool isCorrectMTPToolActive = IsFontDatumRequiredAndLoaded && _bForceRelocalizeForDefaultLanguageIfLoaded;

        // 初期言語で OverrideFont を呼び出している場合、且つロードされているフォントエセットもない場合、
        // ここで Font Override をやり直すための理由は存在しない。
        // デフォルトの状態だと機能自体は初期言語に等しいから。
        if (!isCorrectMTPToolActive) {
            if (Rensaren.GameFrame.CartridgeBase<SaveDataOrganizer>.Instance.IsActiveLanguageDefault) {
                return;
            }
        }

        // Passing true includes inactive children, so hidden texts are converted too before they
        // are shown.
        TextMeshProUGUI[] managedTexts = _sectionParent.GetComponentsInChildren<TextMeshProUGUI>(true);
        foreach (var text in managedTexts) {
            if (IsKeepBaseFont(text)) continue;

            RequestTMPFontReplacement(text);
        }
    }

#endregion

#region Relocalize

    public bool IsLocalizationDirty { get; set; }

    public async UniTask RequestRelocalize(CancellationToken _cancellationToken) {
        // The previous request is released before a new load; on the very first call the loader is
        // created instead.
        if (null != m_languageFontDatumLoader) {
            m_languageFontDatumLoader.RequestRelease();
        } else {
            m_languageFontDatumLoader = new SingleAssetLoader<UXTMPLanguageFontDatum>();
        }

        // The old datum is disposed before loading starts. While the new one loads,
        // FontDatumLoadedForLangauge is null and IsFontDatumRequiredAndLoaded is false.
        ReleaseLoadedLanguageFontDatum();

        Language eNewLang = Rensaren.GameFrame.CartridgeBase<SaveDataOrganizer>.Instance.ActiveLanguage;
        m_languageFontDatumLoader.LoadAssetAtAddress(CalcFontAddressablePath(eNewLang));

        // Waits until the loader stops loading, then takes its asset as the new datum.
        await UniTask.WaitUntil(() => !m_languageFontDatumLoader.IsLoading);
        m_loadedLanguageFontDatum = m_languageFontDatumLoader.GetAsset();
    }

#endregion

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="_master">{@link PersistentUIControllerGF} オブジェクト</param>
    /// <param name="_dataTable">{@link DataTable} オブジェクト</param>
    public FontLanguageController(PersistentUIControllerGF _master, DataTable _dataTable) {
        m_master = _master;
        m_fontTable = _dataTable.GetTable<DataTableFont>();
        m_fontTypeTable = _dataTable.GetTable<DataTableFontType>();

        //有効なフォントエセットをすべて調べあげ、フォント名をタイプにマッピングするコレクションを作る
        DataTableFont.ID[] fontIDs = EnumUtils.GetValues<DataTableFont.ID>();
        // Capacity matches the enum count; NONE and repeated names leave some of it unused.
        m_fontNameToTypeDictionary = new Dictionary<string, DataTableFontType.ID>(fontIDs.Length);

        foreach (var fontID in fontIDs) {
            if (DataTableFont.ID.NONE == fontID) continue;

            DataTableFont.DataPack fontData = m_fontTable.Data(fontID);

            // When several font IDs share a name, the first ID in enum order decides the type.
            if (m_fontNameToTypeDictionary.ContainsKey(fontData.fontName)) {
                continue;
            }
            m_fontNameToTypeDictionary.Add(fontData.fontName, (DataTableFontType.ID) fontData.fontType);
        }

        //有効なフォントタイプをすべて調べあげ、マテリアルサフィックスをインデックスにマッピングするコレクションを作る
        DataTableFontType.ID[] fontTypeIDs = EnumUtils.GetValues<DataTableFontType.ID>();
        m_fontTypeAndSuffixToMaterialIndexDictionary = new Dictionary<DataTableFontType.ID, Dictionary<string, int>>(fontTypeIDs.Length);

        foreach (var fontTypeID in fontTypeIDs) {
            if (DataTableFontType.ID.NONE == fontTypeID) continue;

            DataTableFontType.DataPack fontTypeData = m_fontTypeTable.Data(fontTypeID);
            m_fontTypeAndSuffixToMaterialIndexDictionary.Add(fontTypeID, new Dictionary<string, int>(6));

            // Each type has six suffix slots. Blank or whitespace slots are skipped, so they are
            // simply absent from the map. A suffix repeated within one type would make
            // Dictionary.Add throw.
            for (int nMaterialSuffixIndex = 0; nMaterialSuffixIndex < 6; nMaterialSuffixIndex++) {
                string fontMaterialSuffix = fontTypeData.GetMaterialSuffix(nMaterialSuffixIndex);
                if (string.IsNullOrWhiteSpace(fontMaterialSuffix)) continue;

                m_fontTypeAndSuffixToMaterialIndexDictionary[fontTypeID].Add(fontMaterialSuffix, nMaterialSuffixIndex);
            }
        }
    }

    public void Dispose() {
        //ロード解放
        ReleaseLoadedLanguageFontDatum();
        // The datum is released before the loader that produced it is disposed.
        if (null != m_languageFontDatumLoader) {
            m_languageFontDatumLoader.Dispose();
            m_languageFontDatumLoader = null;
        }

        // 読み取り系コレクションの解放
        if (null != m_fontTypeAndSuffixToMaterialIndexDictionary) {
            // Inner dictionaries are cleared first, then the outer one.
            foreach (var iterChildDictionary in m_fontTypeAndSuffixToMaterialIndexDictionary) {
                iterChildDictionary.Value.Clear();
            }
            m_fontTypeAndSuffixToMaterialIndexDictionary.Clear();
            m_fontTypeAndSuffixToMaterialIndexDictionary = null;
        }

        if (null != m_fontNameToTypeDictionary) {
            m_fontNameToTypeDictionary.Clear();
            m_fontNameToTypeDictionary = null;
        }

        // 参照解放
        m_fontTypeTable = null;
        m_fontTable = null;
    }
}
