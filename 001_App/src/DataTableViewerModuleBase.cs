#if UNITY_EDITOR || ENABLE_DEBUG
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using Rensaren.Tool.DataTable;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using UnityEngine.Profiling;

public abstract class DataTableViewerModuleBase : MonoBehaviour
{
    DataTable m_dataTable;

    DataTableViewerCommonController m_viewerCommonController;

    bool m_bWaitingForRebuild;

    bool m_bIsInit;

    public abstract string TableName { get; }

    public abstract bool IDIsValidTarget(int _nID);

    protected DataTable DataTable { get { return m_dataTable; } }

    protected DataTableViewerCommonController ViewerCommonController { get { return m_viewerCommonController; } }

    public void OnUpdateSelectedIndex(int _nIdx)
    {
        OnSelectIndex(_nIdx);
    }

    protected virtual void OnSelectIndex(int _nIdx) { }

    public virtual string ModifyToString(string _sToStringValue)
    {
        return _sToStringValue;
    }

    protected bool WaitingForRebuild { get { return m_bWaitingForRebuild; } set { m_bWaitingForRebuild = value; } }

    protected bool AllowUpdate { get { return m_bIsInit && false == WaitingForRebuild; } }

    public async UniTask<bool> RequestInit(DataTableViewerCommonController _viewerCommonController)
    {
        m_viewerCommonController = _viewerCommonController;
        await Init();

        m_bIsInit = true;

        return true;
    }

    void OnDestroy()
    {
        ClearMemory();
    }

    void FixedUpdate()
    {
        if (false == AllowUpdate)
        {
            return;
        }

        GFCInput input = CartridgeBase<GFCInput>.Instance;
        if (null == input)
        {
            return;
        }

        if (true == input.ButtonDown(GFCInput.ButtonType.PadUp))
        {
            DoOnDpadUpPressed();
        }

        if (true == input.ButtonDown(GFCInput.ButtonType.PadDown))
        {
            DoOnDpadDownPressed();
        }

        if (true == input.ButtonDown(GFCInput.ButtonType.A))
        {
            DoOnAButtonPressed();
        }

        if (true == input.ButtonDown(GFCInput.ButtonType.B))
        {
            DoOnBButtonPressed();
        }

        if (true == input.ButtonDown(GFCInput.ButtonType.X))
        {
            DoOnXButtonPressed();
        }

        if (true == input.ButtonDown(GFCInput.ButtonType.Y))
        {
            DoOnYButtonPressed();
        }

        if (true == input.ButtonDown(GFCInput.ButtonType.L1))
        {
            DoOnLeftShoulderPressed();
        }

        if (true == input.ButtonDown(GFCInput.ButtonType.R1))
        {
            DoOnRightShoulderPressed();
        }

        if (true == input.ButtonDown(GFCInput.ButtonType.L2))
        {
            DoOnLeftTriggerPressed();
        }

        if (true == input.ButtonDown(GFCInput.ButtonType.R2))
        {
            DoOnRightTriggerPressed();
        }
    }

    protected virtual void DoOnDpadUpPressed() { }
    protected virtual void DoOnDpadDownPressed() { }
    protected virtual void DoOnAButtonPressed() { }
    protected virtual void DoOnBButtonPressed() { }
    protected virtual void DoOnXButtonPressed() { }
    protected virtual void DoOnYButtonPressed() { }
    protected virtual void DoOnLeftShoulderPressed() { }
    protected virtual void DoOnRightShoulderPressed() { }
    protected virtual void DoOnLeftTriggerPressed() { }
    protected virtual void DoOnRightTriggerPressed() { }

    protected virtual async UniTask<bool> Init()
    {
        await UniTask.WaitUntil(() => CartridgeBase<DataTable>.isInstancing);
        m_dataTable = CartridgeBase<DataTable>.Instance;

        await UniTask.WaitUntil(() => m_dataTable.IsReady());

        return true;
    }

    protected virtual void ClearMemory()
    {
        m_dataTable = null;
    }
}

public abstract class DataTableViewerModuleGeneric<TClass, TID> : DataTableViewerModuleBase where TClass : DataTableScriptableObject where TID : Enum
{
    TClass m_table;
    TID m_eCurrentID;

    protected abstract TID NONE_ID { get; }

    public sealed override string TableName { get { return typeof(TClass).ToString(); } }

    protected TClass Table { get { return m_table; } }

    protected TID CurrentID { get { return m_eCurrentID; } set { m_eCurrentID = value; } }

    public sealed override bool IDIsValidTarget(int _nID)
    {
        return IDIsValidTarget((TID)(object)_nID);
    }

    protected virtual bool IDIsValidTarget(TID _eID) { return true; }

    protected override async UniTask<bool> Init()
    {
        await base.Init();

        m_table = DataTable.GetTable<TClass>();
        m_eCurrentID = NONE_ID;

        return true;
    }

    protected override void ClearMemory()
    {
        m_table = null;

        base.ClearMemory();
    }
}
#endif // UNITY_EDITOR || ENABLE_DEBUG
