/*
 * Turns help-bar key types from data tables into key sprite IDs and then into rich-text sprite
 * tags, picking glyphs for the active input display: the keyboard or one of the gamepad families.
 * The constructor caches one DefaultKeyTypeDatum per table row, holding the row, the abstract
 * controls it stands for and a face-button type. GenerateKeySpriteContent works in stages. On
 * gamepads it first lets GameManager or the platform layer swap the key type. Next it either reads
 * a per-controller sprite column straight from the row or expands the row's controls through fixed
 * controller and keyboard tables. On keyboard it then lets GameManager remap each sprite. A shared
 * scratch list and a shared string builder hold intermediate results, so calls must not overlap,
 * and Dispose must be the last call.
 */
using App;
using App.Core;
using static App.OptionsData;

using Cysharp.Text;

using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using Rensaren.Tool.DataTable;

using System;
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// Holds both data tables, the active input display value and reusable buffers. Every Generate and
/// text call reads m_nActiveInputUIType at call time, so setting ActiveInputUIType or calling
/// ReflectActiveInputUITypeFromSavedData only affects later calls.
/// </summary>
public sealed class KeySpriteController : IDisposable
{
    /// <summary>
    /// Builds the metadata dictionary by walking the help-bar table by index, so every row except
    /// NONE gets a datum. A table with zero rows leaves the dictionary empty, and every later
    /// lookup then throws KeyNotFoundException.
    /// </summary>
    public KeySpriteController(DataTable _dataTable)
    {
        m_helpBarDefaultKeyTypeTable = _dataTable.GetTable<DataTableHelpBarDefaultKeyType>();
        m_keySpriteTypeTable         = _dataTable.GetTable<DataTableKeySpriteType>();

        // Replaces the empty dictionary made by the field initializer with one presized to the row
        // count.
        m_defaultKeyTypeMetadata = new Dictionary<DataTableHelpBarDefaultKeyType.ID, DefaultKeyTypeDatum>(m_helpBarDefaultKeyTypeTable.Count);
        for (int ii = 0; ii < m_helpBarDefaultKeyTypeTable.Count; ii++)
        {
            // The row key at this index is cast to the key-type enum, and the dictionary is keyed
            // by that value.
            DataTableHelpBarDefaultKeyType.ID eDefaultKeyType         = (DataTableHelpBarDefaultKeyType.ID)m_helpBarDefaultKeyTypeTable.GetKeyFromIndex(ii);
            // Only five key types get a real GFCInput button here. Every other row passes None,
            // which the datum converts through GFCInput.ButtonTypeToInt before storing it.
            GFCInput.ButtonType               eButtonType             = GFCInput.ButtonType.None;
            // NONE rows are skipped, so NONE is never a key of the dictionary and passing it to
            // any lookup throws.
            if (DataTableHelpBarDefaultKeyType.ID.NONE != eDefaultKeyType)
            {
                switch (eDefaultKeyType)
                {
                    case DataTableHelpBarDefaultKeyType.ID.ButtonCross:
                        eButtonType = GFCInput.ButtonType.Cross;
                        break;
                    case DataTableHelpBarDefaultKeyType.ID.ButtonCircle:
                        eButtonType = GFCInput.ButtonType.Circle;
                        break;
                    case DataTableHelpBarDefaultKeyType.ID.ButtonSquare:
                        eButtonType = GFCInput.ButtonType.Square;
                        break;
                    case DataTableHelpBarDefaultKeyType.ID.ButtonTriangle:
                        eButtonType = GFCInput.ButtonType.Triangle;
                        break;
                    case DataTableHelpBarDefaultKeyType.ID.ButtonOption:
                        eButtonType = GFCInput.ButtonType.Options;
                        break;
                    default:
                        eButtonType = GFCInput.ButtonType.None;
                        break;
                }

                // Indexer assignment, so a key that appears twice in the table overwrites the
                // earlier datum instead of throwing.
                m_defaultKeyTypeMetadata[eDefaultKeyType] = new DefaultKeyTypeDatum(m_helpBarDefaultKeyTypeTable, eDefaultKeyType, eButtonType);
            }
        }

        // Starts on the XInput controller display until a caller sets ActiveInputUIType or
        // reflects the saved data.
        m_nActiveInputUIType = AppConsts.Options.KEY_SPRITE_TYPE_ID_X_INPUT_CONTROLLER;

        // A capacity of four covers the largest expansion a single key type produces, the
        // four-direction pad and stick entries. Longer results from the array overload simply grow
        // the list.
        m_workKeySpriteSubList     = new List<DataTableKeySpriteType.ID>(4);
        // Reused by KeySpriteArrayToText for every render instead of building a new string builder
        // per call.
        m_workStringBuilder        = ZString.CreateStringBuilder();
    }

    /// <summary>
    /// Releases the builder, the scratch list, each datum and both table references. Afterwards the
    /// Generate methods, the text methods and the lookups reach null fields, so this must be the
    /// last call on the instance.
    /// </summary>
    public void Dispose()
    {
        if (m_workStringBuilder.Length > 0)
        {
            m_workStringBuilder.Dispose();
        }

        if (null != m_workKeySpriteSubList)
        {
            m_workKeySpriteSubList.Clear();
            m_workKeySpriteSubList = null;
        }

        if (null != m_defaultKeyTypeMetadata)
        {
            // Each datum's Dispose only drops its control array; its table row stays referenced
            // until the dictionary itself is cleared just below.
            foreach (KeyValuePair<DataTableHelpBarDefaultKeyType.ID, DefaultKeyTypeDatum> pair in m_defaultKeyTypeMetadata)
            {
                pair.Value.Dispose();
            }

            m_defaultKeyTypeMetadata.Clear();
            m_defaultKeyTypeMetadata = null;
        }

        // Dropping the table references means KeySpriteArrayToText can no longer resolve sprite
        // indices after disposal.
        m_keySpriteTypeTable         = null;
        m_helpBarDefaultKeyTypeTable = null;
    }

