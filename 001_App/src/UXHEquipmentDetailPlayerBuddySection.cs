/*
 * Relays one refresh to a list of parameter rows: each row in m_parameterArray gets the same
 * weapon and level data plus the serialized buddy flag, in array order. OnCreate creates every row
 * with this section's Master, and DoDispose disposes and nulls each non-null row and then the
 * array.
 */
using UnityEngine;
using Rensaren.GameFrame;

public sealed class UXHEquipmentDetailPlayerBuddySection : UXHEquipmentDetailSectionBase
{
    /// <summary>
    /// Set per instance in the inspector and forwarded unchanged to every row's Refresh.
    /// </summary>
    [SerializeField] private bool m_isBuddy;

    [SerializeField] private UXHEquipmentDetailParameterSectionBase[] m_parameterArray;

    public void Refresh(
        ref App.DataTableWeapon.DataPack _weaponDatum,
        ref App.DataTableWeaponLevel.DataPack _currentLevelDatum,
        ref App.DataTableWeaponLevel.DataPack _targetLevelDatum
    )
    {
        foreach (var kParameter in m_parameterArray)
        {
            kParameter.Refresh(m_isBuddy, ref _weaponDatum, ref _currentLevelDatum, ref _targetLevelDatum);
        }
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        for(int nParameterIdx = 0, nParameterCount = m_parameterArray.Length
          ; nParameterIdx < nParameterCount
          ; ++nParameterIdx
        )
        {
            m_parameterArray[nParameterIdx].Create(Master);
        }
    }

    protected override void DoDispose()
    {
        if (null != m_parameterArray)
        {
            for (int nParameterIdx = 0, nParameterCount = m_parameterArray.Length
                ; nParameterIdx < nParameterCount
                ; ++nParameterIdx
            )
            {
                if (null != m_parameterArray[nParameterIdx])
                {
                    m_parameterArray[nParameterIdx].Dispose();
                    m_parameterArray[nParameterIdx] = null;
                }
            }

            m_parameterArray = null;
        }
        base.DoDispose();
    }
}
