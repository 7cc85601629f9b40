using Cysharp.Text;
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using Debug = UnityEngine.Debug;
using GFCCartridge = Rensaren.GameFrame.Cartridge.GFCInput;
using APP = App.Core;

namespace App {

public sealed class InputBindingsManager: IDisposable {

  private static readonly String c_sGamePadBindingGroup       = "PcMacWithoutKeyboard";
  private static readonly String c_sKeyboardMouseBindingGroup = "PCMac";
  private static readonly String c_sOKCancelBindingGroup      = "OKCancel";

  /// <summary>
  /// Maps an input's PresetA meaning to the input that carries it in the target preset. The target
  /// preset's function for this input is looked up, then the input that has that same function in
  /// PresetA is found. Returns NONE when no PresetA input has that function.
  /// </summary>
  private DataTableGamePadInput.ID    MapBaseGamePadInputToTargetPreset(
    DataTableGamePadInput.ID _eBaseInputID,
    DataTableGamePadPreset.ID _ePresetID)
  {
    // PresetA is the base layout, so every input maps to itself.
    if (DataTableGamePadPreset.ID.PresetA == _ePresetID)
      return _eBaseInputID; // No work needed.

    // Get the function defined for the base input...
    DataTableGamePadPreset.DataPack  dataPresetA = m_gamePadPresetTable.Data(DataTableGamePadPreset.ID.PresetA);
    DataTableGamePadPreset.DataPack  dataTargetPreset = m_gamePadPresetTable.Data(_ePresetID);
    DataTableGamePadFunction.ID      eBaseFunctionID = dataPresetA.GetFunctionForInput(_eBaseInputID);
    DataTableGamePadFunction.ID      eTargetFunctionID = dataTargetPreset.GetFunctionForInput(_eBaseInputID);

    // ...and find the input for that function in the specified preset.
    if (   eBaseFunctionID == eTargetFunctionID)
      return _eBaseInputID; // Shortcut: Could still have to do the search below, but it should return this OK anyway.

    DataTableGamePadInput.ID  eTargetInputID = DataTableGamePadInput.ID.NONE;
    // The first match in enum order wins, so if two inputs share a function in PresetA, the lower
    // ID is returned.
    foreach (DataTableGamePadInput.ID eInputIDToTest in m_realGamePadInputIDList) {
      if (dataPresetA.GetFunctionForInput(eInputIDToTest) == eTargetFunctionID) {
        eTargetInputID = eInputIDToTest;
        break;
      }
    }
    return eTargetInputID;
  }

  // Get the UI InputAction for an OK/Cancel button type. Will error (and return null) if passed
  //   an unsupported eButtonType.
  private InputAction   GetOKCancelInputAction(GFCCartridge.ButtonType _eButtonType) {
    Rensaren.GameFrame.InputSystemActions.UIActions  aGFCUIActions = GFCCartridge.Instance.m_input.UI;
    switch (_eButtonType) {
    case GFCCartridge.ButtonType.GFC_BTN_OK:  return aGFCUIActions.Submit;
    case GFCCartridge.ButtonType.GFC_BTN_CANCEL:  return aGFCUIActions.Cancel;
    default:
      Debug.LogError($"Unsupported eButtonType: {_eButtonType}!");
      return null;
    }
  }

