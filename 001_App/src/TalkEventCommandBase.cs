/*
 * Turns one row of the talk event table into a command object and checks the row's seven text
 * parameters against the types that command declares. Create reads the row's numeric command ID
 * and builds the matching derived command. It then attaches the execution controller and calls
 * Compile with the row, in that order. Derived commands declare what each slot A to G must hold by
 * overriding the Parameter*Type properties, which ParameterTypeArray gathers in slot order.
 * TryCompileParameter turns one raw string of a declared ParameterType into a typed container plus
 * an error message. DoDispose drops the controller reference that Create set.
 */
using App;
using UnityEngine;
using System;

/// <summary>
/// The three generic arguments bind this base to its own ParameterIndex and ParameterType enums and
/// to TalkEventTable.Row, so every derived command compiles from one talk event row and names its
/// parameters by the letters A to G.
/// </summary>
public abstract class TalkEventCommandBase : ScriptCommandGenericBase<TalkEventCommandBase.ParameterIndex
                                                                    , TalkEventCommandBase.ParameterType
                                                                    , TalkEventTable.Row>
{
    /// <summary>
    /// Seven slots. This matches ParameterIndex.A to ParameterIndex.G, whose Count member is 7, and
    /// the seven entries that ParameterTypeArray returns. If a slot is added or removed, this
    /// constant, the enum and the array have to change together or their counts disagree.
    /// </summary>
    protected const int c_nParameterIndexCount = 7;

    protected override int ParameterIndexCount
    {
        // Returns the literal constant rather than ParameterIndex.Count, so the two values are
        // only kept equal by hand.
        get { return c_nParameterIndexCount; }
    }

    ////////////////////////////////////////////
    //  Description         ParameterDefine 를 통해 설정할 수 있는 ParameterType 의 기본값을 설정한다.
    //  Parameter
    //      [in]            index           설정하려는 ParameterIndex
    //      [out]           return-value    설정하고자 하는 ParameterType 의 기본값
    //  return-value        없음
    //////////////////////////////////////////
    protected virtual ParameterType ParameterAType { get { return ParameterType.Null; } }
    /// <summary>
    /// Every slot defaults to Null, so a derived command overrides only the slots it uses. Example:
    /// overriding ParameterAType with Int32 and ParameterBType with Bool leaves C to G as Null, and
    /// any of those five slots given to TryCompileParameter goes to the CompileNullParameter
    /// branch.
    /// </summary>
    protected virtual ParameterType ParameterBType { get { return ParameterType.Null; } }
    protected virtual ParameterType ParameterCType { get { return ParameterType.Null; } }
    protected virtual ParameterType ParameterDType { get { return ParameterType.Null; } }
    protected virtual ParameterType ParameterEType { get { return ParameterType.Null; } }
    protected virtual ParameterType ParameterFType { get { return ParameterType.Null; } }
    protected virtual ParameterType ParameterGType { get { return ParameterType.Null; } }

    //////////////////////////////////////////
    //  Description       Derived 에서 지정하는 ParameterType 들의 배열
    //  Parameter         없음
    //  return-value      커맨드의 Derived 에서 지정하는 ParameterType 들의 배열
    //////////////////////////////////////////
    protected override ParameterType[] ParameterTypeArray
    {
        // A new array is built on every read, so changing a returned array does not affect later
        // reads. Position 0 holds slot A and position 6 holds slot G, the same order as
        // ParameterIndex.
        get { return new ParameterType[] { ParameterAType, ParameterBType, ParameterCType, ParameterDType, ParameterEType, ParameterFType, ParameterGType }; }
    }

    //////////////////////////////////////////
    //  Description         Parameter _eExpectedType 을 해석한다.
    //  Parameter
    //      [in]            _eExpectedType  ParameterType
    //      [in]            _sRawValue      Parameter value string
    //      [out]           _sErrorContent  유저에게 보여줄 에러 메시지
    //      [out]           _bErrorNotFatal true: Warning, false: Error
    //      [out]           return-value    Compiled ParameterContainer
    //  return-value        없음
    //////////////////////////////////////////
    protected override ParameterContainerBase TryCompileParameter(TalkEventCommandBase.ParameterType _eExpectedType, string _sRawValue, out string _sErrorContent, out bool _bErrorNotFatal)
    {
        // Both outputs are reset first so that every branch returns with defined values. Only the
        // Null branch can change _bErrorNotFatal, so a message set by any other branch goes out
        // with the flag false, which the header describes as an error rather than a warning.
        _sErrorContent = null;
        _bErrorNotFatal = false;
        // Each branch returns a container holding the parsed value even when it also sets
        // _sErrorContent. A bad value is therefore reported only through the message, and only the
        // default branch returns null.
        switch (_eExpectedType)
        {
            case TalkEventCommandBase.ParameterType.Null:
                {
                    // This is the only branch that can set _bErrorNotFatal. Whether text in an
                    // unused slot counts as a warning or an error is decided by
                    // CompileNullParameter.
                    return CompileNullParameter(_sRawValue, out _sErrorContent, out _bErrorNotFatal);
                }
            case TalkEventCommandBase.ParameterType.Bool:
                {
                    // Bool, Int32 and Float use the helpers with no extra arguments, so no range
                    // is applied in this method.
                    return CompileBool(_sRawValue, out _sErrorContent);
                }
            case TalkEventCommandBase.ParameterType.Int32:
                {
                    return CompileInt(_sRawValue, out _sErrorContent);
                }
            case TalkEventCommandBase.ParameterType.Float:
                {
                    return CompileFloat(_sRawValue, out _sErrorContent);
                }
            case TalkEventCommandBase.ParameterType.String:
                {
                    // The string helper takes no error output, so this branch always leaves
                    // _sErrorContent null.
                    return CompileString(_sRawValue);
                }
            case TalkEventCommandBase.ParameterType.Int32CameraFixedPosition:
                {
                    // The allowed range runs from 0 up to
                    // TalkEventFixedCameraPositionParent.PositionCount - 1. Changing the number of
                    // fixed camera positions changes which values pass.
                    return CompileInt(_sRawValue, out _sErrorContent, 0, TalkEventFixedCameraPositionParent.PositionCount - 1);
                }
            // Uses the same float parsing as Float but passes 100.0f as an extra argument to
            // CompileFloat.
            case TalkEventCommandBase.ParameterType.FloatDefaultMaxPercentage:
                {
                    return CompileFloat(_sRawValue, out _sErrorContent, 100.0f);
                }
            case TalkEventCommandBase.ParameterType.DataTableActID:
                {
                    // Every data table ID branch follows one pattern. The text is parsed as the
                    // enum, and if the result is NONE, the parser's message is replaced with an
                    // "Is ...NONE" message. NONE is thus rejected in each of these slots, and the
                    // check runs whether or not the parse wrote a message of its own.
                    DataTableAct.ID eValue = CompileEnumValue<DataTableAct.ID>(_sRawValue, out _sErrorContent);
                    if (DataTableAct.ID.NONE == eValue)
                    {
                        _sErrorContent = "Is DataTableAct.ID.NONE";
                    }
                    // The container is built from eValue whether or not the NONE check fired.
                    // Rejection is signalled only through _sErrorContent.
                    return new ParameterContainer<DataTableAct.ID>(eValue);
                }
            case TalkEventCommandBase.ParameterType.DataTableEffectID:
                {
                    // Same NONE rejection as the act ID branch, applied to effect IDs.
                    DataTableEffect.ID eValue = CompileEnumValue<DataTableEffect.ID>(_sRawValue, out _sErrorContent);
                    if (DataTableEffect.ID.NONE == eValue)
                    {
                        _sErrorContent = "Is DataTableEffect.ID.NONE";
                    }
                    return new ParameterContainer<DataTableEffect.ID>(eValue);
                }
            case TalkEventCommandBase.ParameterType.DataTableBGMID:
                {
                    // Same NONE rejection, applied to BGM IDs.
                    DataTableBGM.ID eValue = CompileEnumValue<DataTableBGM.ID>(_sRawValue, out _sErrorContent);
                    if (DataTableBGM.ID.NONE == eValue)
                    {
                        _sErrorContent = "Is DataTableBGM.ID.NONE";
                    }
                    return new ParameterContainer<DataTableBGM.ID>(eValue);
                }
            case TalkEventCommandBase.ParameterType.DataTableSEID:
                {
                    // Same NONE rejection, applied to SE IDs.
                    DataTableSE.ID eValue = CompileEnumValue<DataTableSE.ID>(_sRawValue, out _sErrorContent);
                    if (DataTableSE.ID.NONE == eValue)
                    {
                        _sErrorContent = "Is DataTableSE.ID.NONE";
                    }
                    return new ParameterContainer<DataTableSE.ID>(eValue);
                }
            case TalkEventCommandBase.ParameterType.DataTableSESheetID:
                {
                    // Same NONE rejection, applied to SE sheet IDs, which are a separate enum from
                    // the SE IDs above.
                    DataTableSESheet.ID eValue = CompileEnumValue<DataTableSESheet.ID>(_sRawValue, out _sErrorContent);
                    if (DataTableSESheet.ID.NONE == eValue)
                    {
                        _sErrorContent = "Is DataTableSESheet.ID.NONE";
                    }
                    return new ParameterContainer<DataTableSESheet.ID>(eValue);
                }
            case TalkEventCommandBase.ParameterType.DataTableTalkEventBGID:
                {
                    // Same NONE rejection, applied to talk event background IDs.
                    DataTableTalkEventBG.ID eValue = CompileEnumValue<DataTableTalkEventBG.ID>(_sRawValue, out _sErrorContent);
                    if (DataTableTalkEventBG.ID.NONE == eValue)
                    {
                        _sErrorContent = "Is DataTableTalkEventBG.ID.NONE";
                    }
                    return new ParameterContainer<DataTableTalkEventBG.ID>(eValue);
                }
            case TalkEventCommandBase.ParameterType.DataTableTalkEventRenderSettingID:
                {
                    // Same NONE rejection, applied to render setting IDs.
                    DataTableTalkEventRenderSetting.ID eValue = CompileEnumValue<DataTableTalkEventRenderSetting.ID>(_sRawValue, out _sErrorContent);
                    if (DataTableTalkEventRenderSetting.ID.NONE == eValue)
                    {
                        _sErrorContent = "Is DataTableTalkEventRenderSetting.ID.NONE";
                    }
                    return new ParameterContainer<DataTableTalkEventRenderSetting.ID>(eValue);
                }
            case TalkEventCommandBase.ParameterType.DataTableTalkEventStillID:
                {
                    // Same NONE rejection, applied to still IDs.
                    DataTableTalkEventStill.ID eValue = CompileEnumValue<DataTableTalkEventStill.ID>(_sRawValue, out _sErrorContent);
                    if (DataTableTalkEventStill.ID.NONE == eValue)
                    {
                        _sErrorContent = "Is DataTableTalkEventStill.ID.NONE";
                    }
                    return new ParameterContainer<DataTableTalkEventStill.ID>(eValue);
                }
            case TalkEventCommandBase.ParameterType.DataTableTalkEventPresentID:
                {
                    // Same NONE rejection, applied to present IDs.
                    DataTableTalkEventPresent.ID eValue = CompileEnumValue<DataTableTalkEventPresent.ID>(_sRawValue, out _sErrorContent);
                    if (DataTableTalkEventPresent.ID.NONE == eValue)
                    {
                        _sErrorContent = "Is DataTableTalkEventPresent.ID.NONE";
                    }
                    return new ParameterContainer<DataTableTalkEventPresent.ID>(eValue);
                }
            case TalkEventCommandBase.ParameterType.DataTableTextID:
                {
                    // Same NONE rejection, applied to text IDs.
                    DataTableText.ID eValue = CompileEnumValue<DataTableText.ID>(_sRawValue, out _sErrorContent);
                    if (DataTableText.ID.NONE == eValue)
                    {
                        _sErrorContent = "Is DataTableText.ID.NONE";
                    }
                    return new ParameterContainer<DataTableText.ID>(eValue);
                }
            case TalkEventCommandBase.ParameterType.DataTableMovieID:
            // Both movie variants share one block. The only difference is the bCanBeNone flag
            // computed below.
            case TalkEventCommandBase.ParameterType.DataTableMovieIDCanBeNONE:
                {
                    // bCanBeNone is true only for DataTableMovieIDCanBeNONE. It does two jobs: it
                    // lets an empty cell through, and it suppresses the NONE message.
                    bool bCanBeNone = (TalkEventCommandBase.ParameterType.DataTableMovieIDCanBeNONE == _eExpectedType);
                    DataTableMovie.ID eValue;
                    // In a CanBeNONE slot, an empty or null cell skips parsing and becomes NONE
                    // with no message. In a plain DataTableMovieID slot, empty text still goes to
                    // CompileEnumValue. Example: raw "" in a CanBeNONE slot gives eValue NONE with
                    // _sErrorContent still null, and bCanBeNone keeps it that way.
                    if (TalkEventCommandBase.ParameterType.DataTableMovieIDCanBeNONE == _eExpectedType
                        && string.IsNullOrEmpty(_sRawValue))
                    {
                        eValue = DataTableMovie.ID.NONE;
                    }
                    else
                    {
                        eValue = CompileEnumValue<DataTableMovie.ID>(_sRawValue, out _sErrorContent);
                    }
                    // Only the strict variant rejects NONE. Example: text that parses to NONE sets
                    // "Is DataTableMovie.ID.NONE" in a DataTableMovieID slot, but the same text
                    // passes in a CanBeNONE slot.
                    if (!bCanBeNone
                        && DataTableMovie.ID.NONE == eValue)
                    {
                        _sErrorContent = "Is DataTableMovie.ID.NONE";
                    }
                    return new ParameterContainer<DataTableMovie.ID>(eValue);
                }
            // The three character type variants share one parse and differ only in which of None
            // and Multi they reject.
            case TalkEventCommandBase.ParameterType.CharacterTypeValid:
            case TalkEventCommandBase.ParameterType.CharacterTypeCanBeNone:
            case TalkEventCommandBase.ParameterType.CharacterTypeCanBeMulti:
                {
                    TalkEventExecutionController.CharacterType eValue = CompileEnumValue<TalkEventExecutionController.CharacterType>(_sRawValue, out _sErrorContent);
                    // Count is rejected for all three variants.
                    if (TalkEventExecutionController.CharacterType.Count == eValue)
                    {
                        _sErrorContent = "Is TalkEventExecutionController.CharacterType.Count";
                    }

                    // Both flags mark the variants in which Multi is rejected: CharacterTypeValid
                    // and CharacterTypeCanBeNone.
                    bool bCanBeNone1 = (TalkEventCommandBase.ParameterType.CharacterTypeValid == _eExpectedType);
                    bool bCanBeNone2 = (TalkEventCommandBase.ParameterType.CharacterTypeCanBeNone == _eExpectedType);
                    if (bCanBeNone1 || bCanBeNone2)
                    {
                        if (TalkEventExecutionController.CharacterType.Multi == eValue)
                        {
                            _sErrorContent = "Is TalkEventExecutionController.CharacterType.Multi";
                        }
                    }

                    // These flags mark the variants in which None is rejected: CharacterTypeValid
                    // and CharacterTypeCanBeMulti. So Valid rejects both None and Multi, CanBeNone
                    // rejects only Multi, and CanBeMulti rejects only None. Example: "Multi" in a
                    // CanBeMulti slot passes both checks and keeps only whatever message the parse
                    // produced.
                    bool bCanBeMulti1 = (TalkEventCommandBase.ParameterType.CharacterTypeValid == _eExpectedType);
                    bool bCanBeMulti2 = (TalkEventCommandBase.ParameterType.CharacterTypeCanBeMulti == _eExpectedType);
                    // The checks run in sequence and a later message would overwrite an earlier
                    // one. Count, Multi and None are distinct values, though, so at most one of
                    // the three messages can apply to a given value.
                    if (bCanBeMulti1 || bCanBeMulti2)
                    {
                        if (TalkEventExecutionController.CharacterType.None == eValue)
                        {
                            _sErrorContent = "Is TalkEventExecutionController.CharacterType.None";
                        }
                    }

                    // As in the other branches, the container is built even when a message was
                    // set.
                    return new ParameterContainer<TalkEventExecutionController.CharacterType>(eValue);
                }
            case TalkEventCommandBase.ParameterType.CharacterPosition:
                {
                    TalkEventCharacterHolderParent.Position eValue = CompileEnumValue<TalkEventCharacterHolderParent.Position>(_sRawValue, out _sErrorContent);
                    // The Count member is rejected; every other parsed position passes here.
                    if (TalkEventCharacterHolderParent.Position.Count == eValue)
                    {
                        _sErrorContent = "Is TalkEventCharacterHolderParent.Position.Count";
                    }
                    return new ParameterContainer<TalkEventCharacterHolderParent.Position>(eValue);
                }
            case TalkEventCommandBase.ParameterType.FacialExpression:
                {
                    MenuSceneCharacterController.FacialExpression eValue = CompileEnumValue<MenuSceneCharacterController.FacialExpression>(_sRawValue, out _sErrorContent);
                    // The Count member is rejected; every other parsed expression passes here.
                    if (MenuSceneCharacterController.FacialExpression.Count == eValue)
                    {
                        _sErrorContent = "Is MenuSceneCharacterController.FacialExpression.Count";
                    }
                    return new ParameterContainer<MenuSceneCharacterController.FacialExpression>(eValue);
                }
            case TalkEventCommandBase.ParameterType.FacialConditionLevel:
                {
                    // Unlike the neighbouring branches, no member is rejected after parsing. Only
                    // CompileEnumValue's own message can mark this slot as bad, and the same holds
                    // for EyesState below.
                    return new ParameterContainer<MenuSceneCharacterController.FacialConditionLevel>(CompileEnumValue<MenuSceneCharacterController.FacialConditionLevel>(_sRawValue, out _sErrorContent));
                }
            case TalkEventCommandBase.ParameterType.EyesState:
                {
                    return new ParameterContainer<MenuSceneCharacterController.EyesState>(CompileEnumValue<MenuSceneCharacterController.EyesState>(_sRawValue, out _sErrorContent));
                }
            case TalkEventCommandBase.ParameterType.CameraFocusDirection:
                {
                    TalkEventCameraController.FocusDirection eValue = CompileEnumValue<TalkEventCameraController.FocusDirection>(_sRawValue, out _sErrorContent);
                    // The Count member is rejected; every other parsed direction passes.
                    if (TalkEventCameraController.FocusDirection.Count == eValue)
                    {
                        _sErrorContent = "Is TalkEventCameraController.CameraFocusDirection.Count";
                    }
                    return new ParameterContainer<TalkEventCameraController.FocusDirection>(eValue);
                }
            case TalkEventCommandBase.ParameterType.BoolOrSaveState:
                {
                    // The raw text is upper-cased before parsing, so cell text that differs only
                    // in letter case resolves to the same name. This is the only branch that
                    // normalises case. ToUpper without arguments applies the current culture's
                    // casing rules.
                    return new ParameterContainer<TalkEventExecutionController.BoolOrSaveState>(CompileEnumValue<TalkEventExecutionController.BoolOrSaveState>(_sRawValue.ToUpper(), out _sErrorContent));
                }
            default:
                {
                    // An unhandled ParameterType logs an error and returns null, with
                    // _sErrorContent left null. A new ParameterType member added without a branch
                    // here lands in this path.
                    Debug.LogError(string.Format("Check unimplemented for _eExpectedType: {0}!", _eExpectedType));
                    return null;
                }
        }
    } //TryCompileParameter()


    //--------------------------------------------------------------------------------------    

    public enum ParameterIndex
    {
        /// <summary>
        /// The letters match the row's parameterA to parameterG fields that Create logs for
        /// unmapped commands.
        /// </summary>
        A,
        B,
        C,
        D,
        E,
        F,
        G,
        /// <summary>
        /// Count is 7, the number of slots, and has to stay equal to c_nParameterIndexCount.
        /// </summary>
        Count
    }
    public enum ParameterType
    {
        /// <summary>
        /// Null marks an unused slot and is the default returned by every Parameter*Type property.
        /// </summary>
        Null,
        Bool,
        Int32,
        Float,
        String,
        /// <summary>
        /// An Int32 whose allowed range depends on the number of fixed camera positions.
        /// </summary>
        Int32CameraFixedPosition,
        /// <summary>
        /// A Float compiled with 100.0f passed to CompileFloat.
        /// </summary>
        FloatDefaultMaxPercentage,
        DataTableActID,
        DataTableEffectID,
        DataTableBGMID,
        DataTableSEID,
        DataTableSESheetID,
        DataTableTalkEventBGID,
        DataTableTalkEventRenderSettingID,
        DataTableTalkEventStillID,
        DataTableTalkEventPresentID,
        DataTableTextID,
        DataTableMovieID,
        /// <summary>
        /// Like DataTableMovieID, except that an empty cell or NONE is accepted.
        /// </summary>
        DataTableMovieIDCanBeNONE,
        CharacterTypeValid,     //Null, Multi 는 사용 불가능
        CharacterTypeCanBeNone, //Multi 는 사용 불가능
        CharacterTypeCanBeMulti,//None 는 사용 불가능
        CharacterPosition,
        FacialExpression,
        FacialConditionLevel,
        EyesState,
        CameraFocusDirection,   //Focus on Left or Right
        /// <summary>
        /// Parsed after upper-casing, so it is the one case-insensitive type here.
        /// </summary>
        BoolOrSaveState,
    }


    //////////////////////////////////////////
    //  Description         Command 의 Derived 인스턴스를 생성한다.
    //  Parameter
    //      [in]            _executionController    Command 를 실행하는 Controller
    //      [in]            _row                    생성하려는 Command 의 Row
    //  return-value        생성된 Command 의 Derived 인스턴스
    //////////////////////////////////////////
    public static TalkEventCommandBase Create(TalkEventExecutionController _executionController, TalkEventTable.Row _row)
    {
        TalkEventCommandBase newCommand;
        // The row stores the command ID as a number, which is cast to
        // DataTableTalkEventCommand.ID. Each case creates exactly one derived command type, and an
        // ID without a case falls to default.
        switch ((DataTableTalkEventCommand.ID)_row.commandID)
        {
            case DataTableTalkEventCommand.ID.CUE_SHEET:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CUE_SHEET>();
                    break;
                }
            case DataTableTalkEventCommand.ID.START:
                {
                    // START and END map to the CUE_START and CUE_END classes, so class names do
                    // not always repeat the ID name. Use this switch to find which class runs a
                    // given ID.
                    newCommand = CreateGeneric<TalkEventCommand_CUE_START>();
                    break;
                }
            case DataTableTalkEventCommand.ID.END:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CUE_END>();
                    break;
                }
            case DataTableTalkEventCommand.ID.BG:
                {
                    newCommand = CreateGeneric<TalkEventCommand_BG>();
                    break;
                }
            case DataTableTalkEventCommand.ID.STILL:
                {
                    newCommand = CreateGeneric<TalkEventCommand_STILL>();
                    break;
                }
            case DataTableTalkEventCommand.ID.STILL_OFF:
                {
                    newCommand = CreateGeneric<TalkEventCommand_STILL_OFF>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA_OFF:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_OFF>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA_POS:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_POS>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA_OFFSET:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_OFFSET>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA_ROT_Y_MOVE:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_ROT_Y_MOVE>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA_ROT_X_MOVE:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_ROT_X_MOVE>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA_ROT_Z_MOVE:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_ROT_Z_MOVE>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA_ROT:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_ROT>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA_SCL:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_SCL>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA_EYES:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_EYES>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA_MOUTH:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_MOUTH>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA_BLUSH:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_BLUSH>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA_DARK:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_DARK>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA_HILITE:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_HILITE>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA_POSE:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_POSE>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA_STAINS:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_STAINS>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA_DAMAGE:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_DAMAGE>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA_WET:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_WET>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA_TEARS:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_TEARS>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA_TALK:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_TALK>();
                    break;
                }

            case DataTableTalkEventCommand.ID.CHARA_MULTI:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_MULTI>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA_HIDE_NAME:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_HIDE_NAME>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CHARA_HIDE_NAME_OFF:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CHARA_HIDE_NAME_OFF>();
                    break;
                }
            case DataTableTalkEventCommand.ID.TSUMUGI_SHOW_SWORD:
                {
                    newCommand = CreateGeneric<TalkEventCommand_TSUMUGI_SHOW_SWORD>();
                    break;
                }
            case DataTableTalkEventCommand.ID.TSUMUGI_SHOW_INVERTED_CURSE:
                {
                    newCommand = CreateGeneric<TalkEventCommand_TSUMUGI_SHOW_INVERTED_CURSE>();
                    break;
                }

            case DataTableTalkEventCommand.ID.MOUTH_STOP:
                {
                    newCommand = CreateGeneric<TalkEventCommand_MOUTH_STOP>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CAMERA:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CAMERA>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CAMERA_FIX:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CAMERA_FIX>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CAMERA_CHARA:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CAMERA_CHARA>();
                    break;
                }
            case DataTableTalkEventCommand.ID.CAMERA_MOVE:
                {
                    newCommand = CreateGeneric<TalkEventCommand_CAMERA_MOVE>();
                    break;
                }
            case DataTableTalkEventCommand.ID.EFFECT:
                {
                    newCommand = CreateGeneric<TalkEventCommand_EFFECT>();
                    break;
                }
            case DataTableTalkEventCommand.ID.DARKNESS_EFFECT:
                {
                    newCommand = CreateGeneric<TalkEventCommand_DARKNESS_EFFECT>();
                    break;
                }
            case DataTableTalkEventCommand.ID.EFFECT_SCL:
                {
                    newCommand = CreateGeneric<TalkEventCommand_EFFECT_SCL>();
                    break;
                }
            case DataTableTalkEventCommand.ID.EFFECT_POS:
                {
                    newCommand = CreateGeneric<TalkEventCommand_EFFECT_POS>();
                    break;
                }
            case DataTableTalkEventCommand.ID.EFFECT_ROT:
                {
                    newCommand = CreateGeneric<TalkEventCommand_EFFECT_ROT>();
                    break;
                }
            case DataTableTalkEventCommand.ID.EFFECT_OFF:
                {
                    newCommand = CreateGeneric<TalkEventCommand_EFFECT_OFF>();
                    break;
                }
            case DataTableTalkEventCommand.ID.BGM:
                {
                    newCommand = CreateGeneric<TalkEventCommand_BGM>();
                    break;
                }
            case DataTableTalkEventCommand.ID.BGM_VOL:
                {
                    newCommand = CreateGeneric<TalkEventCommand_BGM_VOL>();
                    break;
                }
            case DataTableTalkEventCommand.ID.BGM_STOP:
                {
                    newCommand = CreateGeneric<TalkEventCommand_BGM_STOP>();
                    break;
                }
            case DataTableTalkEventCommand.ID.SE:
                {
                    newCommand = CreateGeneric<TalkEventCommand_SE>();
                    break;
                }
            case DataTableTalkEventCommand.ID.SE_STOP:
                {
                    newCommand = CreateGeneric<TalkEventCommand_SE_STOP>();
                    break;
                }
            case DataTableTalkEventCommand.ID.WAIT_TIME:
                {
                    newCommand = CreateGeneric<TalkEventCommand_WAIT_TIME>();
                    break;
                }
            case DataTableTalkEventCommand.ID.WHITE_IN:
                {
                    newCommand = CreateGeneric<TalkEventCommand_WHITE_IN>();
                    break;
                }
            case DataTableTalkEventCommand.ID.WHITE_OUT:
                {
                    newCommand = CreateGeneric<TalkEventCommand_WHITE_OUT>();
                    break;
                }
            case DataTableTalkEventCommand.ID.BLACK_IN:
                {
                    newCommand = CreateGeneric<TalkEventCommand_BLACK_IN>();
                    break;
                }
            case DataTableTalkEventCommand.ID.BLACK_OUT:
                {
                    newCommand = CreateGeneric<TalkEventCommand_BLACK_OUT>();
                    break;
                }
            case DataTableTalkEventCommand.ID.QUAKE:
                {
                    newCommand = CreateGeneric<TalkEventCommand_QUAKE>();
                    break;
                }
            case DataTableTalkEventCommand.ID.QUAKE_STOP:
                {
                    newCommand = CreateGeneric<TalkEventCommand_QUAKE_STOP>();
                    break;
                }
            case DataTableTalkEventCommand.ID.FLASH:
                {
                    newCommand = CreateGeneric<TalkEventCommand_FLASH>();
                    break;
                }
            case DataTableTalkEventCommand.ID.SEPIA:
                {
                    newCommand = CreateGeneric<TalkEventCommand_SEPIA>();
                    break;
                }
            case DataTableTalkEventCommand.ID.WINDOW_OUT:
                {
                    newCommand = CreateGeneric<TalkEventCommand_WINDOW_OUT>();
                    break;
                }
            case DataTableTalkEventCommand.ID.RENDER_SETTING:
                {
                    newCommand = CreateGeneric<TalkEventCommand_RENDER_SETTING>();
                    break;
                }
            case DataTableTalkEventCommand.ID.MOVIE:
                {
                    newCommand = CreateGeneric<TalkEventCommand_MOVIE>();
                    break;
                }
            case DataTableTalkEventCommand.ID.PRESENT:
                {
                    newCommand = CreateGeneric<TalkEventCommand_PRESENT>();
                    break;
                }
            case DataTableTalkEventCommand.ID.LOYALTY_SKILL_DIALOG:
                {
                    newCommand = CreateGeneric<TalkEventCommand_LOYALTY_SKILL_DIALOG>();
                    break;
                }
            case DataTableTalkEventCommand.ID.SHOW_HELP_BAR:
                {
                    newCommand = CreateGeneric<TalkEventCommand_SHOW_HELP_BAR>();
                    break;
                }
            default:
                {
                    // An unmapped ID logs one error, then one warning for each non-empty parameter
                    // cell, so the row's content shows in the log. Empty cells are not logged.
                    Debug.LogError(string.Format("Class not implemented for DataTableTalkEventCommand.ID: {0}!", (DataTableTalkEventCommand.ID)_row.commandID));
                    if (!string.IsNullOrEmpty(_row.parameterA))
                    {
                        Debug.LogWarning("parameterA: " + _row.parameterA);
                    }
                    if (!string.IsNullOrEmpty(_row.parameterB))
                    {
                        Debug.LogWarning("parameterB: " + _row.parameterB);
                    }
                    if (!string.IsNullOrEmpty(_row.parameterC))
                    {
                        Debug.LogWarning("parameterC: " + _row.parameterC);
                    }
                    if (!string.IsNullOrEmpty(_row.parameterD))
                    {
                        Debug.LogWarning("parameterD: " + _row.parameterD);
                    }
                    if (!string.IsNullOrEmpty(_row.parameterE))
                    {
                        Debug.LogWarning("parameterE: " + _row.parameterE);
                    }
                    if (!string.IsNullOrEmpty(_row.parameterF))
                    {
                        Debug.LogWarning("parameterF: " + _row.parameterF);
                    }
                    if (!string.IsNullOrEmpty(_row.parameterG))
                    {
                        Debug.LogWarning("parameterG: " + _row.parameterG);
                    }
                    // Returns before the controller is attached and before Compile, so such a row
                    // reports no parameter errors and the caller receives null.
                    return null;
                }
        }
        // The controller is attached before Compile runs, so the command already holds it while
        // its row is compiled. Swapping these two lines would leave ExecutionController null
        // during Compile.
        newCommand.m_executionController = _executionController;
        newCommand.Compile(_row);

        return newCommand;
    } //Create()

    /// <summary>
    /// Read-only for derived commands. The only writer is Create, and DoDispose clears the value.
    /// </summary>
    protected TalkEventExecutionController ExecutionController { get { return m_executionController; } }

    /// <summary>
    /// Set once in Create and cleared in DoDispose; null before Create assigns it and after
    /// disposal.
    /// </summary>
    private TalkEventExecutionController m_executionController;

    protected override void DoDispose()
    {
        // The command's link to the controller is dropped before the base disposal runs. From then
        // on, ExecutionController returns null to any derived code that reads it.
        m_executionController = null;

        base.DoDispose();
    } //DoDispose()

} //class TalkEventCommandBase
