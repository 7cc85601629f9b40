/*
 * A TextMeshPro wrapper that builds every string in one reusable ZString builder and then pushes
 * it into the text component. The usual pattern is to clear the builder, append literal or
 * formatted content, then fill the text. The fill step may first turn line breaks into spaces when
 * enhanced legibility is active for English. Reference caching grabs the text component and, when
 * the platform asks for enhanced legibility, applies auto sizing or a minimum font size and an
 * optional light colour. The builder is created in OnCreate, and this class defers Create, so a
 * caller must run Create before any setter.
 */
using Cysharp.Text;
using System;
using TMPro;
using UnityEngine;
using App;


/// <summary>
/// Utility for text setup, simplifying the similar process and syntax that would otherwise
/// be repeated over and over.
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public class UXFormattedText : UXFormattedComponent
{
    /*===========================================================================================*/
    #region Fields, Properties & Events

    /*-------------------------------------------------------------------------------------------*/
    #region Fields TMPro Caching

    public TextMeshProUGUI Text => m_text;
    [SerializeField]
    private TextMeshProUGUI m_text = default;

    /// <summary>
    /// When legibility mode is on, true switches the text to auto sizing between the min and max
    /// below; false only raises the minimum size, to the min value.
    /// </summary>
    [SerializeField]
    private bool m_enhancedLegibilityFontAutoSize = default;
    [SerializeField]
    private int m_enhancedLegibilityConstrainMinimumFontSize = 24;
    [SerializeField]
    private int m_enhancedLegibilityConstrainMaximumFontSize = 28;

    [SerializeField]
    private bool m_constrainToEnhancedLegibilityLightColor = default;

    protected const char c_cRemoveLineReturnsTarget = '\n';
    protected const char c_cRemoveLineReturnsReplacement = ' ';
    [SerializeField]
    private bool m_enhancedLegibilityRemoveLineReturns = default;
    /// <summary>
    /// True only when the flag is set, the platform's legibility option is on and the active
    /// language is English; all three must hold.
    /// </summary>
    protected bool IsEnhancedLegibilityRemoveLineReturnsActive
    {
        get
        {
            if ( !m_enhancedLegibilityRemoveLineReturns )
                return false;
            if ( !App.Core.PlatformSpecificGF.Instance.GenericManager.EnhanceTextLegibility )
                return false;
            if ( App.Core.GameManager.Instance.ActiveLanguage != AppConsts.Options.Language.English )
                return false;

            return true;
        }
    }

    /// <summary>
    /// One shared builder per instance; each Set or InlineSizeString call clears it, so its
    /// contents last only until the next such call.
    /// </summary>
    private Utf16ValueStringBuilder m_workStringBuilder;

    #endregion Fields TMPro Caching

    /*-------------------------------------------------------------------------------------------*/

    #endregion // Fields, Properties & Events

    /*===========================================================================================*/
    #region ClassMethods & InstanceMethods

    /***********************************************/
    /* Low-level text setup
    /***********************************************/

    protected void ClearStringBuilder()
    {
        m_workStringBuilder.Clear();
    }

    protected void FillTextFromStringBuilder()
    {
        if ( IsEnhancedLegibilityRemoveLineReturnsActive )
            m_workStringBuilder.Replace(c_cRemoveLineReturnsTarget, c_cRemoveLineReturnsReplacement);
        m_text.FillFromStringBuilder(m_workStringBuilder);
    }

    /***********************************************/
    /* Fill Setup
    /***********************************************/

    public void SetTextBasic(string _sText)
    {
        // Set methods always start from an empty builder, while the Append methods add to whatever
        // is already in it.
        ClearStringBuilder();
        
        m_workStringBuilder.Append(_sText);

        FillTextFromStringBuilder();
    }

    public void SetTextFormatted<T1>(string _sFormat, T1 _arg1)
    {
        ClearStringBuilder();

        AppendTextFormatted(_sFormat, _arg1);

        FillTextFromStringBuilder();
    }

    /// <summary>
    /// Lets a caller build longer text in steps: ClearStringBuilder, several appends, then
    /// FillTextFromStringBuilder.
    /// </summary>
    public void AppendTextFormatted<T1>(string _sFormat, T1 _arg1)
    {
        m_workStringBuilder.AppendFormat(_sFormat, _arg1);
    }

    public void SetTextFormatted<T1, T2>(string _sFormat, T1 _arg1, T2 _arg2)
    {
        ClearStringBuilder();

        AppendTextFormatted(_sFormat, _arg1, _arg2);
        
        FillTextFromStringBuilder();
    }

    public void AppendTextFormatted<T1, T2>(string _sFormat, T1 _arg1, T2 _arg2)
    {
        m_workStringBuilder.AppendFormat(_sFormat, _arg1, _arg2);
    }

    public void SetTextFormatted<T1, T2, T3>(string _sFormat, T1 _arg1, T2 _arg2, T3 _arg3)
    {
        ClearStringBuilder();

        AppendTextFormatted(_sFormat, _arg1, _arg2, _arg3);
        
        FillTextFromStringBuilder();
    }

    public void AppendTextFormatted<T1, T2, T3>(string _sFormat, T1 _arg1, T2 _arg2, T3 _arg3)
    {
        m_workStringBuilder.AppendFormat(_sFormat, _arg1, _arg2, _arg3);
    }

    public void SetTextFormatted<T1, T2, T3, T4>(string _sFormat, T1 _arg1, T2 _arg2, T3 _arg3, T4 _arg4)
    {
        ClearStringBuilder();

        AppendTextFormatted(_sFormat, _arg1, _arg2, _arg3, _arg4);
        
        FillTextFromStringBuilder();
    }

    public void AppendTextFormatted<T1, T2, T3, T4>(string _sFormat, T1 _arg1, T2 _arg2, T3 _arg3, T4 _arg4)
    {
        m_workStringBuilder.AppendFormat(_sFormat, _arg1, _arg2, _arg3, _arg4);
    }

    public void SetTextFormatted<T1, T2, T3, T4, T5>(string _sFormat, T1 _arg1, T2 _arg2, T3 _arg3, T4 _arg4, T5 _arg5)
    {
        ClearStringBuilder();

        AppendTextFormatted(_sFormat, _arg1, _arg2, _arg3, _arg4, _arg5);
        
        FillTextFromStringBuilder();
    }

    public void AppendTextFormatted<T1, T2, T3, T4, T5>(string _sFormat, T1 _arg1, T2 _arg2, T3 _arg3, T4 _arg4, T5 _arg5)
    {
        m_workStringBuilder.AppendFormat(_sFormat, _arg1, _arg2, _arg3, _arg4, _arg5);
    }

    public void SetTextFormatted<T1, T2, T3, T4, T5, T6>(string _sFormat, T1 _arg1, T2 _arg2, T3 _arg3, T4 _arg4, T5 _arg5, T6 _arg6)
    {
        ClearStringBuilder();

        AppendTextFormatted(_sFormat, _arg1, _arg2, _arg3, _arg4, _arg5, _arg6);
        
        FillTextFromStringBuilder();
    }

    public void AppendTextFormatted<T1, T2, T3, T4, T5, T6>(string _sFormat, T1 _arg1, T2 _arg2, T3 _arg3, T4 _arg4, T5 _arg5, T6 _arg6)
    {
        m_workStringBuilder.AppendFormat(_sFormat, _arg1, _arg2, _arg3, _arg4, _arg5, _arg6);
    }

    public void SetTextFormatted<T1, T2, T3, T4, T5, T6, T7>(string _sFormat, T1 _arg1, T2 _arg2, T3 _arg3, T4 _arg4, T5 _arg5, T6 _arg6, T7 _arg7)
    {
        ClearStringBuilder();

        AppendTextFormatted(_sFormat, _arg1, _arg2, _arg3, _arg4, _arg5, _arg6, _arg7);

        FillTextFromStringBuilder();
    }

    public void AppendTextFormatted<T1, T2, T3, T4, T5, T6, T7>(string _sFormat, T1 _arg1, T2 _arg2, T3 _arg3, T4 _arg4, T5 _arg5, T6 _arg6, T7 _arg7)
    {
        m_workStringBuilder.AppendFormat(_sFormat, _arg1, _arg2, _arg3, _arg4, _arg5, _arg6, _arg7);
    }

    public void SetTextUnformattedInt(int _nInt)
    {
        // For example, 42 is shown as "42".
        SetTextFormatted("{0}", _nInt);
    }

    public void SetTimeDurationFormatted<T1>(string _sFormat, T1 _arg1, float _fTimeSecs, UXTextFormatUtility.eDurationFormat _eFormat, UXTextFormatUtility.eDurationContent _eDurationContent = UXTextFormatUtility.eDurationContent.Value)
    {
        // The duration is written into the shared builder and copied out as a string, because
        // SetTextFormatted clears the builder before it formats.
        UXTextFormatUtility.DurationToFormattedText(ref m_workStringBuilder, _fTimeSecs, _eFormat, _eDurationContent);
        string sTime = m_workStringBuilder.ToString();

        // The formatted time goes in as argument {1} after _arg1.
        SetTextFormatted(_sFormat, _arg1, sTime);
    }

    public void SetTimeDuration(float _fTimeSecs, UXTextFormatUtility.eDurationFormat _eFormat, UXTextFormatUtility.eDurationContent _eDurationContent = UXTextFormatUtility.eDurationContent.Value)
    {
        // The text shown is whatever the builder holds after the duration is written, passed
        // through the same line-return handling as the other setters.
        UXTextFormatUtility.DurationToFormattedText(ref m_workStringBuilder, _fTimeSecs, _eFormat, _eDurationContent);

        FillTextFromStringBuilder();
    }
    
    public void SetDateFormatted(DateTime _dateTime)
    {
        var dateRosterId = App.Core.PlatformSpecificGF.Instance.GenericManager.ActiveDateFormatTemplate;
        // The localized template receives year, month, day, hour and minute as arguments {0} to
        // {4}, so the template decides the order and which parts are shown.
        SetTextFormatted(dateRosterId.GetLocalizedText(), _dateTime.Year, _dateTime.Month, _dateTime.Day, _dateTime.Hour, _dateTime.Minute);
    }

    /***********************************************/
    /* Special Setup - Enhanced Legibility
    /***********************************************/

    public void ConstrainFontSizeToEnhancedLegibilityMinimum()
    {
        m_text.ConstrainFontSizeToEnhancedLegibilityMinimum();
    }

    public void ConstrainMinimumFontSize(int _nMinimumFontSize)
    {
        m_text.ConstrainMinimumFontSize(_nMinimumFontSize);
    }

    public void ConstrainToEnhancedLegibilityLightColor()
    {
        m_text.ConstrainToEnhancedLegibilityLightColor();
    }

    /***********************************************/
    /* Special Setup - Transition colors
    /***********************************************/

    private static readonly string s_sTransitionColorHex = "00FFFF";

    public void SetTransitionTextFormatted<T1, T2>(T1 _arg1, T2 _arg2)
    {
        // For example, arguments 10 and 12 give "10 <sprite index=224> <color=#00FFFF>12</color>",
        // with the second value coloured.
        SetTextFormatted("{0} <sprite index=224> <color=#{2}>{1}</color>", _arg1, _arg2, s_sTransitionColorHex);
    }

    public void SetTransitionTextFormattedWithCurrentTemplate<T1, T2>(string _sCurrentTemplate, T1 _arg1, T2 _arg2)
    {
        ClearStringBuilder();
        
        // The current part is formatted first and copied out, since SetTransitionTextFormatted
        // reuses and clears the same builder.
        AppendTextFormatted(_sCurrentTemplate, _arg1);
        string sCurrentTemplate = m_workStringBuilder.ToString();

        SetTransitionTextFormatted(sCurrentTemplate, _arg2);
    }
    
    public void SetIndependentPostTransitionTextFormatted<T1>(T1 _arg1)
    {
        SetTextFormatted("<color=#{1}>{0}</color>", _arg1, s_sTransitionColorHex);
    }

    /***********************************************/
    /* Special Formatting
    /***********************************************/

    private static readonly string s_sInlineSizeTemplate = "<size={0}px>";

    /// <summary>
    /// Returns a string instead of filling the text, but it still clears the shared builder, so
    /// calling it while building text discards that text.
    /// </summary>
    protected string InlineSizeString(string _sString, int _nSize, bool _bPreAppend = true)
    {
        ClearStringBuilder();

        if ( _bPreAppend )
        {
            // For example, ("abc", 30) gives "<size=30px>abc"; with _bPreAppend false it gives
            // "abc<size=30px>".
            m_workStringBuilder.AppendFormat(s_sInlineSizeTemplate, _nSize);
            m_workStringBuilder.Append(_sString);
        }
        else
        {
            m_workStringBuilder.Append(_sString);
            m_workStringBuilder.AppendFormat(s_sInlineSizeTemplate, _nSize);
        }

        return m_workStringBuilder.ToString();
    }

    /***********************************************/
    /* BaseLifeCycleRensarenUIComponentFormatted Implementation
    /***********************************************/

    protected override void OnCacheReferences()
    {
        base.OnCacheReferences();

        // A serialized reference wins; otherwise the required sibling TextMeshProUGUI is taken.
        if ( null == m_text )
            m_text = GetComponent<TextMeshProUGUI>();

        // Apply Enhanced Legibility at startup time
        if ( !App.Core.PlatformSpecificGF.isInstancing || null == App.Core.PlatformSpecificGF.Instance?.GenericManager )
        {
            Debug.LogWarning("" + gameObject.name + " with UXFormattedText is calling OnCacheReferences before GenericManager is available to determine EnhanceTextLegibility! Ignoring EnhanceTextLegibility...");
            return;
        }
        if ( App.Core.PlatformSpecificGF.Instance.GenericManager.EnhanceTextLegibility )
        {
            if ( m_enhancedLegibilityFontAutoSize )
            {
                m_text.enableAutoSizing = true;
                m_text.fontSizeMin = m_enhancedLegibilityConstrainMinimumFontSize;
                m_text.fontSizeMax = m_enhancedLegibilityConstrainMaximumFontSize;
            }
            else
            {
                m_text.ConstrainMinimumFontSize(m_enhancedLegibilityConstrainMinimumFontSize);
            }

            if ( m_constrainToEnhancedLegibilityLightColor )
                m_text.ConstrainToEnhancedLegibilityLightColor();
        }
    }

    #endregion // ClassMethods & InstanceMethods

    /*===========================================================================================*/
    #region BaseLifeCycleRensarenElementFormatted Implementation

    protected override bool RunCreateOnAwake => false;

    protected override void OnCreate()
    {
        base.OnCreate();

        m_workStringBuilder = ZString.CreateStringBuilder();
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        if ( 0 < m_workStringBuilder.Length )
            m_workStringBuilder.Dispose();
        // Drops the text reference, so any setter called after disposal has no component to fill.
        m_text = null;
    }

    #endregion // BaseLifeCycleRensarenElementFormatted Implementation
}