  /// <summary>
  /// Rebuilds the OK/Cancel bindings from scratch: first removes any overrides, then rebinds each
  /// button to its platform-corrected gamepad button. A keyboard binding is added when a keyboard
  /// and mouse are present.
  /// </summary>
  private void RequestApplyOKCancel() {
    // Remove all non-default two-input sets.
    foreach (GFCCartridge.ButtonType eButtonType in m_okCancelDefaultButtonTypeList) {
      InputAction aInputAction = GetOKCancelInputAction(eButtonType);
      aInputAction?.RemoveBindingOverride(m_gamePadCommonBinding);
    }

    // Correct and apply for each button/sprite/sound, then apply the keyboard binding on the secondary input.
    PlatformSpecificManager             aPSMgr = APP.PlatformSpecificGF.Instance.GenericManager;
    KeySpriteController                 aKeySpriteCtrlr = APP.PersistentUIControllerGF.Instance.KeySpriteController;
    InputSystemUIInputModule            aUIInputModule = Rensaren.GameFrame.GameFrame.UIInputModule;
    foreach (GFCCartridge.ButtonType eButtonType in m_okCancelDefaultButtonTypeList) {
      InputAction aInputAction = GetOKCancelInputAction(eButtonType);
      if (null != aInputAction) {
        // The platform may swap OK and Cancel. When the result differs from eButtonType, the
        // action is rebound even without a keyboard.
        GFCCartridge.ButtonType eRealTargetButtonType = aPSMgr.CorrectOKCancelButtonBinding(eButtonType);

        // When we have a keyboard and mouse, we should either set the button action to keyboard+mouse
        //   or we should set it to a gamepad button with a keyboard+mouse backup.
        if (   eRealTargetButtonType != eButtonType
            || APP.PlatformSpecificGF.Instance.GenericManager.SupportsMouseAndKeyboard)
        {
          // Determine the proper binding.
          DataTableHelpBarDefaultKeyType.ID  eRealTargetKeyTypeID = aKeySpriteCtrlr.CalcDefaultKeyTypeForGFCButtonType(eRealTargetButtonType);
          m_workStringBuilder.Clear();
          m_workStringBuilder.AppendFormat(
            "<Gamepad>/{0}",
            m_keyTypeTable.Data(eRealTargetKeyTypeID).inputSystemPath);
          InputBinding  aBinding = new InputBinding {
            groups = c_sOKCancelBindingGroup,
            overridePath = m_workStringBuilder.ToString()};
          Debug.Log($"OK/Cancel eButtonType: {eButtonType}: Rebinding to eTargetButtonType: {eRealTargetButtonType} (eKeyTypeID: {eRealTargetKeyTypeID}, inputSystemPath: {m_workStringBuilder})");
          aInputAction.ApplyBindingOverride(aBinding);

          // Add keyboard+mouse backup.
          if (APP.PlatformSpecificGF.Instance.GenericManager.SupportsMouseAndKeyboard) {
            // The keyboard key is found through the keyboard function whose gamepad key type
            // matches, using its out-of-mission (menu) key.
            DataTableKeyboardFunction.ID  eMenuKeyboardFunctionID = CalcKeyTypeMenuKeyboardFunction(eRealTargetKeyTypeID);
            DataTableKeySpriteType.ID  eMenuKeyboardKeySpriteID = GetMenuKeyboardFunctionInput(eMenuKeyboardFunctionID);
            DataTableKeySpriteType.DataPack  dataMenuSpriteKeyboard = m_keySpriteTable.Data(eMenuKeyboardKeySpriteID);
            m_workStringBuilder.Clear();
            m_workStringBuilder.AppendFormat("<Keyboard>/{0}", dataMenuSpriteKeyboard.inputSystemPath);
            Debug.Log($"OK/Cancel eButtonType: {eButtonType}: Adding keyboard binding: {eMenuKeyboardFunctionID} (eKeySpriteID: {eMenuKeyboardKeySpriteID}, inputSystemPath: {m_workStringBuilder})");
            // AddBinding appends a new binding rather than overriding one, so each call adds
            // another keyboard binding to the action.
            aInputAction.AddBinding(m_workStringBuilder.ToString());
          }

          // Apply the correct InputAction to the appropriate InputSystemUIInputModule slot.
          switch (eButtonType) {
          case GFCCartridge.ButtonType.GFC_BTN_CANCEL:
            aUIInputModule.cancel = InputActionReference.Create(aInputAction);
            break;
          case GFCCartridge.ButtonType.GFC_BTN_OK:
            aUIInputModule.submit = InputActionReference.Create(aInputAction);
            break;
          }
        }
      }
    }
  }

