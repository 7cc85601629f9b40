/*
 * Fills one weapon parameter row of an equipment detail view, chosen by the serialized
 * m_displayParameter, for a weapon at its current level and a target level. A static table maps
 * each parameter ID to a shared strategy object: value strategies turn WeaponFunc results into a
 * number or a display-level name, and skill strategies resolve the skill in a slot and any lock
 * reason. Refresh asks the strategy for a DisplayState, hides the row when Inactive, sets the
 * label, activates either the lock or the unlock subsection and lets the strategy write its texts.
 * OnCreate must run before Refresh so the label and subsections exist.
 */
using System.Collections.Generic;
using UnityEngine;
using App;
using App.Core;
using Rensaren.GameFrame;

public abstract class UXHEquipmentDetailParameterSectionBase : UXHEquipmentDetailSectionBase
{
    /// <summary>
    /// Pulls one int out of a weapon row and two level rows, the third argument being the target
    /// level. Strategies keep one delegate for the current value and one for the target value, and
    /// the int is a raw stat, a display-level ID or a skill ID cast to int, depending on the
    /// strategy that owns it.
    /// </summary>
    public delegate int WeaponFunc(
        App.DataTableWeapon.DataPack weaponDatum,
        App.DataTableWeaponLevel.DataPack currentLevelDatum,
        App.DataTableWeaponLevel.DataPack deltaLevelDatum
    );

    // Inactive:no content
    // LockedBySkillBoard:need to unlock via skill board; display may have content
    // LockedByLevel:need to unlock via level; display may have content
    // Unlocked:ok; display may have content
    public enum DisplayState
    {
        Inactive,
        LockedBySkillBoard,
        LockedByLevel,
        Unlocked,
    }

    /// <summary>
    /// Key into s_parameterData, chosen per instance in the inspector. It must be one of the eight
    /// registered IDs, because Refresh uses the dictionary indexer, which throws
    /// KeyNotFoundException for any other value, including the default NONE.
    /// </summary>
    [SerializeField] private App.DataTableWeaponDisplayParameter.ID m_displayParameter = App.DataTableWeaponDisplayParameter.ID.NONE;
    private App.DataTableWeaponDisplayParameter.ID DisplayParameter { get { return m_displayParameter; } }
    /// <summary>
    /// Only Inactive counts as inactive and only Unlocked counts as unlocked, so LockedBySkillBoard
    /// and LockedByLevel are both active and both locked.
    /// </summary>
    private static bool IsDisplayStateActive(DisplayState _eDisplayState) { return DisplayState.Inactive != _eDisplayState; }
    private static bool IsDisplayStateLocked(DisplayState _eDisplayState) { return DisplayState.Unlocked != _eDisplayState; }

    /// <summary>
    /// One strategy per display parameter, filled once by the static constructor and only read
    /// afterwards. The strategies keep only constructor data, so every section with the same key
    /// shares one object.
    /// </summary>
    private static readonly Dictionary<App.DataTableWeaponDisplayParameter.ID, ParameterDatum> s_parameterData;

    /// <summary>
    /// Strategy base for one parameter row. Refresh calls CalcDisplayState first and then, only for
    /// active states, GetLabelTextID and RefreshValueText. The label ID handed to the UXTextDatum
    /// base is what subclasses read back as TextID.
    /// </summary>
    private abstract class ParameterDatum : UXTextDatum
    {
        public abstract App.DataTableText.ID GetLabelTextID(
            App.DataTableBattleCharacter.ID _eBattleCharacterID
        );

        /// <summary>
        /// Decides visibility and lock from the weapon and the target level only; the current level
        /// plays no part.
        /// </summary>
        public abstract DisplayState CalcDisplayState(
            ref App.DataTableWeapon.DataPack _weaponDatum,
            ref App.DataTableWeaponLevel.DataPack _targetLevelDatum
        );

