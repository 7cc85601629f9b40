/*
 * Button-group panel whose buttons are placed in the scene in a fixed number. After the base
 * creation, AutoSetup fits the array to ExpectedButtonCount and fills any unset default, top and
 * bottom selectables. Buttons past UsableButtonCount are hidden, and vertical wrapping navigation
 * links only the usable ones.
 */
using UnityEngine;

//--------------------------------------------------------------------------------

/** 配置済みボタン制のUXButtonGroupを運ぶUXButtonGroupPanelの抽象カスタムクラス */
public abstract class UXFixedButtonGroupPanel : UXButtonGroupPanel
{
    //--------------------------------------------------------------------------------

    protected abstract int ExpectedButtonCount { get; }

    /** ボタングループを無効にしつつ、ナビの末端は一番上と下だと見做され続けさせる */
    protected virtual int UsableButtonCount { get { return ExpectedButtonCount; } }

    //--------------------------------------------------------------------------------

    /** ボタングループにシーンで設定された値を変更させずに、コード上で整合性を保つための初期化を行う */
    private void AutoSetup()
    {
        GetButtonGroupReferences();
        // A length mismatch resizes the array to the expected size, which keeps
        // the buttons set in the scene.
        if (ButtonArray == null) ButtonArray = new UXEventButton[ExpectedButtonCount];
        else if (ExpectedButtonCount != ButtonArray.Length)
        {
            UXEventButton[] buttons = ButtonArray;
            System.Array.Resize(ref buttons, ExpectedButtonCount);
            ButtonArray = buttons;
        }

        // @note 実質privateだが、このクラスの責任範囲だと判断したので
        if (ButtonArray != null && 0 < ButtonArray.Length)
        {
            // Only unset fields are filled. The bottom is the last usable button, so with five
            // expected and three usable buttons it is ButtonArray[2].
            if (null == m_defaultFirstSelectable) m_defaultFirstSelectable = ButtonArray[0];
            if (null == m_topSelectable) m_topSelectable = ButtonArray[0];
            if (null == m_bottomSelectable) m_bottomSelectable = ButtonArray[UsableButtonCount - 1];
        }
    }

    protected override void OnCreate()
    {
        base.OnCreate();
        AutoSetup();

        // @note 拡張ボタンがあれば、そのボタンが表示されないUI配置にする
        if(UsableButtonCount != ExpectedButtonCount)
        {
            // ButtonCount is the length the group captured when it was created in base.OnCreate,
            // before AutoSetup could resize the array.
            for(int i = UsableButtonCount; i < ButtonCount; i++)
            {
                if (ButtonArray[i] != null) ButtonArray[i].IsGOActive = false;
            }
        }

        ButtonGroup.ReinitNavigation(UsableButtonCount, AppConsts.General.eAxis.Y, true);
    }

    public override bool AllowInput
    {
        set
        {
            base.AllowInput = value;
            // The null-conditional skips the buttons while the group reference is not set.
            ButtonGroup?.SetChildenEnableInteraction(value);
        }
    }
}