  // Apply a GamePad preset (default input-function definitions).
  public void    RequestApplyGamePadPreset(DataTableGamePadPreset.ID _ePresetID) {
    // For now, we need to apply the full set of bindings for any preset we actively want.

    // Remove all non-default two-device sets.
    foreach (DataTableGamePadInput.ID eInputID in m_realGamePadInputIDList) {
      DataTableGamePadInput.DataPack  dataTargetInput = m_gamePadInputTable.Data(eInputID);
      InputAction  aInputAction = dataTargetInput.GetPrimaryInputAction();
      aInputAction?.RemoveBindingOverride(m_gamePadCommonBinding);
    }
    // After the revert the bindings are PresetA's, so nothing more is applied for it.
    if (DataTableGamePadPreset.ID.PresetA == _ePresetID)
      return; // No more work to do for the nondefault case: We already reverted it all.

    // Apply the preset bindings.
    foreach (DataTableGamePadInput.ID eBaseInputID in m_realGamePadInputIDList) {
      DataTableGamePadInput.DataPack  dataTargetInput = m_gamePadInputTable.Data(eBaseInputID);
      InputAction  aInputAction = dataTargetInput.GetPrimaryInputAction();
      if (   null != aInputAction) {
        // Create the override...
        DataTableGamePadInput.ID  eTargetInputID = MapBaseGamePadInputToTargetPreset(eBaseInputID, _ePresetID);
        DataTableGamePadInput.DataPack  dataSourceInput = m_gamePadInputTable.Data(eTargetInputID);
        m_workStringBuilder.Clear();
        DataTableHelpBarDefaultKeyType.ID  eKeyTypeID = dataSourceInput.GetPrimaryInputKeyType();
        // Inputs without a key type (including the NONE that the mapping returns) are left on
        // their reverted default binding.
        if (DataTableHelpBarDefaultKeyType.ID.NONE != eKeyTypeID) {
          m_workStringBuilder.AppendFormat(
            "<Gamepad>/{0}",
            m_keyTypeTable.Data(eKeyTypeID).inputSystemPath);
          Debug.Log($"eBaseFunctionID: {m_gamePadPresetTable.Data(DataTableGamePadPreset.ID.PresetA).GetFunctionForInput(eBaseInputID)}: Rebinding eInputID: {eBaseInputID} to eTargetInputID: {eTargetInputID} (inputSystemPath: {m_workStringBuilder})");
          InputBinding  aBinding = new InputBinding {
            groups = c_sGamePadBindingGroup,
            overridePath = m_workStringBuilder.ToString()};
          aInputAction.ApplyBindingOverride(aBinding);
        }
      }
    }
  }

  /// <summary>
  /// Translates a PresetA key type to the key type that does the same job in the given preset.
  /// Unknown key types, and ones without an equivalent, come back unchanged.
  /// </summary>
  public DataTableHelpBarDefaultKeyType.ID    CorrectGamePadKeyTypeIDForPreset(
    DataTableHelpBarDefaultKeyType.ID  _eKeyTypeID,
    DataTableGamePadPreset.ID  _ePresetID)
  {
    // Check each non-NONE, non_duplicate scancode.
    foreach (DataTableGamePadInput.ID eBaseInputID in m_realGamePadInputIDList) {
      DataTableGamePadInput.DataPack  dataTargetInput = m_gamePadInputTable.Data(eBaseInputID);
      // The first input with this key type is used. Later inputs that share it are not checked.
      if (_eKeyTypeID == dataTargetInput.GetPrimaryInputKeyType()) {
        // Base action found: Get the equivalent key datum for the specified preset.
        DataTableGamePadInput.ID  eTargetInputID = MapBaseGamePadInputToTargetPreset(eBaseInputID, _ePresetID);
        if (DataTableGamePadInput.ID.NONE == eTargetInputID)
          return _eKeyTypeID; // Target scancode not defined (no equivalent in target preset)
        // Return new scancode.
        DataTableGamePadInput.DataPack  dataSourceInput = m_gamePadInputTable.Data(eTargetInputID);
        return dataSourceInput.GetPrimaryInputKeyType();
      }
    }
    return _eKeyTypeID; // Return identity for unsupported scancodes.
  }

  // Because we have HUGE dependencies in Save Data (which we must not change
  //   until an appropriate Save-Data-Singleton exists)...
  private SteamData SteamData  {
    get {
      return APP.SaveDataOrganizer.Instance.saveData.steamData;
    }
  }