        /// <summary>
        /// Writes into the primary text of whichever lock/unlock subsection is active. The
        /// secondary text may be null, since the skill section's field is allowed to be, so a
        /// subclass that uses it must check first. Value strategies use none of the state, the
        /// secondary text or the buddy flag.
        /// </summary>
        public abstract void RefreshValueText(
            DisplayState _eDisplayState,
            UXFormattedText _primaryValueText,
            UXFormattedText _secondaryValueText,
            bool _bIsBuddy,
            ref App.DataTableWeapon.DataPack _weaponDatum,
            ref App.DataTableWeaponLevel.DataPack _currentLevelDatum,
            ref App.DataTableWeaponLevel.DataPack _targetLevelDatum
        );

        public ParameterDatum(
            App.DataTableText.ID _eLabelTextID,
            WeaponFunc _currentValueFunc,
            WeaponFunc _targetValueFunc
        ) : base(_eLabelTextID)
        {
            m_currentValueFunc = _currentValueFunc;
            m_targetValueFunc = _targetValueFunc;
        }

        protected WeaponFunc CurrentValueFunc { get { return m_currentValueFunc; } }
        protected WeaponFunc TargetValueFunc { get { return m_targetValueFunc; } }

        private WeaponFunc m_currentValueFunc;
        private WeaponFunc m_targetValueFunc;
    }

    /// <summary>
    /// Numeric-style rows are always Unlocked and have a fixed label, so they are never hidden and
    /// always write into the unlock subsection. Subclasses only decide how one value, or a
    /// current/target pair, becomes text.
    /// </summary>
    private abstract class BaseValueParameterDatum : ParameterDatum
    {
        protected abstract void RefreshValueTextInternalFixed(
            UXFormattedText _primaryValueText,
            int _nCurrentValue
        );
        protected abstract void RefreshValueTextInternalRealDelta(
            UXFormattedText _primaryValueText,
            int _nCurrentValue,
            int _nTargetValue
        );

        public BaseValueParameterDatum(
            App.DataTableText.ID _eLabelTextID,
            WeaponFunc _currentValueFunc,
            WeaponFunc _targetValueFunc
        ) : base(_eLabelTextID, _currentValueFunc, _targetValueFunc)
        {
        }

        public override App.DataTableText.ID GetLabelTextID(
            App.DataTableBattleCharacter.ID _eBattleCharacterID
        )
        {
            return TextID;
        }

        public override DisplayState CalcDisplayState(
            ref App.DataTableWeapon.DataPack _weaponDatum,
            ref App.DataTableWeaponLevel.DataPack _targetLevelDatum
        )
        {
            return DisplayState.Unlocked;
        }

        public override void RefreshValueText(
            DisplayState _eDisplayState,
            UXFormattedText _primaryValueText,
            UXFormattedText _secondaryValueText,
            bool _bIsBuddy,
            ref App.DataTableWeapon.DataPack _weaponDatum,
            ref App.DataTableWeaponLevel.DataPack _currentLevelDatum,
            ref App.DataTableWeaponLevel.DataPack _targetLevelDatum
        )
        {
            int nCurrentValue = CurrentValueFunc(
                _weaponDatum,
                _currentLevelDatum,
                _targetLevelDatum
            );

            // The target function runs only when the two level rows form a delta; otherwise target
            // equals current and the fixed path is taken. Example: attack 120 at the current level
            // and 150 at the target calls RealDelta(120, 150). If both levels give 120, the row
            // shows a plain 120 even though the levels differ.
            int nTargetValue
                = _currentLevelDatum.IsDelta(ref _targetLevelDatum)
                ? TargetValueFunc(_weaponDatum, _currentLevelDatum, _targetLevelDatum)
                : nCurrentValue;

            if (nTargetValue != nCurrentValue)
            {
                RefreshValueTextInternalRealDelta(_primaryValueText, nCurrentValue, nTargetValue);
            }
            else
            {
                RefreshValueTextInternalFixed(_primaryValueText, nCurrentValue);
            }
        }
    }

    /// <summary>
    /// Shows the int as it is: either a bare number or a current-to-target transition.
    /// </summary>
    private sealed class DirectValueParameterDatum : BaseValueParameterDatum
    {
        public DirectValueParameterDatum(
            App.DataTableText.ID _eLabelTextID,
            WeaponFunc _currentValueFunc,
            WeaponFunc _targetValueFunc
        ) : base(_eLabelTextID, _currentValueFunc, _targetValueFunc)
        {
        }

