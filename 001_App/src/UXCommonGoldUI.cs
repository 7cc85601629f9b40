/*
 * Shows the player's money with group separators and refreshes it whenever the GameManager raises
 * MoneyChangedEvent. UpdateGoldValue can also be called directly, as the result screen does after
 * moving earnings into Money.
 */
using UnityEngine;
using App.Core;
using Cysharp.Threading.Tasks;

/// <summary>
/// 画面上に表示されている所持金をコントロールするUI
/// </summary>
public class UXCommonGoldUI : UXFormattedComponent
{
    [Tooltip("金額表示用テキスト")]
    [SerializeField]
    private UXFormattedText m_numberText;

    private const string FORMAT = "{0:#,0}";


    // GameManagerへの参照
    App.Core.GameManager m_gameManager;

    public void Create(App.Core.GameManager _gameManager)
    {
        Create();

        this.m_gameManager = _gameManager;

        m_numberText.Create();
        m_numberText.SetTextFormatted(FORMAT, _gameManager.Money);

        // 値の変更通知
        m_gameManager.MoneyChangedEvent.AddListener(OnMissionGoldAdded);
    }

    public void UpdateGoldValue()
    {
        // Always re-reads Money rather than using the event's argument.
        m_numberText.SetTextFormatted(FORMAT, m_gameManager?.Money);
    }

    /// <summary>
    /// ミッション内での入手金額の変動を反映する
    /// </summary>
    /// <param name="_nMissionGold"></param>
    private void OnMissionGoldAdded(int _nMissionGold)
    {
        // 通知に応じて所持金表示を変更
        UpdateGoldValue();
    }

    protected override void DoDispose()
    {
        // Unsubscribes before the base dispose so that later money changes no longer reach this
        // component.
        m_gameManager?.MoneyChangedEvent?.RemoveListener(OnMissionGoldAdded);

        base.DoDispose();
        m_numberText?.Dispose();

        m_numberText = null;
    }
}
