#if UNITY_EDITOR || ENABLE_DEBUG
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using Rensaren.Tool.DataTable;
using System;
using TMPro;
using UnityEngine;

public class DataTableViewerCommonController : MonoBehaviour
{
    DataTable m_dataTable;

    DataTableScriptableObject m_current;
    [SerializeField]
    TMP_Text m_Text;
    [SerializeField]
    TMP_Text m_TableName;
    [SerializeField]
    TMP_Text m_IDIndexText;
    [SerializeField]
    TMP_Text m_IDText;
    [SerializeField]
    DataTableViewerModuleBase m_module;
    DataTableViewerModuleBase Module { get { return m_module; } }
    string TableName { get { return Module.TableName; } }

    bool m_bIsInit;

    int[] m_validIndexArray;

    int m_nArrayIndex;
    int m_nArrayCount;

    int m_nPreviousArrayIndex;

    int m_nIDCount;

    async void Start()
    {
        enabled = false;

        await GameFrame.AllReadyWaitTask().WithCancellation(GameFrame.appCancelToken);
        m_dataTable = GameFrame.GetCartridge<DataTable>();

        await Module.RequestInit(this);

        FindTable();

        RebuildTableContent();
        enabled = true;

        m_bIsInit = true;
    }

    void Update()
    {
        if (false == m_bIsInit)
        {
            return;
        }

        GFCInput input = CartridgeBase<GFCInput>.Instance;
        if (null == input)
        {
            return;
        }

        if (input.ButtonDown(GFCInput.ButtonType.PadLeft))
        {
            OnIDPrevious();
            return;
        }

        if (input.ButtonDown(GFCInput.ButtonType.PadRight))
        {
            OnIDNext();
            return;
        }
    }

    void RebuildTableContent()
    {
        m_nPreviousArrayIndex = 0;
        m_nArrayIndex = 0;

        GenerateValidIndexArray();
        UpdateTableDataText();
        UpdateIndex();
    }

    public void RequestRebuildTableContent()
    {
        RebuildTableContent();
    }

    void GenerateValidIndexArray()
    {
        var nCount = 0;
        for (var nIter = 0; nIter < IDCount; ++nIter)
        {
            var nID = m_current.GetKeyFromIndex(nIter);
            if (false == Module.IDIsValidTarget(nID))
            {
                continue;
            }

            ++nCount;
        }

        m_validIndexArray = new int[nCount];

        m_nArrayCount = nCount;

        nCount = 0;
        for (var nIter = 0; nIter < IDCount; ++nIter)
        {
            var nID = m_current.GetKeyFromIndex(nIter);
            if (false == Module.IDIsValidTarget(nID))
            {
                continue;
            }

            m_validIndexArray[nCount] = nIter;
            ++nCount;
        }
    }

    int ArrayIndex
    {
        get
        {
            return m_nArrayIndex;
        }
        set
        {
            m_nPreviousArrayIndex = m_nArrayIndex;
            m_nArrayIndex = value;
        }
    }
    int ArrayCount { get { return m_nArrayCount; } }
    public int PreviousIDIndex { get { return m_validIndexArray[m_nPreviousArrayIndex]; } }
    int IDIndex { get { return m_validIndexArray[m_nArrayIndex]; } }
    int IDCount { get { return m_nIDCount; } }

    bool FindTable()
    {
        // The module names its table by type; the DataTable cartridge holds the loaded tables by type.
        var tableType = typeof(DataTable).Assembly.GetType(TableName);
        m_current = (null == tableType) ? null : (DataTableScriptableObject)typeof(DataTable).GetMethod(nameof(DataTable.GetTable)).MakeGenericMethod(tableType).Invoke(m_dataTable, null);
        m_nIDCount = (null == m_current) ? 0 : m_current.GetDataCount();
        m_TableName.text = TableName;
        return null != m_current;
    }

    void UpdateTableDataText()
    {
        if (0 == ArrayCount)
        {
            return;
        }

        m_Text.text = Module.ModifyToString(m_current.GetDataFromIndex(IDIndex).ToString());
    }

    void UpdateIndex()
    {
        if (0 == ArrayCount)
        {
            return;
        }

        UpdateIndexText();
        Module.OnUpdateSelectedIndex(IDIndex);
    }

    void UpdateIndexText()
    {
        m_IDIndexText.text = string.Format(
            "{0:000}_[{1:000}/{2:000}]",
            IDIndex,
            ArrayIndex,
            ArrayCount - 1
        );

        m_IDText.text = string.Concat(
            m_current.GetKeyStringFromIndex(IDIndex),
            "\n",
            m_current.GetKeyFromIndex(IDIndex)
        );
    }

    public void OnIDPrevious()
    {
        if (false == enabled)
        {
            return;
        }

        if (ArrayIndex - 1 < 0)
        {
            ArrayIndex = ArrayCount - 1;
        }
        else
        {
            ArrayIndex = ArrayIndex - 1;
        }

        UpdateIndex();
        UpdateTableDataText();
    }

    public void OnIDNext()
    {
        if (false == enabled)
        {
            return;
        }

        if (ArrayIndex + 1 >= ArrayCount)
        {
            ArrayIndex = 0;
        }
        else
        {
            ArrayIndex = ArrayIndex + 1;
        }

        UpdateIndex();
        UpdateTableDataText();
    }

    void OnDestroy()
    {
        m_validIndexArray = null;

        m_module = null;

        m_Text = null;
        m_TableName = null;
        m_IDIndexText = null;
        m_IDText = null;

        m_dataTable = null;
        m_current = null;
    }
}
#endif // UNITY_EDITOR || ENABLE_DEBUG
