/*
 * Extends the fixed button-group panel with a second array that holds each button cast to
 * UXMutableButton, with null where a button is not one. The array is built after the base setup
 * and is followed by the CreateTopStructure hook. OnUnimplementedDummy shows an alert and, when
 * the alert is answered, returns selection to the button that was selected.
 */
using System;

//--------------------------------------------------------------------------------

public abstract class UXMutableButtonGroupPanel : UXFixedButtonGroupPanel
{
    protected UXMutableButton[] m_mutableButtonArray = null;

    //--------------------------------------------------------------------------------

    protected virtual void CreateTopStructure() { }

    protected void OnUnimplementedDummy()
    {
        // The index is captured before the alert, so the callback ends the press-animation wait
        // and reselects that button.
        int nSelectedIdx = ButtonGroup.CalcSelectedIndex();
        Rensaren.GameFrame.CartridgeBase<App.Core.PersistentUIControllerGF>.Instance.PersistentUIController.ShowAlert("未実装", "OK", new Action<object>(dialogSelectIdx => ReturnFromPressAnimationAndHijack(nSelectedIdx)), 0f, UXBaseDialog.ePopUpSound.PopUp, null);
    }

    protected override void OnCreate()
    {
        base.OnCreate();
        m_mutableButtonArray = new UXMutableButton[ButtonCount];
        {
            UXMutableButton mutableButton;
            for (int i = 0; i < ButtonCount; i++)
            {
                mutableButton = ButtonArray[i] as UXMutableButton;
                m_mutableButtonArray[i] = mutableButton;
            }
        }
        CreateTopStructure();
    }
    
    protected override void DoDispose()
    {
        base.DoDispose();
        if (m_mutableButtonArray != null)
        {
            for(int i = 0; i < m_mutableButtonArray.Length; i++)
            {
                m_mutableButtonArray[i] = null;
            }
            m_mutableButtonArray = null;
        }
    }
}
