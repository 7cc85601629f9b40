/*
 * A button paired with a text label, used as an element of a serializable CloneList. OnCreate
 * creates both serialized children. ClearMemory disposes and nulls them and is reached from
 * RequestClearMemory or DoDispose; its null checks make a second call a no-op. Init and ResetClone
 * do nothing here.
 */
using System;
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// テキスト編集つきボタン追加用
/// </summary>
[Serializable]
public class UXTextButtonCloneList : CloneList<UXTextButton>
{
}

/// <summary>
/// テキスト編集つきボタン
/// </summary>
public sealed class UXTextButton : UXFormattedComponent, ICloneListElement
{
    private int m_nIndex;
    /// <summary>
    /// The index is stored as given; this class never reads it itself.
    /// </summary>
    public int Index
    {
        get
        {
            return m_nIndex;
        }
        set
        {
            m_nIndex = value;
        }
    }

    public void Init()
    {
    }

    public void ResetClone()
    {
    }

    public void RequestClearMemory()
    {
        ClearMemory();
    }

    [SerializeField]
    private UXEventButton m_button;

    /// <summary>
    /// ボタンの参照
    /// </summary>
    public UXEventButton Button
    {
        get { return m_button; }
    }

    [SerializeField]
    private UXFormattedText m_text;

    /// <summary>
    /// テキストの参照
    /// </summary>
    public UXFormattedText Text
    {
        get { return m_text; }
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        // Both serialized references must be set, because they are created without null checks.
        m_button.Create();
        m_text.Create();
    }

    protected override void DoDispose()
    {
        ClearMemory();

        base.DoDispose();
    }

    private void ClearMemory()
    {
        if (null != m_text)
        {
            m_text.Dispose();
            m_text = null;
        }

        if (null != m_button)
        {
            m_button.Dispose();
            m_button = null;
        }
    }
}
