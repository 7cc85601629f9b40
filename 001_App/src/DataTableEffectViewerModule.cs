#if UNITY_EDITOR || ENABLE_DEBUG
using Cysharp.Threading.Tasks;
using App;
using App.Core;
using UnityEngine;
using System.Linq;

public sealed class DataTableEffectViewerModule : DataTableEffectBaseViewerModule
{
    GameObject m_currentEffect;

    [SerializeField]
    Transform m_displayParent;

    protected override void OnSelectIndex(int _nIdx)
    {
        if (null != m_currentEffect)
        {
            EffectPool.RequestRecallTarget(m_currentEffect);
            m_currentEffect = null;
        }
        CurrentID = Table.IndexToID(_nIdx);
    }

    void CheckOutEffectAsCurrent(DataTableEffect.ID _eEffectId)
    {
        CurrentID = _eEffectId;

        if (DataTableEffect.ID.NONE == CurrentID)
        {
            return;
        }

        m_currentEffect = EffectPool.RequestCheckOutSingle(CurrentID);

        m_currentEffect.transform.SetParent(m_displayParent);
        m_currentEffect.SetActive(true);
    }

    public void OnFadeOut()
    {
        if (null == m_currentEffect)
        {
            return;
        }

        PooledEffectController controller = m_currentEffect.GetComponent<PooledEffectController>();
        if (null == controller)
        {
            return;
        }

        controller.RequestFadeOut(10f / 60f);
    }

    public void OnReset()
    {
        if (DataTableEffect.ID.NONE == CurrentID)
        {
            return;
        }

        if (null == m_currentEffect)
        {
            CheckOutEffectAsCurrent(CurrentID);
        }
    }

    public void OnReplay()
    {
        if (DataTableEffect.ID.NONE == CurrentID)
        {
            return;
        }

        if (null != m_currentEffect)
        {
            EffectPool.RequestRecallTarget(m_currentEffect);
        }

        CheckOutEffectAsCurrent(CurrentID);
    }

    protected sealed override void DoOnAButtonPressed()
    {
        OnReplay();
    }

    protected sealed override void DoOnBButtonPressed()
    {
        OnReset();
    }

    protected sealed override void DoOnXButtonPressed()
    {
        OnFadeOut();
    }

    protected override async UniTask<bool> Init()
    {
        await base.Init();

        // One of each of the table's effects, to check out as each is chosen.
        EffectPool.RequestLoadObjects(Table.dictionary().Keys.Where(_eID => DataTableEffect.ID.NONE != _eID).Select(_eID => (_eID, 1)).ToArray());
        await UniTask.WaitUntil(() => false == EffectPool.IsLoading);

        return true;
    }

    protected override void ClearMemory()
    {
        m_displayParent = null;
        m_currentEffect = null;

        base.ClearMemory();
    }
}
#endif // UNITY_EDITOR || ENABLE_DEBUG
