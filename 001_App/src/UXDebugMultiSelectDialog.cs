/*
 * Debug multi-choice dialog with up to eight stacked text buttons built from a clone list. Init
 * clones eight buttons once, moves each 80 units lower than the one before, and links their down
 * navigation into a loop. Each Show checks the option count, hides the unused buttons, narrows the
 * active array, stretches the gradation images and shifts the content so the stack stays centred,
 * then calls the base Show. The base gradation height comes from the first gradation as set in the
 * scene.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class UXDebugMultiSelectDialog : UXMultiSelectDialog
{
    public const int MaxButtonCount = 8;

    [SerializeField]
    private UXTextButtonCloneList m_textButtonList;
    
    private const float c_fButtonYOffset = 80f;

    [SerializeField]
    private RectTransform[] m_gradationArray;
    private float m_fBaseGradationHeight;

    protected override void Init()
    {
        m_textButtonList.Create(MaxButtonCount);

        {
            var vAnchorOriginal = Vector2.zero;

            Navigation nav;
            for (int i = 0; i < MaxButtonCount; ++i)
            {
                // Each clone is offset from its own anchored position, so button i ends i * 80
                // units below where it was placed.
                var button = m_textButtonList.CloneArray[i]; button.Init();

                var rectTransform = button.GetComponent<RectTransform>();
                vAnchorOriginal = rectTransform.anchoredPosition;
                vAnchorOriginal.y -= i * c_fButtonYOffset;
                rectTransform.anchoredPosition = vAnchorOriginal;

                nav = button.Button.navigation;
                // Index 7 is the last of the eight buttons, so pressing down there wraps to the
                // first button.
                nav.selectOnDown = (7 == i) ? m_textButtonList.CloneArray[0].Button : m_textButtonList.CloneArray[i + 1].Button;
                button.Button.navigation = nav;
            }
        }

        // All eight buttons start active until a Show narrows the set.
        m_activeTextButtonArray = m_textButtonList.CloneArray;

        // An empty gradation array leaves the base height at 0.
        if (0 != m_gradationArray.Length)
        {
            m_fBaseGradationHeight = m_gradationArray[0].sizeDelta.y;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (null != m_textButtonList)
        {
            m_textButtonList.RequestClearMemory();
            m_textButtonList = null;
        }
    }

    /// <summary>
    /// Accepts counts from 1 to MaxButtonCount. Zero or too many logs an error and returns false
    /// before any button or layout is changed.
    /// </summary>
    private bool ShowCommon(int _nContentLength)
    {
        if (0 == _nContentLength)
        {
            Debug.LogError("_nContentLength is zero!");

            return false;
        }

        if (_nContentLength > MaxButtonCount)
        {
            Debug.LogError(string.Format("_nContentLength: {0} exceeds limit of {1}!", _nContentLength, MaxButtonCount));

            return false;
        }

        m_textButtonList.DisableFromIndex(_nContentLength);

        // ReinitNavigation runs after the active array is narrowed to the first _nContentLength
        // clones.
        m_activeTextButtonArray = m_textButtonList.CloneArray.SubArray(0, _nContentLength);

        ReinitNavigation();

        // For 3 options the offset is 2 * 80 = 160, so each gradation becomes base height + 160
        // and the content moves up 80, half the added height.
        var fHeightOffset = (_nContentLength - 1) * c_fButtonYOffset;
        var fGradationHeight = m_fBaseGradationHeight + fHeightOffset;
        var vSizeDelta = Vector2.zero;
        foreach (var gradation in m_gradationArray)
        {
            vSizeDelta = gradation.sizeDelta;
            vSizeDelta.y = fGradationHeight;
            gradation.sizeDelta = vSizeDelta;
        }

        Content.SetLocalPositionY(.5f * fHeightOffset);

        return true;
    }

    /// <summary>
    /// 外部から表示を要求
    /// </summary>
    public async UniTask Show(char[] _cMessageContent, int _nInitSelectIdx = 0, System.Action<object> _onClosedCallback = null, params char[][] _cButtonContent)
    {
        // A null button array logs and returns without showing; ShowCommon's result is not checked
        // before the base Show.
        if (null == _cButtonContent)
        {
            Debug.LogError("_cButtonContent is null!");

            return;
        }

        ShowCommon(_cButtonContent.Length);

        await base.Show(_cMessageContent, _nInitSelectIdx, _onClosedCallback, _cButtonContent);
    }

    /// <summary>
    /// 外部から表示を要求
    /// </summary>
    public async UniTask Show(string _sMessageContent, int _nInitSelectIdx = 0, System.Action<object> _onClosedCallback = null, params string[] _sButtonContent)
    {
        if (null == _sButtonContent)
        {
            Debug.LogError("_sButtonContent is null!");

            return;
        }

        ShowCommon(_sButtonContent.Length);

        await base.Show(_sMessageContent, _nInitSelectIdx, _onClosedCallback, _sButtonContent);
    }
}