        protected override void RefreshValueTextInternalFixed(
            UXFormattedText _primaryValueText,
            int _nCurrentValue
        )
        {
            _primaryValueText.SetTextUnformattedInt(_nCurrentValue);
        }

        protected override void RefreshValueTextInternalRealDelta(
            UXFormattedText _primaryValueText,
            int _nCurrentValue,
            int _nTargetValue
        )
        {
            _primaryValueText.SetTransitionTextFormatted(_nCurrentValue, _nTargetValue);
        }
    }

    /// <summary>
    /// Shows a level name instead of a number: the int is read as an added-effect display-level ID
    /// and shown as that level's localized name. One delegate serves as both the current and the
    /// target function.
    /// </summary>
    private class ObfuscatedValueParameterDatum : BaseValueParameterDatum
    {
        public ObfuscatedValueParameterDatum(
            App.DataTableText.ID _eLabelTextID,
            WeaponFunc _valueFunc
        ) : base(_eLabelTextID, _valueFunc, _valueFunc)
        {
        }

        /// <summary>
        /// Casts the int to a display-level ID, looks up that row in the data table and casts its
        /// nameTextID back to a text ID; the caller localizes it.
        /// </summary>
        private App.DataTableText.ID ValueToDisplayLevelTextID(int _nValue)
        {
                var eDisplayLevelID = EnumUtils.IntCast<App.DataTableAddedEffectDisplayLevel.ID>(_nValue);
                return EnumUtils.IntCast<App.DataTableText.ID>(CartridgeBase<App.Core.DataTable>.Instance
                    .GetTable<App.DataTableAddedEffectDisplayLevel>()
                    .Data(eDisplayLevelID).nameTextID);
        }
        
        protected override void RefreshValueTextInternalFixed(
            UXFormattedText _primaryValueText,
            int _nCurrentValue
        )
        {
            _primaryValueText.SetTextBasic(
                ValueToDisplayLevelTextID(_nCurrentValue).GetLocalizedText()
            );
        }

        /// <summary>
        /// Both ends of the transition are localized level names, not numbers.
        /// </summary>
        protected override void RefreshValueTextInternalRealDelta(
            UXFormattedText _primaryValueText,
            int _nCurrentValue,
            int _nTargetValue
        )
        {
            _primaryValueText.SetTransitionTextFormatted(
                ValueToDisplayLevelTextID(_nCurrentValue).GetLocalizedText(),
                ValueToDisplayLevelTextID(_nTargetValue).GetLocalizedText()
            );
        }
    }

    /// <summary>
    /// Uses the same display-level text, but the label depends on the equipping character. NONE is
    /// passed as the base label, so the default branch below returns NONE.
    /// </summary>
    private sealed class ElementalPowerParameterDatum : ObfuscatedValueParameterDatum
    {
        public ElementalPowerParameterDatum(
            WeaponFunc _valueFunc
        ) : base(App.DataTableText.ID.NONE, _valueFunc)
        {
        }

        public override App.DataTableText.ID GetLabelTextID(
            App.DataTableBattleCharacter.ID _eBattleCharacterID
        )
        {
            // Three battle characters each map to their own element label. Any other character
            // logs a warning and falls back to TextID, which is NONE here.
            switch (_eBattleCharacterID)
            {
                case App.DataTableBattleCharacter.ID.Iyo:
                    return App.DataTableText.ID.Equipment_ParamFirePower;
                case App.DataTableBattleCharacter.ID.Komimi:
                    return App.DataTableText.ID.Equipment_ParamIcePower;
                case App.DataTableBattleCharacter.ID.Hagane:
                    return App.DataTableText.ID.Equipment_ParamElectricityPower;
                default:
                    Debug.LogWarning(string.Format("Unsupported _eBattleCharacterID: {0}!", _eBattleCharacterID));
                    return TextID;
            }
        }
    }

