#if UNITY_EDITOR || ENABLE_DEBUG
using App;
using App.Core;
using Cysharp.Threading.Tasks;
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public abstract class DataTableEffectBaseViewerModule : DataTableViewerModuleGeneric<DataTableEffect, DataTableEffect.ID>
{
    [SerializeField]
    Transform m_poolParent;

    DataTableAddressablePoolEffect m_effectPool;
    protected override DataTableEffect.ID NONE_ID { get { return DataTableEffect.ID.NONE; } }
    protected DataTableAddressablePoolEffect EffectPool { get { return m_effectPool; } }

    public sealed override string ModifyToString(string _sToStringValue)
    {
        _sToStringValue = base.ModifyToString(_sToStringValue);

        string sTargetValue = null;
        const string TARGET = "fadeMethod = ";
        string sPattern = string.Format("({0})-?[0-9]+", TARGET);

        foreach (Match match in Regex.Matches(_sToStringValue, sPattern))
        {
            if (match.Success && match.Groups.Count > 0)
            {
                sTargetValue = match.Groups[0].Value;
                sTargetValue = sTargetValue.Replace(TARGET, string.Empty);
            }
        }

        if (null == sTargetValue)
        {
            Debug.LogWarning(string.Format("Could not identify and translate {0}!", "fadeMethod"));
            return _sToStringValue;
        }

        int nValue;
        if (false == StringUtils.SafeTryParseInt32(sTargetValue, out nValue))
        {
            Debug.LogWarning(string.Format("Could not parse value of {0} ({1})!", "fadeMethod", sTargetValue));
            return _sToStringValue;
        }

        string sModded = Regex.Replace(_sToStringValue, sPattern, string.Format("{0}{1}", TARGET, (DataTableEffectFadeMethod.ID)nValue));
        return sModded;
    }

    protected override async UniTask<bool> Init()
    {
        await base.Init();

        m_effectPool = DataTableAddressablePoolEffect.Create(
            (DataTableEffect.ID _eID) =>
            {
                if (DataTableEffect.ID.NONE == _eID)
                {
                    Debug.LogError("Called with ID.NONE!");
                    return string.Empty;
                }

                return Table.Data(_eID).prefabAddress;
            },
            m_poolParent
        );

        return true;
    }

    protected override void ClearMemory()
    {
        m_poolParent = null;

        if (null != m_effectPool)
        {
            m_effectPool.RequestClearAllObjects();
            m_effectPool = null;
        }

        base.ClearMemory();
    }
}
#endif // UNITY_EDITOR || ENABLE_DEBUG
