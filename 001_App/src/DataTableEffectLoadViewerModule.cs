#if UNITY_EDITOR || ENABLE_DEBUG
using App;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using Rensaren.Tool.DataTable;

using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public sealed class DataTableEffectLoadViewerModule : DataTableEffectBaseViewerModule
{
    bool m_bIsLoading;
    Dictionary<DataTableEffect.ID, int> m_effectLoadedCountDictionary;
    long m_nInitAllocatableMemory = 1L;

    [SerializeField]
    TMP_Text m_allocatableMemoryText;
    [SerializeField]
    TMP_Text m_isLoadingText;
    [SerializeField]
    TMP_Text m_loadedCountText;

    async UniTaskVoid LoadEffectInstance(DataTableEffect.ID _eID)
    {
        m_bIsLoading = true;
        RefreshIsLoadingText();
        RefreshMemoryText();

        int nLoadedCount = GetLoadedCount(_eID);
        RefreshLoadedCountText(nLoadedCount);

        ++nLoadedCount;
        EffectPool.RequestLoadObjects(new (DataTableEffect.ID, int)[] { (_eID, nLoadedCount) });

        await UniTask.WaitUntil(() => false == EffectPool.IsLoading);

        SetLoadedCount(_eID, nLoadedCount);
        RefreshLoadedCountText(nLoadedCount);

        m_bIsLoading = false;
        RefreshIsLoadingText();
        RefreshMemoryText();
    }

    int GetLoadedCount(DataTableEffect.ID _eID)
    {
        if (null == m_effectLoadedCountDictionary)
        {
            return 0;
        }

        if (false == m_effectLoadedCountDictionary.ContainsKey(_eID))
        {
            return 0;
        }

        return m_effectLoadedCountDictionary[_eID];
    }

    void SetLoadedCount(DataTableEffect.ID _eID, int _nCount)
    {
        if (null == m_effectLoadedCountDictionary)
        {
            return;
        }

        m_effectLoadedCountDictionary[_eID] = _nCount;
    }

    void RefreshMemoryText()
    {
        long nAlloc = Profiler.GetTotalAllocatedMemoryLong();
        m_allocatableMemoryText.text = string.Format(
            "Allocated_memory:_{0}({1:0.0}%_of_initial)",
            nAlloc,
            (double)nAlloc / (double)m_nInitAllocatableMemory * 100d
        );
    }

    void RefreshIsLoadingText()
    {
        m_isLoadingText.SetActive(m_bIsLoading);
    }

    void RefreshLoadedCountText(int _nCount)
    {
        m_loadedCountText.text = string.Format(
            "Loaded_count:_{0}",
            _nCount
        );
    }

    protected override void OnSelectIndex(int _nIdx)
    {
        CurrentID = Table.IndexToID(_nIdx);
        RefreshLoadedCountText(GetLoadedCount(CurrentID));
        RefreshMemoryText();
    }

    public void OnRequestLoadInstance()
    {
        if (m_bIsLoading)
        {
            return;
        }

        if (DataTableEffect.ID.NONE == CurrentID)
        {
            return;
        }

        LoadEffectInstance(CurrentID).Forget();
    }

    protected sealed override void DoOnAButtonPressed()
    {
        OnRequestLoadInstance();
    }

    protected override async UniTask<bool> Init()
    {
        await base.Init();

        await UniTask.WaitUntil(() => null != CartridgeBase<EffectPlayer>.Instance && CartridgeBase<EffectPlayer>.Instance.IsReady());

        m_effectLoadedCountDictionary = new Dictionary<DataTableEffect.ID, int>(Table.Count);

        RefreshIsLoadingText();

        m_nInitAllocatableMemory = Profiler.GetTotalAllocatedMemoryLong();
        if (m_nInitAllocatableMemory <= 1L)
        {
            m_nInitAllocatableMemory = 1L;
        }

        return true;
    }

    protected override void ClearMemory()
    {
        if (null != m_effectLoadedCountDictionary)
        {
            m_effectLoadedCountDictionary.Clear();
            m_effectLoadedCountDictionary = null;
        }
        m_allocatableMemoryText = null;
        m_isLoadingText = null;
        m_loadedCountText = null;

        base.ClearMemory();
    }
}
#endif // UNITY_EDITOR || ENABLE_DEBUG