    /// <summary>
    /// Row for one weapon skill slot, 0 to 3 in the static table. The current and target functions
    /// give the skill ID in that slot at the current and target level. The display state adds two
    /// lock reasons: a skill-board lock on affection skills, and a level lock while the slot has no
    /// skill yet.
    /// </summary>
    private sealed class SkillParameterDatum : ParameterDatum
    {
        private App.DataTableText.ID PlayerLabelTextID { get { return TextID; } }
        private App.DataTableText.ID m_eBuddyLabelTextID = App.DataTableText.ID.NONE;
        private App.DataTableText.ID BuddyLabelTextID { get { return m_eBuddyLabelTextID; } }

        /// <summary>
        /// Holds -1 only until the constructor stores the real slot.
        /// </summary>
        private int m_nSkillSlotIndex = -1;
        private int SkillSlotIndex { get { return m_nSkillSlotIndex; } }

        /// <summary>
        /// Both lambdas capture _nSkillSlotIdx, because arguments to the base constructor cannot
        /// read the instance field that is set in the body.
        /// </summary>
        public SkillParameterDatum(
            App.DataTableText.ID _ePlayerLabelTextID,
            App.DataTableText.ID _eBuddyLabelTextID,
            int _nSkillSlotIdx
        ) : base(
            _ePlayerLabelTextID,
            ( // Current Skill
                App.DataTableWeapon.DataPack weaponDatum,
                App.DataTableWeaponLevel.DataPack currentLevelDatum,
                App.DataTableWeaponLevel.DataPack deltaLevelDatum
            )
                => (int)weaponDatum.CalcWeaponSkillIDAtLevelInSlot(currentLevelDatum.intLevel, _nSkillSlotIdx),
            ( // Target Skill
                App.DataTableWeapon.DataPack weaponDatum,
                App.DataTableWeaponLevel.DataPack currentLevelDatum,
                App.DataTableWeaponLevel.DataPack deltaLevelDatum
            )
                => (int)weaponDatum.CalcWeaponSkillIDAtLevelInSlot(deltaLevelDatum.intLevel, _nSkillSlotIdx)
        )
        {
            m_eBuddyLabelTextID = _eBuddyLabelTextID;
            m_nSkillSlotIndex = _nSkillSlotIdx;
        }

        public override App.DataTableText.ID GetLabelTextID(
            App.DataTableBattleCharacter.ID _eBattleCharacterID
        )
        {
            // The buddy label is chosen from the character's IsBuddy, not from the buddy flag
            // given to RefreshValueText.
            return _eBattleCharacterID.IsBuddy() ? BuddyLabelTextID : PlayerLabelTextID;
        }

        // LockedByLevel: no/not-yet skill ID, skill board unlocked
        // LockedBySkillBoard: yes skill ID, skill board locked
        // Unlocked: yes skill ID, skill board unlocked
        public override DisplayState CalcDisplayState(
            ref App.DataTableWeapon.DataPack _weaponDatum,
            ref App.DataTableWeaponLevel.DataPack _targetLevelDatum
        )
        {
            // The slot is probed at the maximum weapon level to learn whether it ever holds a
            // skill.
            const int kDefaultWeaponLevel = App.Constants.WeaponMaxLevel;

            // Get skill ID for the weapon at max level. If no skill, then stop.
            var eSkillIDAtMaxWeaponLevel = _weaponDatum.CalcWeaponSkillIDAtLevelInSlot(
                kDefaultWeaponLevel,
                SkillSlotIndex
            );
            // A slot that is empty even at max level hides the whole row, because Refresh turns
            // IsActive off.
            if (App.DataTableSkill.ID.NONE == eSkillIDAtMaxWeaponLevel)
            {
                return DisplayState.Inactive;
            }

            // Get skill ID for the weapon at target level.
            var eSkillIDAtTargetLevel = _weaponDatum.CalcWeaponSkillIDAtLevelInSlot(
                _targetLevelDatum.intLevel,
                SkillSlotIndex
            );

            // Check if that skill ID has a dependency
            var eDisplayStateFirstSkill = CalcDisplayStateForSkillID(eSkillIDAtTargetLevel, ref _weaponDatum);
            // A NONE target skill returns here as LockedByLevel or LockedBySkillBoard, so the
            // table lookup below only ever sees a real skill ID.
            if (DisplayState.Unlocked != eDisplayStateFirstSkill)
            {
                return eDisplayStateFirstSkill;
            }

            // Check if the dependency is unlocked. If not, then the dependency is preventing unlocking.
            var eSkillIDDependency = (App.DataTableSkill.ID)CartridgeBase<App.Core.DataTable>.Instance
                .GetTable<App.DataTableSkill>()
                .Data(eSkillIDAtTargetLevel)
                .dependSkill;
            // With no prerequisite, the target skill's own Unlocked state stands.
            if (App.DataTableSkill.ID.NONE == eSkillIDDependency)
            {
                return eDisplayStateFirstSkill;
            }

            // The ID passed here is never NONE, so this returns only LockedBySkillBoard (a
            // prerequisite affection skill whose board is still locked) or Unlocked. The
            // prerequisite is checked one level deep, not its own prerequisite.
            return CalcDisplayStateForSkillID(eSkillIDDependency, ref _weaponDatum);
        }
        