  /// <summary>
  /// A user override from the save data takes priority. NONE means the user never changed this
  /// function, so the table default is used.
  /// </summary>
  public DataTableKeySpriteType.ID    GetInMissionKeyboardFunctionInput(
    DataTableKeyboardFunction.ID  _eFunctionID)
  {
    DataTableKeySpriteType.ID  eOverrideKeySpriteID = SteamData.GetKeyboardFunctionInputOverride(_eFunctionID);
    if (DataTableKeySpriteType.ID.NONE != eOverrideKeySpriteID)
      return eOverrideKeySpriteID;

    // Else, return the default.
    return GetDefaultInMissionKeyboardFunctionInput(_eFunctionID);
  }

  // Return the constant in-mission input defined in the data table (ignores user-defined input).
  private DataTableKeySpriteType.ID  GetDefaultInMissionKeyboardFunctionInput(
    DataTableKeyboardFunction.ID  _eFunctionID)
  {
    return (DataTableKeySpriteType.ID)(
      m_keyboardFunctionTable
      .Data(_eFunctionID)
      .defaultInGameKeySpriteType);
  }

  private DataTableKeySpriteType.ID    GetMenuKeyboardFunctionInput(
    DataTableKeyboardFunction.ID  _eFunctionID)
  {
    return (DataTableKeySpriteType.ID)(
      m_keyboardFunctionTable
      .Data(_eFunctionID)
      .defaultOutGameKeySpriteType);
  }

  private DataTableKeyboardFunction.ID  CalcKeyTypeMenuKeyboardFunction(
    DataTableHelpBarDefaultKeyType.ID  _eKeyType)
  {
    foreach (DataTableKeyboardFunction.ID  eFunctionID in m_realKeyboardFunctionIDList) {
      if (m_keyboardFunctionTable.Data(eFunctionID).gamepadKeyTypeID == (Int32)_eKeyType) {
        return eFunctionID;
      }
    }
    return DataTableKeyboardFunction.ID.NONE;
  }

  /// <summary>
  /// Assigns a key to a function and keeps keys unique by swapping. Example: A uses X and B uses Y.
  /// Setting A to Y moves X to B, so B ends up on X and A on Y.
  /// </summary>
  public void SetKeyboardFunctionInput(
    DataTableKeyboardFunction.ID  _eFunctionID,
    DataTableKeySpriteType.ID  _eKeySpriteID)
  {
    // (Try to) revert conflicting assignment(s).
    DataTableKeyboardFunction.ID  eOldOwnedFunctionID = DataTableKeyboardFunction.ID.NONE;
    foreach (DataTableKeyboardFunction.ID  eFunctionID in m_realKeyboardFunctionIDList) {
      // Only the first function already using this key is swapped. The search includes
      // _eFunctionID itself, in which case it gets its own current key back.
      if (GetInMissionKeyboardFunctionInput(eFunctionID) == _eKeySpriteID) {
        eOldOwnedFunctionID = eFunctionID;
        break;
      }
    }

    if (DataTableKeyboardFunction.ID.NONE != eOldOwnedFunctionID) {
      DataTableKeySpriteType.ID  eTargetFunctionExistingKeySpriteID = GetInMissionKeyboardFunctionInput(_eFunctionID);
      // With no current key on the target function there is nothing to give the old owner, so
      // nothing is saved.
      if (DataTableKeySpriteType.ID.NONE == eTargetFunctionExistingKeySpriteID) {
        Debug.LogError("eTargetFunctionExistingKeySpriteID is NONE! Abandoning reassignment.");
        return;
      }
      // The old owner is written first. Both writes go to save data only, so call
      // RequestApplyKeyboardOverridesActive for them to take effect.
      SteamData.SetKeyboardFunctionInputOverride(eOldOwnedFunctionID, eTargetFunctionExistingKeySpriteID);
    }
    SteamData.SetKeyboardFunctionInputOverride(_eFunctionID, _eKeySpriteID);
  }

