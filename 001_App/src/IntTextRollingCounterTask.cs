/*
 * Shows the rolling counter value in a TextMeshPro text. It formats the value into a reusable
 * ZString UTF-16 builder with a composite format whose argument 0 is the value, then fills the
 * text from the builder.
 */
using Cysharp.Text;
using TMPro;
using UnityEngine;

public class IntTextRollingCounterTask : RollingCounterTaskBase {
    TextMeshProUGUI m_text;

    const string c_sStandardTextFormat = "{0}";
    string m_sTextFormat = c_sStandardTextFormat;

    Utf16ValueStringBuilder m_workStringBuilder;

    protected override void DoOnRefreshCachedLerpValue (long _nValue) {
        // Cleared on every refresh so the builder holds only the latest value.
        m_workStringBuilder.Clear ();
        m_workStringBuilder.AppendFormat (
            m_sTextFormat,
            _nValue);
        m_text.FillFromStringBuilder (m_workStringBuilder);
    }

    public IntTextRollingCounterTask (TextMeshProUGUI _text, string _sTextFormat = c_sStandardTextFormat, float _fDuration = 1f) : base (_fDuration) {
        m_workStringBuilder = ZString.CreateStringBuilder ();

        m_text = _text;
        m_sTextFormat = _sTextFormat;
    }

    protected override void OnDispose () {
        base.OnDispose ();

        if (m_workStringBuilder.Length > 0)
            m_workStringBuilder.Dispose ();

        m_sTextFormat = null;
        m_text = null;
    }
}