        private DisplayState CalcDisplayStateForSkillID(App.DataTableSkill.ID _eSkillID, ref App.DataTableWeapon.DataPack _weaponDatum)
        {
            // When the level has no skill, the slot's first skill stands in for the board check.
            // Example: the target level has NONE and the first slot skill is an affection skill
            // with its board locked, which gives LockedBySkillBoard; with the board open it gives
            // LockedByLevel.
            bool bIsNoSkillForLevel = App.DataTableSkill.ID.NONE == _eSkillID;
            var eCheckSkillID = bIsNoSkillForLevel
                            ? _weaponDatum.CalcFirstWeaponSkillIDInSlot(SkillSlotIndex)
                            : _eSkillID;

            if (eCheckSkillID.IsAffectionSkill()
                && !eCheckSkillID.IsSkillBoardUnlocked())
            {
                return DisplayState.LockedBySkillBoard;
            }

            return bIsNoSkillForLevel ? DisplayState.LockedByLevel : DisplayState.Unlocked;
        }

        public override void RefreshValueText(
            DisplayState _eDisplayState,
            UXFormattedText _primaryValueText,
            UXFormattedText _secondaryValueText,
            bool _bIsBuddy,
            ref App.DataTableWeapon.DataPack _weaponDatum,
            ref App.DataTableWeaponLevel.DataPack _currentLevelDatum,
            ref App.DataTableWeaponLevel.DataPack _targetLevelDatum
        )
        {
            var kCartridge = App.Core.DataTable.Instance;
            var kDataTableSkill = kCartridge.GetTable<App.DataTableSkill>();

            // True for both locked states; Refresh never calls this with Inactive.
            bool bIsDisplayStateLocked = UXHEquipmentDetailParameterSectionBase.IsDisplayStateLocked(_eDisplayState);

            // Skill at the current level, or NONE when the slot is still empty there.
            var eCurrentSkillID = EnumUtils.IntCast<App.DataTableSkill.ID>(
                CurrentValueFunc(
                    _weaponDatum,
                    _currentLevelDatum,
                    _targetLevelDatum
                )
            );
            // An empty current slot still shows a name: the slot's first skill, whose data also
            // feeds the explanation text below.
            var eDisplayCurrentSkillID = (App.DataTableSkill.ID.NONE != eCurrentSkillID)
                                       ? eCurrentSkillID
                                       : _weaponDatum.CalcFirstWeaponSkillIDInSlot(SkillSlotIndex);
            var kDatumForCurrentSkill = kDataTableSkill.Data(eDisplayCurrentSkillID);

            // Extra text boxes
            bool bIsExtraExplanation = (null != _secondaryValueText);
            var kExtraExplanationText = bIsExtraExplanation ? _secondaryValueText : _primaryValueText;
            var kExtraTransitionTextExplanation = bIsExtraExplanation ? _primaryValueText : null;
            bool bIsExtraTransitionTextExplanation = (null != kExtraTransitionTextExplanation);

            // Delta check
            // Define the skill ID as the target level's skill ID if the given weapon
            // both:1.is new as of the latest level (i.e. has a delta)
            // AND 2.can be unlocked (i.e. not in the skill board locked case)
            var eTargetSkillID = _currentLevelDatum.IsDelta(ref _targetLevelDatum)
                               ? EnumUtils.IntCast<App.DataTableSkill.ID>(
                                     TargetValueFunc(
                                         _weaponDatum,
                                         _currentLevelDatum,
                                         _targetLevelDatum
                                     )
                                 )
                               : eCurrentSkillID;
            // Compared against the raw current ID, not the fallback, so a slot that is empty now
            // but filled at the target level counts as a delta.
            bool bIsDelta = (eTargetSkillID != eCurrentSkillID);

            // A board-locked row never previews the target skill; it falls through to the current
            // name and the lock text.
            bool bCanShowTargetSkill = (DisplayState.LockedBySkillBoard != _eDisplayState);
            if (bIsDelta && bCanShowTargetSkill)
            {
                var kDatumForTargetSkill = kDataTableSkill.Data(eTargetSkillID);
                // If the target skill has a delta name, the row shows a transition from the
                // current skill's name to that delta name. Otherwise only the target skill's name
                // is shown, as post-transition text.
                if (kDatumForTargetSkill.HasDeltaName())
                {
                    var eSkillNameTextID = (App.DataTableText.ID)kDatumForCurrentSkill.nameTextID;
                    var eSkillDeltaNameTextID = (App.DataTableText.ID)kDatumForTargetSkill.deltaNameTextID;
                    kExtraExplanationText.SetTransitionTextFormatted(
                        eSkillNameTextID.GetLocalizedText(),
                        eSkillDeltaNameTextID.GetLocalizedText()
                    );
                }
                else
                {
                    var eSkillNameTextID = (App.DataTableText.ID)kDatumForTargetSkill.nameTextID;
                    kExtraExplanationText.SetIndependentPostTransitionTextFormatted(
                        eSkillNameTextID.GetLocalizedText()
                    );
                }
            }
            else
            {
                // With no visible change, the row shows the current (or fallback) skill name.
                var eSkillNameTextID = (App.DataTableText.ID)kDatumForCurrentSkill.nameTextID;
                kExtraExplanationText.SetTextBasic(eSkillNameTextID.GetLocalizedText());

                // Only do lock text for skill name extra text
                if (bIsDisplayStateLocked)
                {
                    // Lock messages always go to the primary box, so without a second box they
                    // replace the skill name written just above.
                    var kLockText = _primaryValueText;

                    // Unlock condition:example
                    switch (_eDisplayState)
                    {
                        case DisplayState.LockedBySkillBoard:
                        {
                            kLockText.SetTextBasic(
                                App.DataTableText.ID.Equipment_ParamLockedSkillBoard.GetLocalizedText()
                            );
                            break;
                        }
                        case DisplayState.LockedByLevel:
                        {
                            var kWeaponLevel = kCartridge.GetTable<App.DataTableWeaponLevel>();

                            // The unlock level is the first weapon level whose row puts a skill in
                            // this slot, shown through the level template. If no such level
                            // exists, only a warning is logged and the primary box keeps its
                            // earlier text.
                            var eUnlockWeaponLevel = _weaponDatum
                                                    .CalcFirstWeaponLevelWithSkillIDInSlot(
                                                         SkillSlotIndex
                                                     );
                            if (App.DataTableWeaponLevel.ID.NONE == eUnlockWeaponLevel)
                            {
                                Debug.LogWarning($"eUnlockWeaponLevel NONE for eDisplayCurrentSkillID: {eDisplayCurrentSkillID} (slot: {SkillSlotIndex})");
                            }
                            else
                            {
                                int nUnlockWeaponLevel = kWeaponLevel.Data(eUnlockWeaponLevel).intLevel;
                                kLockText.SetTextFormatted(
                                    App.DataTableText.ID.Equipment_ParamLockedSkillLevelTemplate.GetLocalizedText(),
                                    nUnlockWeaponLevel
                                );
                            }

                            break;
                        }
                        default:
                            Debug.LogWarning($"Unsupported _eDisplayState: {_eDisplayState} for eDisplayCurrentSkillID: {eDisplayCurrentSkillID} (slot: {SkillSlotIndex})");
                            break;
                    }
                }
                // Else: do nothing!  There isn't any unlocked modifier text.
            }

            // The explanation comes from the current (or fallback) skill even when a target skill
            // is previewed, and it is skipped for locked rows.
            if (!bIsDisplayStateLocked && bIsExtraTransitionTextExplanation)
            {
                var eWeaponExplanationTextID = (App.DataTableText.ID)kDatumForCurrentSkill.weaponExplanationTextID;
                kExtraTransitionTextExplanation.SetTextBasic(
                    eWeaponExplanationTextID.GetLocalizedText()
                );
            }
        }
    }

