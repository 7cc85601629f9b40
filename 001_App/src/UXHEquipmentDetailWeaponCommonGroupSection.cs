/*
 * Heads a weapon's parameter group: it writes the weapon level text and refreshes exactly one of
 * two player/buddy sections, chosen by whether the weapon's equipping character is a buddy, while
 * deactivating the other. The same weapon and level rows pass through unchanged. OnCreate must run
 * first so the level text and both sections are created with Master, and DoDispose releases them
 * in reverse order.
 */
using UnityEngine;
using Rensaren.GameFrame;
using App;

public sealed class UXHEquipmentDetailWeaponCommonGroupSection : UXHEquipmentDetailSectionBase
{
    [SerializeField] private UXFormattedText m_levelText;
    [SerializeField] private UXHEquipmentDetailPlayerBuddySection m_playerParameterSection;
    [SerializeField] private UXHEquipmentDetailPlayerBuddySection m_buddyParameterSection;

    public void Refresh(
        ref App.DataTableWeapon.DataPack _weaponDatum,
        ref App.DataTableWeaponLevel.DataPack _currentLevelDatum,
        ref App.DataTableWeaponLevel.DataPack _targetLevelDatum
    )
    {
        // With a delta, the template gets both levels (for example 10 and 15); otherwise only the
        // current level fills it.
        if (_currentLevelDatum.IsDelta(ref _targetLevelDatum))
        {
            m_levelText.SetTransitionTextFormattedWithCurrentTemplate(
                App.DataTableText.ID.Equipment_WeaponLevelTemplate.GetLocalizedText(),
                _currentLevelDatum.intLevel,
                _targetLevelDatum.intLevel
            );
        }
        else
        {
            m_levelText.SetTextFormatted(
                App.DataTableText.ID.Equipment_WeaponLevelTemplate.GetLocalizedText(),
                _currentLevelDatum.intLevel
            );
        }

        // The hidden section is not refreshed and keeps its earlier content.
        var eBattleCharacterID = EnumUtils.IntCast<App.DataTableBattleCharacter.ID>(_weaponDatum.equipCharacter);
        bool bIsBuddy = eBattleCharacterID.IsBuddy();
        m_playerParameterSection.IsActive = !bIsBuddy;
        m_buddyParameterSection.IsActive = bIsBuddy;
        var kCurrentParameterSection = bIsBuddy ? m_buddyParameterSection : m_playerParameterSection;
        kCurrentParameterSection.Refresh(
            ref _weaponDatum,
            ref _currentLevelDatum,
            ref _targetLevelDatum
        );
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        m_levelText.Create();
        m_playerParameterSection.Create(Master);
        m_buddyParameterSection.Create(Master);
    }

    protected override void DoDispose()
    {
        if (null != m_buddyParameterSection)
        {
            m_buddyParameterSection.Dispose();
            m_buddyParameterSection = null;
        }
        if (null != m_playerParameterSection)
        {
            m_playerParameterSection.Dispose();
            m_playerParameterSection = null;
        }
        if (null != m_levelText)
        {
            m_levelText.Dispose();
            m_levelText = null;
        }
        base.DoDispose();
    }
}