    /// <summary>
    /// Maps a Unity KeyCode to the matching keyboard or mouse sprite. Only keys listed here have
    /// glyphs, so for instance F10 to F12, Numlock or the Windows keys fall to NONE. Every key
    /// produced by the keyboard table in the fill method has a case here.
    /// </summary>
    private static DataTableKeySpriteType.ID UnityKeyCodeToUXKeySpriteType(KeyCode _eKeyCode)
    {
        switch (_eKeyCode)
        {
            case KeyCode.Backspace:
                return DataTableKeySpriteType.ID.Backspace;
            case KeyCode.Tab:
                return DataTableKeySpriteType.ID.LeftTab;
            case KeyCode.Return:
                return DataTableKeySpriteType.ID.Enter;
            case KeyCode.Pause:
                return DataTableKeySpriteType.ID.Pause;
            case KeyCode.Escape:
                return DataTableKeySpriteType.ID.Esc;
            case KeyCode.Space:
                return DataTableKeySpriteType.ID.Space;
            case KeyCode.Comma:
                return DataTableKeySpriteType.ID.Comma;
            case KeyCode.Minus:
                return DataTableKeySpriteType.ID.VerticalBar;
            case KeyCode.Period:
                return DataTableKeySpriteType.ID.AlphaPeriod;
            case KeyCode.Slash:
                return DataTableKeySpriteType.ID.AlphaForwardSlash;
            case KeyCode.Alpha0:
                return DataTableKeySpriteType.ID.Alpha0;
            case KeyCode.Alpha1:
                return DataTableKeySpriteType.ID.Alpha1;
            case KeyCode.Alpha2:
                return DataTableKeySpriteType.ID.Alpha2;
            case KeyCode.Alpha3:
                return DataTableKeySpriteType.ID.Alpha3;
            case KeyCode.Alpha4:
                return DataTableKeySpriteType.ID.Alpha4;
            case KeyCode.Alpha5:
                return DataTableKeySpriteType.ID.Alpha5;
            case KeyCode.Alpha6:
                return DataTableKeySpriteType.ID.Alpha6;
            case KeyCode.Alpha7:
                return DataTableKeySpriteType.ID.Alpha7;
            case KeyCode.Alpha8:
                return DataTableKeySpriteType.ID.Alpha8;
            case KeyCode.Alpha9:
                return DataTableKeySpriteType.ID.Alpha9;
            case KeyCode.Colon:
                return DataTableKeySpriteType.ID.Colon;
            case KeyCode.Semicolon:
                return DataTableKeySpriteType.ID.Semicolon;
            case KeyCode.At:
                return DataTableKeySpriteType.ID.AtSign;
            case KeyCode.LeftBracket:
                return DataTableKeySpriteType.ID.LeftBracket;
            case KeyCode.Backslash:
                return DataTableKeySpriteType.ID.Backslash;
            case KeyCode.RightBracket:
                return DataTableKeySpriteType.ID.RightBracket;
            case KeyCode.Caret:
                return DataTableKeySpriteType.ID.Caret;
            case KeyCode.Underscore:
                return DataTableKeySpriteType.ID.Underscore;
            case KeyCode.A:
                return DataTableKeySpriteType.ID.A_Key;
            case KeyCode.B:
                return DataTableKeySpriteType.ID.B_Key;
            case KeyCode.C:
                return DataTableKeySpriteType.ID.C_Key;
            case KeyCode.D:
                return DataTableKeySpriteType.ID.D_Key;
            case KeyCode.E:
                return DataTableKeySpriteType.ID.E_Key;
            case KeyCode.F:
                return DataTableKeySpriteType.ID.F_Key;
            case KeyCode.G:
                return DataTableKeySpriteType.ID.G_Key;
            case KeyCode.H:
                return DataTableKeySpriteType.ID.H_Key;
            case KeyCode.I:
                return DataTableKeySpriteType.ID.I_Key;
            case KeyCode.J:
                return DataTableKeySpriteType.ID.J_Key;
            case KeyCode.K:
                return DataTableKeySpriteType.ID.K_Key;
            case KeyCode.L:
                return DataTableKeySpriteType.ID.L_Key;
            case KeyCode.M:
                return DataTableKeySpriteType.ID.M_Key;
            case KeyCode.N:
                return DataTableKeySpriteType.ID.N_Key;
            case KeyCode.O:
                return DataTableKeySpriteType.ID.O_Key;
            case KeyCode.P:
                return DataTableKeySpriteType.ID.P_Key;
            case KeyCode.Q:
                return DataTableKeySpriteType.ID.Q_Key;
            case KeyCode.R:
                return DataTableKeySpriteType.ID.R_Key;
            case KeyCode.S:
                return DataTableKeySpriteType.ID.S_Key;
            case KeyCode.T:
                return DataTableKeySpriteType.ID.T_Key;
            case KeyCode.U:
                return DataTableKeySpriteType.ID.U_Key;
            case KeyCode.V:
                return DataTableKeySpriteType.ID.V_Key;
            case KeyCode.W:
                return DataTableKeySpriteType.ID.W_Key;
            case KeyCode.X:
                return DataTableKeySpriteType.ID.X_Key;
            case KeyCode.Y:
                return DataTableKeySpriteType.ID.Y_Key;
            case KeyCode.Z:
                return DataTableKeySpriteType.ID.Z_Key;
            case KeyCode.Delete:
                return DataTableKeySpriteType.ID.Delete;
            case KeyCode.Keypad0:
                return DataTableKeySpriteType.ID.NumPad0;
            case KeyCode.Keypad1:
                return DataTableKeySpriteType.ID.NumPad1;
            case KeyCode.Keypad2:
                return DataTableKeySpriteType.ID.NumPad2;
            case KeyCode.Keypad3:
                return DataTableKeySpriteType.ID.NumPad3;
            case KeyCode.Keypad4:
                return DataTableKeySpriteType.ID.NumPad4;
            case KeyCode.Keypad5:
                return DataTableKeySpriteType.ID.NumPad5;
            case KeyCode.Keypad6:
                return DataTableKeySpriteType.ID.NumPad6;
            case KeyCode.Keypad7:
                return DataTableKeySpriteType.ID.NumPad7;
            case KeyCode.Keypad8:
                return DataTableKeySpriteType.ID.NumPad8;
            case KeyCode.Keypad9:
                return DataTableKeySpriteType.ID.NumPad9;
            case KeyCode.KeypadPeriod:
                return DataTableKeySpriteType.ID.NumPadPeriod;
            case KeyCode.KeypadDivide:
                return DataTableKeySpriteType.ID.NumPadForwardSlash;
            case KeyCode.KeypadMultiply:
                return DataTableKeySpriteType.ID.NumPadAsterisk;
            case KeyCode.KeypadMinus:
                return DataTableKeySpriteType.ID.NumPadMinus;
            case KeyCode.KeypadPlus:
                return DataTableKeySpriteType.ID.NumPadPlus;
            case KeyCode.KeypadEnter:
                return DataTableKeySpriteType.ID.NumEnter;
            case KeyCode.UpArrow:
                return DataTableKeySpriteType.ID.UpArrow;
            case KeyCode.DownArrow:
                return DataTableKeySpriteType.ID.DownArrow;
            case KeyCode.RightArrow:
                return DataTableKeySpriteType.ID.RightArrow;
            case KeyCode.LeftArrow:
                return DataTableKeySpriteType.ID.LeftArrow;
            case KeyCode.Insert:
                return DataTableKeySpriteType.ID.InsertKey;
            case KeyCode.Home:
                return DataTableKeySpriteType.ID.Home;
            case KeyCode.End:
                return DataTableKeySpriteType.ID.End;
            case KeyCode.PageUp:
                return DataTableKeySpriteType.ID.PageUp;
            case KeyCode.PageDown:
                return DataTableKeySpriteType.ID.PageDown;
            case KeyCode.F1:
                return DataTableKeySpriteType.ID.F1;
            case KeyCode.F2:
                return DataTableKeySpriteType.ID.F2;
            case KeyCode.F3:
                return DataTableKeySpriteType.ID.F3;
            case KeyCode.F4:
                return DataTableKeySpriteType.ID.F4;
            case KeyCode.F5:
                return DataTableKeySpriteType.ID.F5;
            case KeyCode.F6:
                return DataTableKeySpriteType.ID.F6;
            case KeyCode.F7:
                return DataTableKeySpriteType.ID.F7;
            case KeyCode.F8:
                return DataTableKeySpriteType.ID.F8;
            case KeyCode.F9:
                return DataTableKeySpriteType.ID.F9;
            case KeyCode.CapsLock:
                return DataTableKeySpriteType.ID.CapsLock;
            case KeyCode.ScrollLock:
                return DataTableKeySpriteType.ID.ScrollLock;
            case KeyCode.RightShift:
                return DataTableKeySpriteType.ID.RightShift;
            case KeyCode.LeftShift:
                return DataTableKeySpriteType.ID.LeftShift;
            case KeyCode.RightControl:
                return DataTableKeySpriteType.ID.RightCtrl;
            case KeyCode.LeftControl:
                return DataTableKeySpriteType.ID.LeftCtrl;
            case KeyCode.RightAlt:
                return DataTableKeySpriteType.ID.RightAlt;
            case KeyCode.LeftAlt:
                return DataTableKeySpriteType.ID.LeftAlt;
            case KeyCode.Print:
                return DataTableKeySpriteType.ID.PrintScreen;
            case KeyCode.Mouse0:
                return DataTableKeySpriteType.ID.MouseLeftButton;
            case KeyCode.Mouse1:
                return DataTableKeySpriteType.ID.MouseRightButton;
            case KeyCode.Mouse2:
                return DataTableKeySpriteType.ID.MouseCenterButton;
            case KeyCode.Mouse3:
                return DataTableKeySpriteType.ID.MouseButton4;
            case KeyCode.Mouse4:
                return DataTableKeySpriteType.ID.MouseButton5;
            case KeyCode.Mouse5:
                return DataTableKeySpriteType.ID.MouseButton6;
            case KeyCode.Mouse6:
                return DataTableKeySpriteType.ID.MouseButton7;
            // Any unlisted code, KeyCode.None included, yields NONE instead of throwing, and
            // callers add that NONE to their result as it is.
            default:
                return DataTableKeySpriteType.ID.NONE;
        }
    }