    static UXHEquipmentDetailParameterSectionBase()
    {
        // Eight entries. Attack and HP show raw numbers taken from the level rows, while stun and
        // elemental power read fields of the weapon row, not the level rows. Four skill rows cover
        // slots 0 to 3, and the buddy labels of SkillC and SkillD are the SkillSlot1 and
        // SkillSlot2 texts.
        s_parameterData = new Dictionary<App.DataTableWeaponDisplayParameter.ID, ParameterDatum>()
        {
            {
                DataTableWeaponDisplayParameter.ID.AttackPower, 
                new DirectValueParameterDatum(
                    App.DataTableText.ID.Equipment_ParamAttackPower,
                    ( // Current
                        App.DataTableWeapon.DataPack weaponDatum,
                        App.DataTableWeaponLevel.DataPack currentLevelDatum,
                        App.DataTableWeaponLevel.DataPack deltaLevelDatum
                    )
                        => (int)currentLevelDatum.attackPoint
                    ,
                    ( // Target
                        App.DataTableWeapon.DataPack weaponDatum,
                        App.DataTableWeaponLevel.DataPack currentLevelDatum,
                        App.DataTableWeaponLevel.DataPack deltaLevelDatum
                    )
                        => (int)deltaLevelDatum.attackPoint
                    )
            },
            {
                DataTableWeaponDisplayParameter.ID.HP,
                new DirectValueParameterDatum(
                    App.DataTableText.ID.Equipment_ParamHP,
                    ( // Current
                        App.DataTableWeapon.DataPack weaponDatum,
                        App.DataTableWeaponLevel.DataPack currentLevelDatum,
                        App.DataTableWeaponLevel.DataPack deltaLevelDatum
                    )
                        => (int)currentLevelDatum.hitPoint
                    ,
                    ( // Target
                        App.DataTableWeapon.DataPack weaponDatum,
                        App.DataTableWeaponLevel.DataPack currentLevelDatum,
                        App.DataTableWeaponLevel.DataPack deltaLevelDatum
                    )
                        => (int)deltaLevelDatum.hitPoint
                   )
            },
            {
                DataTableWeaponDisplayParameter.ID.StunPower,
                new ObfuscatedValueParameterDatum(
                    App.DataTableText.ID.Equipment_ParamStunPower,
                    ( // Current and Target
                        App.DataTableWeapon.DataPack weaponDatum,
                        App.DataTableWeaponLevel.DataPack currentLevelDatum,
                        App.DataTableWeaponLevel.DataPack deltaLevelDatum
                    )
                        => weaponDatum.stunAddedEffectDisplayLevelID
                )
            },
            {
                DataTableWeaponDisplayParameter.ID.ElementalPower,
                new ElementalPowerParameterDatum(
                    ( // Current and Target
                        App.DataTableWeapon.DataPack weaponDatum,
                        App.DataTableWeaponLevel.DataPack currentLevelDatum,
                        App.DataTableWeaponLevel.DataPack deltaLevelDatum
                    )
                        => weaponDatum.elementalAddedEffectDisplayLevelID
                )
            },
            {
                DataTableWeaponDisplayParameter.ID.SkillA,
                new SkillParameterDatum(
                    DataTableText.ID.Equipment_ParamSkillSlot1
                  , DataTableText.ID.Equipment_ParamNinjaSkillSlot1
                  , 0
                )
            },
            {
                DataTableWeaponDisplayParameter.ID.SkillB,
                new SkillParameterDatum(
                    App.DataTableText.ID.Equipment_ParamSkillSlot2
                  , App.DataTableText.ID.Equipment_ParamNinjaSkillSlot2
                  , 1
                )
            },
            {
                DataTableWeaponDisplayParameter.ID.SkillC,
                new SkillParameterDatum(
                    App.DataTableText.ID.Equipment_ParamSkillSlot3
                  , App.DataTableText.ID.Equipment_ParamSkillSlot1
                  , 2
                )
            },
            {
                DataTableWeaponDisplayParameter.ID.SkillD,
                new SkillParameterDatum(
                    App.DataTableText.ID.Equipment_ParamSkillSlot4
                  , App.DataTableText.ID.Equipment_ParamSkillSlot2
                  , 3
                )
            },
        };
    }