  // Also, we must have different bindings for In-Mission and Persistent.
  public void   RequestApplyKeyboardOverridesActive(bool _bUseInMissionInputBindings) {
    if (!APP.PlatformSpecificGF.Instance.GenericManager.SupportsMouseAndKeyboard)
      return;

    foreach (DataTableKeyboardFunction.ID eFunctionID in m_realKeyboardFunctionIDList) {
      String  sBasePath;
      // The decision and the data...
      DataTableKeySpriteType.ID  eTargetKeySpriteID
        = _bUseInMissionInputBindings
        ? GetInMissionKeyboardFunctionInput(eFunctionID)
        : GetMenuKeyboardFunctionInput(eFunctionID);
      DataTableKeySpriteType.DataPack  dataTargetSprite = m_keySpriteTable.Data(eTargetKeySpriteID);
      // Any device type other than Mouse is treated as a keyboard path.
      switch ((DataTableInputDeviceType.ID)dataTargetSprite.inputDeviceType) {
      case DataTableInputDeviceType.ID.Mouse:
        sBasePath = "<Mouse>/{0}";
        break;
      case DataTableInputDeviceType.ID.Keyboard:
      default:
        sBasePath = "<Keyboard>/{0}";
        break;
      }
      m_workStringBuilder.Clear();
      m_workStringBuilder.AppendFormat(sBasePath, dataTargetSprite.inputSystemPath);

      // The task...
      DataTableKeyboardFunction.DataPack  dataFunction = m_keyboardFunctionTable.Data(eFunctionID);
      Int32  nBindingIndex;
      InputAction  aAction = dataFunction.GetInputAction(out nBindingIndex);
      if (null != aAction) {
        Debug.Log($"eKeyboardFunctionID: {eFunctionID}: Rebinding to eKeySpriteID: {eTargetKeySpriteID} (inputSystemPath: {m_workStringBuilder})");
        InputBinding  aBinding = new InputBinding {
          groups = c_sKeyboardMouseBindingGroup,
          overridePath = m_workStringBuilder.ToString()};
        // Keyboard has multiple bindings, unlike most others...
        if (-1 != nBindingIndex) {
          aAction.ApplyBindingOverride(
            nBindingIndex,
            aBinding);
        } else {
          aAction.ApplyBindingOverride(aBinding);
        }
      }
    }
  }

  // For the purposes of the options menu, MOVE* must refer to the IN-MISSION KeySprite, but all
  //   others must map to the default.
  public DataTableKeySpriteType.ID    CorrectKeySpriteIDForInMissionBinding(
      DataTableKeySpriteType.ID  _eKeySpriteID)
  {
    foreach (DataTableKeyboardFunction.ID  eFunctionID in m_realKeyboardFunctionIDList) {
      if (GetDefaultInMissionKeyboardFunctionInput(eFunctionID) == _eKeySpriteID) {
        return GetInMissionKeyboardFunctionInput(eFunctionID);
      }
    }
    return _eKeySpriteID;
  }

  // For the purposes of the key change functions, MOVE* must map back to the default.
  public DataTableKeySpriteType.ID    CorrectKeySpriteIDForMenuBinding(
      DataTableKeySpriteType.ID  _eKeySpriteID)
  {
    foreach (DataTableKeyboardFunction.ID  eFunctionID in m_realKeyboardFunctionIDList) {
      if (GetDefaultInMissionKeyboardFunctionInput(eFunctionID) == _eKeySpriteID) {
        return GetMenuKeyboardFunctionInput(eFunctionID);
      }
    }
    return _eKeySpriteID;
  }

  public Boolean    IsInitialized {
    get { return m_bIsInitialized; }
  }

  /// <summary>
  /// The tables and ID lists are filled asynchronously, so IsInitialized stays false and the other
  /// members are not usable until StartingTask finishes.
  /// </summary>
  public InputBindingsManager() {
    m_workStringBuilder = ZString.CreateStringBuilder();
    StartingTask(Rensaren.GameFrame.GameFrame.appCancelToken).Forget();
  }