    /// <summary>
    /// Picks one of four candidate sprites for the controller family. PS4 doubles as the fallback,
    /// so PS4 itself and any other UIControllerType value both get the first candidate.
    /// </summary>
    private static DataTableKeySpriteType.ID SelectControllerKeySpriteType(AppConsts.Platform.UIControllerType _eVCType, DataTableKeySpriteType.ID _ePS4, DataTableKeySpriteType.ID _ePS5, DataTableKeySpriteType.ID _eXInput, DataTableKeySpriteType.ID _eSwitch)
    {
        // The order of the candidates in the parameter list is PS4, PS5, XInput, Switch, and every
        // call below passes them in that order.
        switch (_eVCType)
        {
            case AppConsts.Platform.UIControllerType.PS5:
                return _ePS5;
            case AppConsts.Platform.UIControllerType.XInput:
                return _eXInput;
            case AppConsts.Platform.UIControllerType.Switch:
                return _eSwitch;
            default:
                return _ePS4;
        }
    }

    /// <summary>
    /// Maps an abstract control to the glyph of the given controller family. Face buttons follow
    /// position, not label. Button00 is Circle on PlayStation, B on XInput and A on Switch, and
    /// Button01 is Cross, A and B. Only the System00 and System01 rows give PS4 and PS5 different
    /// sprites; every other row passes the same PlayStation sprite twice.
    /// </summary>
    private static DataTableKeySpriteType.ID InputControlTypeToUXKeySpriteType(InputControlType _eInputControlType, AppConsts.Platform.UIControllerType _eVCType)
    {
        switch (_eInputControlType)
        {
            case InputControlType.Button00:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationCircle, DataTableKeySpriteType.ID.PlayStationCircle, DataTableKeySpriteType.ID.XInputB, DataTableKeySpriteType.ID.XInputA);
            case InputControlType.Button01:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationCross, DataTableKeySpriteType.ID.PlayStationCross, DataTableKeySpriteType.ID.XInputA, DataTableKeySpriteType.ID.XInputB);
            case InputControlType.Button02:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationTriangle, DataTableKeySpriteType.ID.PlayStationTriangle, DataTableKeySpriteType.ID.XInputY, DataTableKeySpriteType.ID.XInputX);
            case InputControlType.Button03:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationSquare, DataTableKeySpriteType.ID.PlayStationSquare, DataTableKeySpriteType.ID.XInputX, DataTableKeySpriteType.ID.XInputY);
            case InputControlType.Button04:
                // Shoulder buttons use the shared PlayStation L1/R1 sprites, XInput LB/RB and
                // Switch L/R, and the triggers below follow the same pattern with L2/R2, LT/RT and
                // ZL/ZR.
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationL1, DataTableKeySpriteType.ID.PlayStationL1, DataTableKeySpriteType.ID.XInputLB, DataTableKeySpriteType.ID.SwitchL);
            case InputControlType.Button05:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationR1, DataTableKeySpriteType.ID.PlayStationR1, DataTableKeySpriteType.ID.XInputRB, DataTableKeySpriteType.ID.SwitchR);
            case InputControlType.Button06:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationL2, DataTableKeySpriteType.ID.PlayStationL2, DataTableKeySpriteType.ID.XInputLT, DataTableKeySpriteType.ID.SwitchZL);
            case InputControlType.Button07:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationR2, DataTableKeySpriteType.ID.PlayStationR2, DataTableKeySpriteType.ID.XInputRT, DataTableKeySpriteType.ID.SwitchZR);
            case InputControlType.Button08:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationL3, DataTableKeySpriteType.ID.PlayStationL3, DataTableKeySpriteType.ID.XInputLPush, DataTableKeySpriteType.ID.SwitchLPush);
            case InputControlType.Button09:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationR3, DataTableKeySpriteType.ID.PlayStationR3, DataTableKeySpriteType.ID.XInputRPush, DataTableKeySpriteType.ID.SwitchRPush);
            case InputControlType.PadUp:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationDPadUp, DataTableKeySpriteType.ID.PlayStationDPadUp, DataTableKeySpriteType.ID.XInputDPadUp, DataTableKeySpriteType.ID.SwitchDPadUp);
            case InputControlType.PadDown:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationDPadDown, DataTableKeySpriteType.ID.PlayStationDPadDown, DataTableKeySpriteType.ID.XInputDPadDown, DataTableKeySpriteType.ID.SwitchDPadDown);
            case InputControlType.PadLeft:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationDPadLeft, DataTableKeySpriteType.ID.PlayStationDPadLeft, DataTableKeySpriteType.ID.XInputDPadLeft, DataTableKeySpriteType.ID.SwitchDPadLeft);
            case InputControlType.PadRight:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationDPadRight, DataTableKeySpriteType.ID.PlayStationDPadRight, DataTableKeySpriteType.ID.XInputDPadRight, DataTableKeySpriteType.ID.SwitchDPadRight);
            case InputControlType.System00:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStation4TouchPad, DataTableKeySpriteType.ID.PlayStation5TouchPad, DataTableKeySpriteType.ID.XInputChangeView, DataTableKeySpriteType.ID.SwitchMinus);
            case InputControlType.System01:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStation4Options, DataTableKeySpriteType.ID.PlayStation5Options, DataTableKeySpriteType.ID.XInputMenu, DataTableKeySpriteType.ID.SwitchPlus);
            case InputControlType.LeftStickXNegative:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationLeftAnalogStickLeft, DataTableKeySpriteType.ID.PlayStationLeftAnalogStickLeft, DataTableKeySpriteType.ID.XInputLeftAnalogStickLeft, DataTableKeySpriteType.ID.SwitchLeftAnalogStickLeft);
            case InputControlType.LeftStickXPositive:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationLeftAnalogStickRight, DataTableKeySpriteType.ID.PlayStationLeftAnalogStickRight, DataTableKeySpriteType.ID.XInputLeftAnalogStickRight, DataTableKeySpriteType.ID.SwitchLeftAnalogStickRight);
            // A negative Y on either stick is shown as up and a positive Y as down, which matches
            // the keyboard table where LeftStickYNegative is W and LeftStickYPositive is S.
            case InputControlType.LeftStickYNegative:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationLeftAnalogStickUp, DataTableKeySpriteType.ID.PlayStationLeftAnalogStickUp, DataTableKeySpriteType.ID.XInputLeftAnalogStickUp, DataTableKeySpriteType.ID.SwitchLeftAnalogStickUp);
            case InputControlType.LeftStickYPositive:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationLeftAnalogStickDown, DataTableKeySpriteType.ID.PlayStationLeftAnalogStickDown, DataTableKeySpriteType.ID.XInputLeftAnalogStickDown, DataTableKeySpriteType.ID.SwitchLeftAnalogStickDown);
            case InputControlType.RightStickXNegative:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationRightAnalogStickLeft, DataTableKeySpriteType.ID.PlayStationRightAnalogStickLeft, DataTableKeySpriteType.ID.XInputRightAnalogStickLeft, DataTableKeySpriteType.ID.SwitchRightAnalogStickLeft);
            case InputControlType.RightStickXPositive:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationRightAnalogStickRight, DataTableKeySpriteType.ID.PlayStationRightAnalogStickRight, DataTableKeySpriteType.ID.XInputRightAnalogStickRight, DataTableKeySpriteType.ID.SwitchRightAnalogStickRight);
            case InputControlType.RightStickYNegative:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationRightAnalogStickUp, DataTableKeySpriteType.ID.PlayStationRightAnalogStickUp, DataTableKeySpriteType.ID.XInputRightAnalogStickUp, DataTableKeySpriteType.ID.SwitchRightAnalogStickUp);
            case InputControlType.RightStickYPositive:
                return SelectControllerKeySpriteType(_eVCType, DataTableKeySpriteType.ID.PlayStationRightAnalogStickDown, DataTableKeySpriteType.ID.PlayStationRightAnalogStickDown, DataTableKeySpriteType.ID.XInputRightAnalogStickDown, DataTableKeySpriteType.ID.SwitchRightAnalogStickDown);
            // Button10, None and Max have no controller glyph and yield NONE; Button10 only has a
            // keyboard key.
            default:
                return DataTableKeySpriteType.ID.NONE;
        }
    }

    /// <summary>
    /// Holds one of the AppConsts.Options KEY_SPRITE_TYPE_ID constants. The setter does no range
    /// check, so any integer is stored, and IsActiveInputUITypeGamePad then treats it as a gamepad
    /// unless it equals the keyboard constant.
    /// </summary>
    public int ActiveInputUIType
    {
        get
        {
            return m_nActiveInputUIType;
        }
        set
        {
            m_nActiveInputUIType = value;
        }
    }

    /// <summary>
    /// Anything except the keyboard constant counts as a gamepad. This flag decides which
    /// correction stage the Generate methods run: key-type correction for gamepads, sprite
    /// correction for keyboard.
    /// </summary>
    public bool IsActiveInputUITypeGamePad
    {
        get
        {
            return (AppConsts.Options.KEY_SPRITE_TYPE_ID_KEYBOARD != ActiveInputUIType);
        }
    }

    /// <summary>
    /// Maps the saved GuideHelpDisplay option to the matching KEY_SPRITE_TYPE_ID constant. It falls
    /// back to the XInput controller display when no slot data is loaded, and also for a
    /// GuideHelpDisplay value outside the five handled, after logging it.
    /// </summary>
    public void ReflectActiveInputUITypeFromSavedData()
    {
        SaveDataOrganizer   saveDataOrganizer    = CartridgeBase<SaveDataOrganizer>.Instance;
        GuideHelpDisplay    eGuideHelpDisplay    = GuideHelpDisplay.XInputController;
        // The save data is read only when IsSlotDataLoaded is true, so before a slot loads the
        // XInputController default set above is kept.
        if(saveDataOrganizer.IsSlotDataLoaded)
        {
            eGuideHelpDisplay = saveDataOrganizer.saveData.steamData.GuideHelpDisplay;
        }

        // Zero is only a placeholder, because each switch branch, the default included, assigns a
        // constant.
        int                 nActiveInputUIType   = 0;
        switch (eGuideHelpDisplay)
        {
            case GuideHelpDisplay.XInputController:
                nActiveInputUIType = AppConsts.Options.KEY_SPRITE_TYPE_ID_X_INPUT_CONTROLLER;
                break;
            case GuideHelpDisplay.Keyboard:
                nActiveInputUIType = AppConsts.Options.KEY_SPRITE_TYPE_ID_KEYBOARD;
                break;
            case GuideHelpDisplay.PS4Controller:
                nActiveInputUIType = AppConsts.Options.KEY_SPRITE_TYPE_ID_PS4_CONTROLLER;
                break;
            case GuideHelpDisplay.PS5Controller:
                nActiveInputUIType = AppConsts.Options.KEY_SPRITE_TYPE_ID_PS5_CONTROLLER;
                break;
            case GuideHelpDisplay.SwitchController:
                nActiveInputUIType = AppConsts.Options.KEY_SPRITE_TYPE_ID_SWITCH_CONTROLLER;
                break;
            default:
                Debug.Log(string.Format("Unsupported eGuideHelpDisplay: {0}", eGuideHelpDisplay));
                nActiveInputUIType = AppConsts.Options.KEY_SPRITE_TYPE_ID_X_INPUT_CONTROLLER;
                break;
        }

        // Goes through the property setter, so the new value applies to every Generate call made
        // after this one.
        ActiveInputUIType = nActiveInputUIType;
    }

    /// <summary>
    /// The fill method only appends to the scratch list, so each Generate path calls this before
    /// filling.
    /// </summary>
    private void ClearWorkKeySpriteSubList()
    {
        m_workKeySpriteSubList.Clear();
    }

    /// <summary>
    /// Dictionary indexer: NONE or a key type missing from the table throws KeyNotFoundException
    /// rather than returning null.
    /// </summary>
    private DefaultKeyTypeDatum GetDefaultKeyTypeDatum(DataTableHelpBarDefaultKeyType.ID _eDefaultKeyType)
    {
        return m_defaultKeyTypeMetadata[_eDefaultKeyType];
    }

    /// <summary>
    /// Reverse lookup from a button to a key type by scanning every cached datum. The first match
    /// in dictionary enumeration order wins, and NONE means no datum carries that button.
    /// </summary>
    public DataTableHelpBarDefaultKeyType.ID CalcDefaultKeyTypeForGFCButtonType(GFCInput.ButtonType _eButtonType)
    {
        foreach (DefaultKeyTypeDatum datum in m_defaultKeyTypeMetadata.Values)
        {
            if (_eButtonType == datum.GFCInputButtonType)
            {
                return datum.DefaultKeyType;
            }
        }

        return DataTableHelpBarDefaultKeyType.ID.NONE;
    }

    /// <summary>
    /// Reassign-safe rows carry a ready-made sprite per controller column. That shortcut is taken
    /// only when eInputUIType.IsGamepadType accepts the active value and the row's
    /// isGamepadReassignSafe flag is set; otherwise the row is expanded control by control.
    /// </summary>
    private bool IsDefaultKeyTypeIsGamepadReassignSafe(DefaultKeyTypeDatum _defaultKeyTypeDatum)
    {
        // When IsGamepadType rejects the active value, the row's flag is not consulted at all.
        if (!AppConsts.Options.eInputUIType.IsGamepadType(m_nActiveInputUIType))
        {
            return false;
        }

        return _defaultKeyTypeDatum.DataPack.isGamepadReassignSafe;
    }

    /// <summary>
    /// Reads the table column for the active controller family and casts it to a sprite ID.
    /// </summary>
    private DataTableKeySpriteType.ID TranslateGamepadReassignSafeDefaultKeyType(DefaultKeyTypeDatum _defaultKeyTypeDatum)
    {
        switch (m_nActiveInputUIType)
        {
            case AppConsts.Options.KEY_SPRITE_TYPE_ID_X_INPUT_CONTROLLER:
                {
                    return (DataTableKeySpriteType.ID)_defaultKeyTypeDatum.DataPack.keySpriteTypeXInput;
                }
            case AppConsts.Options.KEY_SPRITE_TYPE_ID_PS4_CONTROLLER:
                {
                    return (DataTableKeySpriteType.ID)_defaultKeyTypeDatum.DataPack.keySpriteTypeDualShock4;
                }
            case AppConsts.Options.KEY_SPRITE_TYPE_ID_PS5_CONTROLLER:
                {
                    return (DataTableKeySpriteType.ID)_defaultKeyTypeDatum.DataPack.keySpriteTypeDualSense;
                }
            case AppConsts.Options.KEY_SPRITE_TYPE_ID_SWITCH_CONTROLLER:
                {
                    return (DataTableKeySpriteType.ID)_defaultKeyTypeDatum.DataPack.keySpriteTypeSwitch;
                }
            // Any active value other than the four controller constants, the keyboard constant
            // included, reads the XInput column.
            default:
                {
                    return (DataTableKeySpriteType.ID)_defaultKeyTypeDatum.DataPack.keySpriteTypeXInput;
                }
        }
    }

    /// <summary>
    /// Appends, without clearing, one sprite per abstract control of the datum, in the order of its
    /// control array. For example, PadHorizontal gives PadLeft then PadRight, which on an XInput
    /// display become XInputDPadLeft then XInputDPadRight, and on the keyboard path become the Z
    /// and X key sprites.
    /// </summary>
    private void FillWorkKeySpriteSubListForGamepadReassignUnsafeDefaultKeyType(DefaultKeyTypeDatum _defaultKeyTypeDatum)
    {
        KeyCode[] keyCodeArray = null;
        // The controller family is resolved once per call, since the active display cannot change
        // inside the loop.
        AppConsts.Platform.UIControllerType eVCType = AppConsts.Options.eInputUIType.ToUIControllerType(m_nActiveInputUIType);

        for (int ii = 0; ii < _defaultKeyTypeDatum.InputControlTypeArray.Length; ii++)
        {
            InputControlType eBaseICType = _defaultKeyTypeDatum.InputControlTypeArray[ii];
            int nActiveInputUIType = m_nActiveInputUIType;
            // Casting the difference to uint folds a two-sided range test into one compare. With n
            // two above the XInput constant the difference is 2, which passes, while n one below
            // it becomes 4294967295 and fails. Together with the second test, the keyboard table
            // below is reached only when the active value equals the keyboard constant and lies
            // outside that four-value range.
            if ((uint)(nActiveInputUIType - AppConsts.Options.KEY_SPRITE_TYPE_ID_X_INPUT_CONTROLLER) <= 3u || nActiveInputUIType != AppConsts.Options.KEY_SPRITE_TYPE_ID_KEYBOARD)
            {
                // Controls without a controller glyph, such as Button10 or the Max placeholder
                // from an unsupported key type, add NONE here instead of being skipped.
                DataTableKeySpriteType.ID   eDefaultKeyType = InputControlTypeToUXKeySpriteType(eBaseICType, eVCType);
                m_workKeySpriteSubList.Add(eDefaultKeyType);
            }
            else
            {
                // Fixed keyboard key per abstract control. Any remapping of these keys happens
                // later, in the GameManager sprite corrections that GenerateKeySpriteContent
                // applies on keyboard.
                switch (eBaseICType)
                {
                    // Unsupported controls, such as None or the Max placeholder, log an error and
                    // leave an empty array. They therefore add nothing on this path, while the
                    // gamepad branch adds NONE for them.
                    default:
                        Debug.LogError(string.Format("Unsupported eBaseICType for Keyboard: {0}!", eBaseICType.ToString()));
                        keyCodeArray = new KeyCode[] { };
                        break;
                    case InputControlType.Button00:
                        keyCodeArray = new KeyCode[] { KeyCode.E };
                        break;
                    case InputControlType.Button01:
                        keyCodeArray = new KeyCode[] { KeyCode.F };
                        break;
                    case InputControlType.Button02:
                        keyCodeArray = new KeyCode[] { KeyCode.Mouse1 };
                        break;
                    case InputControlType.Button03:
                        keyCodeArray = new KeyCode[] { KeyCode.Mouse0 };
                        break;
                    case InputControlType.Button04:
                        keyCodeArray = new KeyCode[] { KeyCode.LeftShift };
                        break;
                    case InputControlType.Button05:
                        keyCodeArray = new KeyCode[] { KeyCode.Space };
                        break;
                    case InputControlType.Button06:
                        keyCodeArray = new KeyCode[] { KeyCode.LeftControl };
                        break;
                    case InputControlType.Button07:
                        keyCodeArray = new KeyCode[] { KeyCode.Q };
                        break;
                    case InputControlType.Button08:
                        keyCodeArray = new KeyCode[] { KeyCode.P };
                        break;
                    case InputControlType.Button09:
                        keyCodeArray = new KeyCode[] { KeyCode.Mouse2 };
                        break;
                    case InputControlType.Button10:
                        keyCodeArray = new KeyCode[] { KeyCode.V };
                        break;
                    case InputControlType.PadUp:
                        keyCodeArray = new KeyCode[] { KeyCode.T };
                        break;
                    case InputControlType.PadDown:
                        keyCodeArray = new KeyCode[] { KeyCode.G };
                        break;
                    case InputControlType.PadLeft:
                        keyCodeArray = new KeyCode[] { KeyCode.Z };
                        break;
                    case InputControlType.PadRight:
                        keyCodeArray = new KeyCode[] { KeyCode.X };
                        break;
                    case InputControlType.System00:
                        keyCodeArray = new KeyCode[] { KeyCode.F3 };
                        break;
                    case InputControlType.System01:
                        keyCodeArray = new KeyCode[] { KeyCode.Escape };
                        break;
                    case InputControlType.LeftStickXNegative:
                        keyCodeArray = new KeyCode[] { KeyCode.A };
                        break;
                    case InputControlType.LeftStickXPositive:
                        keyCodeArray = new KeyCode[] { KeyCode.D };
                        break;
                    case InputControlType.LeftStickYNegative:
                        keyCodeArray = new KeyCode[] { KeyCode.W };
                        break;
                    case InputControlType.LeftStickYPositive:
                        keyCodeArray = new KeyCode[] { KeyCode.S };
                        break;
                    case InputControlType.RightStickXNegative:
                        keyCodeArray = new KeyCode[] { KeyCode.LeftArrow };
                        break;
                    case InputControlType.RightStickXPositive:
                        keyCodeArray = new KeyCode[] { KeyCode.RightArrow };
                        break;
                    case InputControlType.RightStickYNegative:
                        keyCodeArray = new KeyCode[] { KeyCode.UpArrow };
                        break;
                    case InputControlType.RightStickYPositive:
                        keyCodeArray = new KeyCode[] { KeyCode.DownArrow };
                        break;
                }

                // Every branch assigns a fresh array, so nothing from an earlier iteration is
                // reused; the check only skips the empty array from the default branch.
                if (null != keyCodeArray && keyCodeArray.Length > 0)
                {
                    for (int jj = 0; jj < keyCodeArray.Length; jj++)
                    {
                        // Every key in the table above has a case in
                        // UnityKeyCodeToUXKeySpriteType, so a listed control never turns into NONE
                        // here.
                        DataTableKeySpriteType.ID   sDefaultKeyType = UnityKeyCodeToUXKeySpriteType(keyCodeArray[jj]);
                        m_workKeySpriteSubList.Add(sDefaultKeyType);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces the key type with the one that owns the button the platform layer maps this key
    /// type's button to. If the binding call returned Circle for ButtonCross's Cross button, the
    /// scan finds ButtonCircle, and that is returned. A button the call leaves unchanged keeps the
    /// input key type, and so does a replacement no datum carries, which also logs an error.
    /// </summary>
    private DataTableHelpBarDefaultKeyType.ID CorrectGamePadOKCancelDefaultKeyType(DataTableHelpBarDefaultKeyType.ID _eDefaultKeyType)
    {
        // Throws KeyNotFoundException for NONE before the platform layer is asked.
        DefaultKeyTypeDatum     datum0                   = GetDefaultKeyTypeDatum(_eDefaultKeyType);
        // CorrectOKCancelButtonBinding belongs to the platform layer; this method only reacts to
        // whether its result differs from the stored button.
        GFCInput.ButtonType     eTargetButtonType        = CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.CorrectOKCancelButtonBinding(datum0.GFCInputButtonType);
        if (datum0.GFCInputButtonType != eTargetButtonType)
        {
            DataTableHelpBarDefaultKeyType.ID eTargetKeyType    = CalcDefaultKeyTypeForGFCButtonType(eTargetButtonType);
            // The original key type is kept on this path, so a failed lookup still yields a usable
            // key type instead of NONE.
            if (DataTableHelpBarDefaultKeyType.ID.NONE == eTargetKeyType)
            {
                Debug.LogError(string.Format("Unsupported eTargetButtonType: {0} became DataTableHelpBarDefaultKeyType.ID.NONE!", eTargetButtonType));
            }
            else
            {
                _eDefaultKeyType = eTargetKeyType;
            }
        }

        return _eDefaultKeyType;
    }

    /// <summary>
    /// Produces the sprite IDs for one key type in three stages: key-type correction on gamepads,
    /// expansion to sprites, then sprite correction on keyboard. In-mission bindings take
    /// precedence over the ignore flag, and on keyboard the ignore flag also suppresses the
    /// menu-binding pass. The returned array is new on each call, so callers may keep it while the
    /// scratch list is reused.
    /// </summary>
    public DataTableKeySpriteType.ID[] GenerateKeySpriteContent(DataTableHelpBarDefaultKeyType.ID _eDefaultKeyType, bool _bShowInMissionBindings = false, bool _bIgnoreOKCancelCorrection = false)
    {
        GameManager gameManager = CartridgeBase<GameManager>.Instance;
        // The in-mission path uses GameManager's saved-preset correction and never the OK/Cancel
        // one, so _bIgnoreOKCancelCorrection has no effect on gamepads when
        // _bShowInMissionBindings is set.
        if (IsActiveInputUITypeGamePad)
        {
            if (_bShowInMissionBindings)
            {
                _eDefaultKeyType = gameManager.CorrectGamePadKeyTypeIDForSavedPreset(_eDefaultKeyType);
            }
            else
            {
                _eDefaultKeyType = _bIgnoreOKCancelCorrection ? _eDefaultKeyType : CorrectGamePadOKCancelDefaultKeyType(_eDefaultKeyType);
            }
        }

        // Looked up after the correction, so the datum belongs to the replacement key type, and a
        // correction that returned NONE or an unknown type throws here.
        DefaultKeyTypeDatum datum0 = GetDefaultKeyTypeDatum(_eDefaultKeyType);

        DataTableKeySpriteType.ID[] resultArray;
        if(IsDefaultKeyTypeIsGamepadReassignSafe(datum0))
        {
            // A reassign-safe row always gives exactly one sprite, even for multi-direction
            // entries.
            resultArray = new DataTableKeySpriteType.ID[] { TranslateGamepadReassignSafeDefaultKeyType(datum0) };
        }
        else
        {
            // The clear must come first because the fill method only appends; without it, sprites
            // left over from the previous call would come before this call's sprites.
            ClearWorkKeySpriteSubList();
            FillWorkKeySpriteSubListForGamepadReassignUnsafeDefaultKeyType(datum0);
            // Copies the list so the result does not change when the next call refills it.
            resultArray = m_workKeySpriteSubList.ToArray();
        }

        // On keyboard the key type was left unchanged above, so here each sprite ID is remapped
        // instead, by GameManager's in-mission or menu binding correction.
        if(!IsActiveInputUITypeGamePad)
        {
            if(_bShowInMissionBindings)
            {
                for(int ii = 0; ii < resultArray.Length; ii++)
                {
                    resultArray[ii] = gameManager.CorrectKeySpriteIDForInMissionBinding(resultArray[ii]);
                }
            }
            else if(!_bIgnoreOKCancelCorrection)
            {
                for(int ii = 0; ii < resultArray.Length; ii++)
                {
                    resultArray[ii] = gameManager.CorrectKeySpriteIDForMenuBinding(resultArray[ii]);
                }
            }
        }

        return resultArray;
    }

    /// <summary>
    /// Resolves the sprites, then renders them into one rich-text string through the shared
    /// builder.
    /// </summary>
    public string GenerateKeySpriteContentText(DataTableHelpBarDefaultKeyType.ID _eDefaultKeyType, bool _bShowInMissionBindings, bool _bIgnoreOKCancelCorrection = false)
    {
        return KeySpriteArrayToText(GenerateKeySpriteContent(_eDefaultKeyType, _bShowInMissionBindings, _bIgnoreOKCancelCorrection));
    }

    /// <summary>
    /// Concatenates the sprites for several key types into one array, in input order, and an empty
    /// input gives an empty array. Each element follows the same correction rules as the single
    /// overload. Unlike that overload, reassign-safe rows also add their single sprite to the
    /// shared list, so the whole result is built in m_workKeySpriteSubList before one copy at the
    /// end.
    /// </summary>
    public DataTableKeySpriteType.ID[] GenerateKeySpriteContent(DataTableHelpBarDefaultKeyType.ID[] _eDefaultKeyTypeArray, bool _bShowInMissionBindings = false, bool _bIgnoreOKCancelCorrection = false)
    {
        GameManager     gameManager     = CartridgeBase<GameManager>.Instance;
        
        // 清理之前可能的残留
        ClearWorkKeySpriteSubList();

        // Each element goes through correction, lookup and expansion on its own; a key type that
        // corrects to another is expanded once, under its replacement.
        for (int ii = 0; ii < _eDefaultKeyTypeArray.Length; ii++)
        {
            DataTableHelpBarDefaultKeyType.ID eDefaultKeyType    = _eDefaultKeyTypeArray[ii];
            DataTableHelpBarDefaultKeyType.ID eTargetKeyType;
            // The saved-preset correction applies only to gamepads. Other gamepad cases go through
            // the OK/Cancel correction, unless it is told to ignore it.
            if (_bShowInMissionBindings && IsActiveInputUITypeGamePad)
            {
                eTargetKeyType = gameManager.CorrectGamePadKeyTypeIDForSavedPreset(eDefaultKeyType);
            }
            else
            {
                eTargetKeyType = (_bIgnoreOKCancelCorrection || !IsActiveInputUITypeGamePad) ? eDefaultKeyType : CorrectGamePadOKCancelDefaultKeyType(eDefaultKeyType);
            }

            // A NONE element, or one missing from the table, throws here and leaves the partial
            // sprites in the scratch list until the next clear.
            DefaultKeyTypeDatum datum0 = GetDefaultKeyTypeDatum(eTargetKeyType);
            if (IsDefaultKeyTypeIsGamepadReassignSafe(datum0))
            {
                m_workKeySpriteSubList.Add(TranslateGamepadReassignSafeDefaultKeyType(datum0));
            }
            else
            {
                // Appends after the sprites of earlier elements, because the list is cleared only
                // once, before the loop.
                FillWorkKeySpriteSubListForGamepadReassignUnsafeDefaultKeyType(datum0);
            }
        }

        // The keyboard corrections run once over the whole list after the loop, so the sprites of
        // every element are remapped in the same pass.
        if (!IsActiveInputUITypeGamePad)
        {
            if (_bShowInMissionBindings)
            {
                for (int ii = 0; ii < m_workKeySpriteSubList.Count; ii++)
                {
                    m_workKeySpriteSubList[ii] = gameManager.CorrectKeySpriteIDForInMissionBinding(m_workKeySpriteSubList[ii]);
                }
            }
            else if (!_bIgnoreOKCancelCorrection)
            {
                for (int ii = 0; ii < m_workKeySpriteSubList.Count; ii++)
                {
                    m_workKeySpriteSubList[ii] = gameManager.CorrectKeySpriteIDForMenuBinding(m_workKeySpriteSubList[ii]);
                }
            }
        }

        // Copies the list so callers keep their result after the next Generate call reuses it.
        return m_workKeySpriteSubList.ToArray();
    }

    /// <summary>
    /// Array form of the text wrapper: concatenated sprites of all key types, rendered as one
    /// string.
    /// </summary>
    public string GenerateKeySpriteContentText(DataTableHelpBarDefaultKeyType.ID[] _eDefaultKeyTypeArray, bool _bShowInMissionBindings, bool _bIgnoreOKCancelCorrection = false)
    {
        return KeySpriteArrayToText(GenerateKeySpriteContent(_eDefaultKeyTypeArray, _bShowInMissionBindings, _bIgnoreOKCancelCorrection));
    }

    /// <summary>
    /// Returns the button stored in the datum, as converted by GFCInput.ButtonTypeToInt, and throws
    /// KeyNotFoundException for NONE or an unknown key type.
    /// </summary>
    public GFCInput.ButtonType GetGFCButtonTypeForDefaultKeyType(DataTableHelpBarDefaultKeyType.ID _eDefaultKeyType)
    {
        return m_defaultKeyTypeMetadata[_eDefaultKeyType].GFCInputButtonType;
    }

    /// <summary>
    /// Exposes the format string KeySpriteArrayToText uses, so other code can build matching tags.
    /// </summary>
    public static string SpriteIndexTemplate
    {
        get
        {
            return s_sSpriteIndexTemplate;
        }
    }

    /// <summary>
    /// Renders each sprite ID as a sprite tag carrying that ID's characterTableIndex from the key
    /// sprite table, in array order. For IDs whose indices are 12 and 40 the result is "&lt;sprite
    /// index=12&gt;&lt;sprite index=40&gt;", and an empty array gives an empty string. ToString
    /// copies the text out before returning, so the shared builder can be cleared by the next call.
    /// </summary>
    public string KeySpriteArrayToText(DataTableKeySpriteType.ID[] _keySpriteArray)
    {
        m_workStringBuilder.Clear();
        for (int ii = 0; ii < _keySpriteArray.Length; ii++)
        {
            m_workStringBuilder.AppendFormat(s_sSpriteIndexTemplate, m_keySpriteTypeTable.Data(_keySpriteArray[ii]).characterTableIndex);
        }

        return m_workStringBuilder.ToString();
    }

    /// <summary>
    /// Abstract controls that a help-bar key type expands into, independent of device. Values 0 to
    /// 24 are contiguous; None and Max lie outside that range, and Max is the placeholder an
    /// unsupported key type maps to.
    /// </summary>
    public enum InputControlType : int
    {
        None = -1,
        Button00 = 0,
        Button01 = 1,
        Button02 = 2,
        Button03 = 3,
        Button04 = 4,
        Button05 = 5,
        Button06 = 6,
        Button07 = 7,
        Button08 = 8,
        Button09 = 9,
        Button10 = 10,
        PadUp = 11,
        PadDown = 12,
        PadLeft = 13,
        PadRight = 14,
        System00 = 15,
        System01 = 16,
        LeftStickXNegative = 17,
        LeftStickXPositive = 18,
        LeftStickYNegative = 19,
        LeftStickYPositive = 20,
        RightStickXNegative = 21,
        RightStickXPositive = 22,
        RightStickYNegative = 23,
        RightStickYPositive = 24,
        Max = 25,
    };

    /// <summary>
    /// Cached view of one help-bar table row: its key type, the row's data pack, the abstract
    /// controls it stands for and its face-button type. The controller's constructor builds one per
    /// row, and every Generate path reads it.
    /// </summary>
    private class DefaultKeyTypeDatum : IDisposable
    {
        /// <summary>
        /// A NONE key type logs an error and returns early, which leaves the fields at their
        /// initial values: NONE, ButtonType.None and a null control array.
        /// </summary>
        public DefaultKeyTypeDatum(DataTableHelpBarDefaultKeyType _helpBarDefaultKeyTypeTable, DataTableHelpBarDefaultKeyType.ID _eDefaultKeyType, GFCInput.ButtonType _eGFCInputButtonType)
        {
            if (DataTableHelpBarDefaultKeyType.ID.NONE == _eDefaultKeyType)
            {
                Debug.LogError(string.Format("Invalid _eDefaultKeyType: {0}", _eDefaultKeyType.ToString()));
                return;
            }

            m_eDefaultKeyType = _eDefaultKeyType;
            m_defaultKeyTypeDataPack = _helpBarDefaultKeyTypeTable.Data(_eDefaultKeyType);
            m_inputControlTypeArray = HelpBarDefaultKeyTypeToInputControlType(_eDefaultKeyType);
            // The button goes through GFCInput.ButtonTypeToInt and back, so the stored value is
            // whatever that conversion yields for the given button.
            m_eGFCInputButtonType = (GFCInput.ButtonType)GFCInput.ButtonTypeToInt(_eGFCInputButtonType);
        }

        /// <summary>
        /// Expands a key type into its abstract controls. Direction groups give several entries in
        /// a fixed order: PadMultidirectional is up, down, left, right, and LeftAnalog is X
        /// negative, X positive, Y negative, Y positive, which later render as left, right, up,
        /// down. Face buttons follow the PlayStation naming, so ButtonCross is Button01 and
        /// ButtonCircle is Button00.
        /// </summary>
        private static InputControlType[] HelpBarDefaultKeyTypeToInputControlType(DataTableHelpBarDefaultKeyType.ID _eDefaultKeyType)
        {
            switch (_eDefaultKeyType)
            {
                // Any key type not listed here logs an error and becomes a single Max entry, which
                // later renders as NONE on gamepads and as nothing on the keyboard path.
                default:
                    Debug.LogError(string.Format("Unsupported _eDefaultKeyType: {0}!", _eDefaultKeyType));
                    return new InputControlType[] { InputControlType.Max };
                case DataTableHelpBarDefaultKeyType.ID.PadMultidirectional:
                    return new InputControlType[] { InputControlType.PadUp, InputControlType.PadDown, InputControlType.PadLeft, InputControlType.PadRight };
                case DataTableHelpBarDefaultKeyType.ID.PadHorizontal:
                    return new InputControlType[] { InputControlType.PadLeft, InputControlType.PadRight };
                case DataTableHelpBarDefaultKeyType.ID.PadVertical:
                    return new InputControlType[] { InputControlType.PadUp, InputControlType.PadDown };
                case DataTableHelpBarDefaultKeyType.ID.ButtonCross:
                    return new InputControlType[] { InputControlType.Button01 };
                case DataTableHelpBarDefaultKeyType.ID.ButtonCircle:
                    return new InputControlType[] { InputControlType.Button00 };
                case DataTableHelpBarDefaultKeyType.ID.ButtonSquare:
                    return new InputControlType[] { InputControlType.Button03 };
                case DataTableHelpBarDefaultKeyType.ID.ButtonTriangle:
                    return new InputControlType[] { InputControlType.Button02 };
                case DataTableHelpBarDefaultKeyType.ID.ButtonL1:
                    return new InputControlType[] { InputControlType.Button04 };
                case DataTableHelpBarDefaultKeyType.ID.ButtonR1:
                    return new InputControlType[] { InputControlType.Button05 };
                case DataTableHelpBarDefaultKeyType.ID.ButtonL2:
                    return new InputControlType[] { InputControlType.Button06 };
                case DataTableHelpBarDefaultKeyType.ID.ButtonR2:
                    return new InputControlType[] { InputControlType.Button07 };
                case DataTableHelpBarDefaultKeyType.ID.LeftAnalog:
                    return new InputControlType[] { InputControlType.LeftStickXNegative, InputControlType.LeftStickXPositive, InputControlType.LeftStickYNegative, InputControlType.LeftStickYPositive };
                case DataTableHelpBarDefaultKeyType.ID.RightAnalog:
                    return new InputControlType[] { InputControlType.RightStickXNegative, InputControlType.RightStickXPositive, InputControlType.RightStickYNegative, InputControlType.RightStickYPositive };
                case DataTableHelpBarDefaultKeyType.ID.PadUp:
                    return new InputControlType[] { InputControlType.PadUp };
                case DataTableHelpBarDefaultKeyType.ID.PadDown:
                    return new InputControlType[] { InputControlType.PadDown };
                case DataTableHelpBarDefaultKeyType.ID.PadLeft:
                    return new InputControlType[] { InputControlType.PadLeft };
                case DataTableHelpBarDefaultKeyType.ID.PadRight:
                    return new InputControlType[] { InputControlType.PadRight };
                case DataTableHelpBarDefaultKeyType.ID.ButtonOption:
                    return new InputControlType[] { InputControlType.System01 };
                case DataTableHelpBarDefaultKeyType.ID.Touchpad:
                    return new InputControlType[] { InputControlType.System00 };
                case DataTableHelpBarDefaultKeyType.ID.ButtonL3:
                    return new InputControlType[] { InputControlType.Button08 };
                case DataTableHelpBarDefaultKeyType.ID.ButtonR3:
                    return new InputControlType[] { InputControlType.Button09 };
                // Button10 has a keyboard key, V, but no controller glyph, so this entry only
                // shows a sprite on the keyboard path or when its row is reassign-safe.
                case DataTableHelpBarDefaultKeyType.ID.SteamDummyKeyA:
                    return new InputControlType[] { InputControlType.Button10 };
                case DataTableHelpBarDefaultKeyType.ID.LeftAnalogUp:
                    return new InputControlType[] { InputControlType.LeftStickYNegative };
                case DataTableHelpBarDefaultKeyType.ID.LeftAnalogDown:
                    return new InputControlType[] { InputControlType.LeftStickYPositive };
                case DataTableHelpBarDefaultKeyType.ID.LeftAnalogLeft:
                    return new InputControlType[] { InputControlType.LeftStickXNegative };
                case DataTableHelpBarDefaultKeyType.ID.LeftAnalogRight:
                    return new InputControlType[] { InputControlType.LeftStickXPositive };
                case DataTableHelpBarDefaultKeyType.ID.RightAnalogUp:
                    return new InputControlType[] { InputControlType.RightStickYNegative };
                case DataTableHelpBarDefaultKeyType.ID.RightAnalogDown:
                    return new InputControlType[] { InputControlType.RightStickYPositive };
                case DataTableHelpBarDefaultKeyType.ID.RightAnalogLeft:
                    return new InputControlType[] { InputControlType.RightStickXNegative };
                case DataTableHelpBarDefaultKeyType.ID.RightAnalogRight:
                    return new InputControlType[] { InputControlType.RightStickXPositive };
            }
        }

        /// <summary>
        /// Drops only the control array; the data pack and key type stay readable.
        /// </summary>
        public void Dispose()
        {
            m_inputControlTypeArray = null;
        }

        public DataTableHelpBarDefaultKeyType.ID DefaultKeyType
        {
            get
            {
                return m_eDefaultKeyType;
            }
        }

        public DataTableHelpBarDefaultKeyType.DataPack DataPack
        {
            get
            {
                return m_defaultKeyTypeDataPack;
            }
        }

        /// <summary>
        /// Returns the cached array itself, so a caller that changed it would alter the expansion
        /// for every later call. It is null after Dispose.
        /// </summary>
        public InputControlType[] InputControlTypeArray
        {
            get
            {
                return m_inputControlTypeArray;
            }
        }

        public GFCInput.ButtonType GFCInputButtonType
        {
            get
            {
                return m_eGFCInputButtonType;
            }
        }

        private DataTableHelpBarDefaultKeyType.DataPack m_defaultKeyTypeDataPack;
        private InputControlType[]                  m_inputControlTypeArray;
        private DataTableHelpBarDefaultKeyType.ID   m_eDefaultKeyType            = DataTableHelpBarDefaultKeyType.ID.NONE;
        private GFCInput.ButtonType                 m_eGFCInputButtonType        = GFCInput.ButtonType.None;
    }

    /// <summary>
    /// Both tables come from the DataTable passed to the constructor, and Dispose sets them to
    /// null.
    /// </summary>
    private DataTableHelpBarDefaultKeyType          m_helpBarDefaultKeyTypeTable;
    private DataTableKeySpriteType                  m_keySpriteTypeTable;
    /// <summary>
    /// Active input display as one of the KEY_SPRITE_TYPE_ID constants, read on every Generate
    /// call.
    /// </summary>
    private int                                     m_nActiveInputUIType;

    /// <summary>
    /// Scratch list shared by both Generate overloads and the fill method. Its contents are only
    /// valid until the next Generate call, which is why results are returned as copies.
    /// </summary>
    private List<DataTableKeySpriteType.ID>         m_workKeySpriteSubList;
    /// <summary>
    /// Reused by KeySpriteArrayToText. As a struct held in this field, it is changed in place by
    /// each call instead of through a copy.
    /// </summary>
    private Utf16ValueStringBuilder                 m_workStringBuilder;

    // NOTE: default键到输入UI的映射元数据
    private Dictionary<DataTableHelpBarDefaultKeyType.ID, DefaultKeyTypeDatum> m_defaultKeyTypeMetadata = new Dictionary<DataTableHelpBarDefaultKeyType.ID, DefaultKeyTypeDatum>();

    /// <summary>
    /// Format string with one placeholder, which KeySpriteArrayToText fills with the sprite's
    /// characterTableIndex.
    /// </summary>
    private static readonly string                  s_sSpriteIndexTemplate       = "<sprite index={0}>";
}