    /// <summary>
    /// Row label, set from the strategy on each active refresh.
    /// </summary>
    [SerializeField] private UXDataTableText m_labelText;

    /// <summary>
    /// Lock and unlock variants of the value area; Refresh keeps exactly one of them active and
    /// writes into its ValueText.
    /// </summary>
    [SerializeField] private UXHEquipmentDetailParameterLockUnlockSection m_lockSection;
    [SerializeField] private UXHEquipmentDetailParameterLockUnlockSection m_unlockSection;

    /// <summary>
    /// Optional second text box that may be null; only skill rows use it.
    /// </summary>
    protected abstract UXFormattedText SecondaryValueText { get; }

    public void Refresh(
        bool _bIsBuddy,
        ref App.DataTableWeapon.DataPack _weaponDatum,
        ref App.DataTableWeaponLevel.DataPack _currentLevelDatum,
        ref App.DataTableWeaponLevel.DataPack _targetLevelDatum
    )
    {
        var kParameter = s_parameterData[m_displayParameter];

        var eDisplayState = kParameter.CalcDisplayState(
            ref _weaponDatum,
            ref _targetLevelDatum
        );
        bool bIsActive = IsDisplayStateActive(eDisplayState);
        IsActive = bIsActive;
        // An inactive row is hidden and returns before touching the label or the texts, which keep
        // whatever an earlier refresh wrote.
        if (!bIsActive)
        {
            return;
        }

        // Outer shell
        var eBattleCharacterID = EnumUtils.IntCast<App.DataTableBattleCharacter.ID>(_weaponDatum.equipCharacter);
        m_labelText.DataTableTextID = kParameter.GetLabelTextID(eBattleCharacterID);

        bool bIsLocked = IsDisplayStateLocked(eDisplayState);

        // Switch between the Locked and Unlocked wide versions of the section
        m_lockSection.IsActive = bIsLocked;
        m_unlockSection.IsActive = !bIsLocked;
        var kCurrentLockUnlockSection = bIsLocked ? m_lockSection : m_unlockSection;

        kParameter.RefreshValueText(
            eDisplayState,
            kCurrentLockUnlockSection.ValueText,
            SecondaryValueText,
            _bIsBuddy,
            ref _weaponDatum,
            ref _currentLevelDatum,
            ref _targetLevelDatum
        );
    }

    /// <summary>
    /// Creates the label and both subsections after the base, passing the base's Master; Refresh
    /// depends on all three existing.
    /// </summary>
    protected override void OnCreate()
    {
        base.OnCreate();
        m_labelText.Create();
        m_lockSection.Create(Master);
        m_unlockSection.Create(Master);
    }

    /// <summary>
    /// Each member is disposed and nulled behind a null check, so a repeated dispose skips whatever
    /// is already released; the base goes last.
    /// </summary>
    protected override void DoDispose()
    {
        if (null != m_unlockSection)
        {
            m_unlockSection.Dispose();
            m_unlockSection = null;
        }
        if (null != m_lockSection)
        {
            m_lockSection.Dispose();
            m_lockSection = null;
        }
        if (null != m_labelText)
        {
            m_labelText.Dispose();
            m_labelText = null;
        }
        base.DoDispose();
    }
}
