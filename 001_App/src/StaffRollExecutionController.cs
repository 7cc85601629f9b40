using System;
using System.Collections.Generic;
using App;
using TMPro;
using UnityEngine;

/// <summary>
/// Runs a staff roll script as scrolling credits: each TXT line enters at the bottom of the view with
/// the position, size and colour set before it, and rises across the view in CREDIT_DURATION seconds.
/// Once the script has run and the last line has left the view, the scene is asked to advance.
/// </summary>
public sealed class StaffRollExecutionController : ScriptExecutionController<StaffRollTable, StaffRollCommand>
{
    [SerializeField] private RectTransform m_scrollViewport;
    [SerializeField] private TextMeshProUGUI m_creditTemplate;

    public float CreditDuration { get; set; } = 10.0f;
    public float TextPositionX { get; set; }
    public float TextSize { get; set; } = 36.0f;
    public Color TextColor { get; set; } = Color.white;

    private sealed class Credit
    {
        public TextMeshProUGUI text;
        public float elapsed;
    }

    private readonly List<Credit> m_creditList = new List<Credit>();

    /// <summary>The TXT_WAIT the script is held on, counted down each step.</summary>
    public StaffRollCommand RunningWait { get; set; }
    private bool m_bIsScriptComplete;

    protected override void OnCreate()
    {
        base.OnCreate();
        m_creditTemplate.gameObject.SetActive(false);

        var commandList = new List<StaffRollCommand>(ExecuteScriptTable.RowCount);
        for (int i = 0; i < ExecuteScriptTable.RowCount; i++)
        {
            var command = StaffRollCommand.Create(this, ExecuteScriptTable.GetRow(i));
            if (null == command || !command.CompilationSucceeded)
            {
                Debug.LogError($"Staff roll row {i} failed to compile; the staff roll does not run.");
                return;
            }
            commandList.Add(command);
        }

        ScriptCommandUtils.InitializeCommandList(commandList);
        CreateCommandList(commandList);
    }

    public void StartCredit(string _sText)
    {
        var text = Instantiate(m_creditTemplate, m_scrollViewport, false);
        text.gameObject.SetActive(true);
        text.text = _sText;
        text.fontSize = TextSize;
        text.color = TextColor;
        text.rectTransform.anchoredPosition = new Vector2(TextPositionX, -ViewHeight);
        m_creditList.Add(new Credit { text = text });
    }

    private float ViewHeight => m_scrollViewport.rect.height;

    protected override Action<float> UpdateAction => OnUpdate;

    private void OnUpdate(float _fDeltaTime)
    {
        RunningWait?.AdvanceWait(_fDeltaTime);

        float fTravel = ViewHeight + TextSize;
        for (int i = m_creditList.Count - 1; i >= 0; i--)
        {
            var credit = m_creditList[i];
            credit.elapsed += _fDeltaTime;
            float t = CreditDuration > 0.0f ? credit.elapsed / CreditDuration : 1.0f;
            credit.text.rectTransform.anchoredPosition = new Vector2(credit.text.rectTransform.anchoredPosition.x, -ViewHeight + fTravel * t);
            if (t >= 1.0f)
            {
                Destroy(credit.text.gameObject);
                m_creditList.RemoveAt(i);
            }
        }

        if (m_bIsScriptComplete && 0 == m_creditList.Count)
        {
            RequestAdvanceChapter();
        }
    }

    protected override void DoOnScriptExecutionComplete()
    {
        m_bIsScriptComplete = true;
    }

    protected override void DoDispose()
    {
        foreach (var credit in m_creditList) { if (null != credit.text) { Destroy(credit.text.gameObject); } }
        m_creditList.Clear();
        base.DoDispose();
    }
}