  private async UniTaskVoid StartingTask(CancellationToken _cancellationToken) {
    await Rensaren.GameFrame.GameFrame.AllReadyWaitTask().WithCancellation(Rensaren.GameFrame.GameFrame.appCancelToken);
    // Waits one more Update after everything reports ready before reading the tables and applying
    // bindings.
    await UniTask.DelayFrame(0, PlayerLoopTiming.Update);

    APP.DataTable                 aDataTable = APP.DataTable.Instance;
    m_gamePadInputTable        = aDataTable.GetTable<DataTableGamePadInput>();
    m_gamePadPresetTable       = aDataTable.GetTable<DataTableGamePadPreset>();
    m_keyboardFunctionTable    = aDataTable.GetTable<DataTableKeyboardFunction>();
    m_keyTypeTable             = aDataTable.GetTable<DataTableHelpBarDefaultKeyType>();
    m_keySpriteTable           = aDataTable.GetTable<DataTableKeySpriteType>();
    // Initialize the work-list of IDs.
    m_realGamePadInputIDList = // All enum values except NONE = 0
      EnumUtils.GetValues<DataTableGamePadInput.ID>()
      .Where(eInputID => DataTableGamePadInput.ID.NONE != eInputID)
      .ToList();
    m_realKeyboardFunctionIDList
      = EnumUtils.GetValues<DataTableKeyboardFunction.ID>()
      .Where(eInputID => DataTableKeyboardFunction.ID.NONE != eInputID)
      .ToList();
    m_okCancelDefaultButtonTypeList
      = (new GFCCartridge.ButtonType[] {
        GFCCartridge.ButtonType.GFC_BTN_OK,
        GFCCartridge.ButtonType.GFC_BTN_CANCEL,
        })
      .ToList();
    // The common part of our bindings...
    m_gamePadCommonBinding = new InputBinding {groups = c_sGamePadBindingGroup};
    m_okCancelCommonBinding = new InputBinding {groups = c_sOKCancelBindingGroup};
    // Initial binding setup overrides...
    RequestApplyOKCancel();
    // Since we can't statically rig this for user-modified bindings..
    if (!APP.SaveDataOrganizer.IsActionTestScene)
      RequestApplyKeyboardOverridesActive(false);
    m_bIsInitialized = true;
  }

  // Destroy allocations: Just use it as a collected class.
  public void Dispose() {
    if (0 < m_workStringBuilder.Length)
      m_workStringBuilder.Dispose();

    if (null != m_okCancelDefaultButtonTypeList) {
      m_okCancelDefaultButtonTypeList.Clear();
      m_okCancelDefaultButtonTypeList = null;
    }

    if (null != m_realKeyboardFunctionIDList) {
      m_realKeyboardFunctionIDList.Clear();
      m_realKeyboardFunctionIDList = null;
    }

    if (null != m_realGamePadInputIDList) {
      m_realGamePadInputIDList.Clear();
      m_realGamePadInputIDList = null;
    }

    m_keySpriteTable = null;
    m_keyTypeTable = null;
    m_keyboardFunctionTable = null;
    m_gamePadPresetTable = null;
    m_gamePadInputTable = null;
  }

  // Nothing except ID to ID conversion uses DataPacks:
  //   Definitionalize all table dependencies explicitly.
  private DataTableGamePadInput       m_gamePadInputTable;
  private DataTableGamePadPreset      m_gamePadPresetTable;
  private DataTableKeyboardFunction   m_keyboardFunctionTable;
  private DataTableHelpBarDefaultKeyType    m_keyTypeTable;
  private DataTableKeySpriteType            m_keySpriteTable;

  private List<DataTableGamePadInput.ID>    m_realGamePadInputIDList;
  private List<DataTableKeyboardFunction.ID>  m_realKeyboardFunctionIDList;
  private List<GFCCartridge.ButtonType>  m_okCancelDefaultButtonTypeList;

  // The common binding properties for our game.
  //   @note Easy enough to do on a per-binding basis, but this way's cleaner.
  private InputBinding    m_gamePadCommonBinding;
  private InputBinding    m_okCancelCommonBinding;

  private Utf16ValueStringBuilder   m_workStringBuilder;
  private Boolean                   m_bIsInitialized;

} // public sealed class InputBindingsManager

} // namespace App
