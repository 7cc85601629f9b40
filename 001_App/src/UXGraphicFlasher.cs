/*
 * Flashes a UI graphic in a repeating four-state DOTween cycle: wait at its natural colour, tween
 * toward the flash colour, hold, then tween back. Each tween's completion callback advances the
 * state index through LoopingIncrement, bounded by OutWait and Count, and starts the next tween,
 * so m_tweener holds the one live tween. OnCreate records the natural colour and starts the first
 * state. Durations, eases, flash colour and alpha-only mode come from a UXGraphicFlasherSetting
 * asset, and DoDispose kills the live tween, ending the chain.
 */
using DG.Tweening;

using UnityEngine;

public class UXGraphicFlasher : UXFormattedGraphic
{
    /// <summary>
    /// The values follow the cycle's order; Count is the bound passed to LoopingIncrement.
    /// </summary>
    private static class FlashState
    {
        /* 진입 */
        public const int OutWait = 0;
        public const int FlashIn = 1;

        /* 잔류 */
        public const int InWait = 2;

        /* 퇴장 */
        public const int FlashOut = 3;

        /* 검사 */
        public const int Count = 4;
    }

    /// <summary>
    /// The colour the graphic returns to in FlashOut, captured at creation.
    /// </summary>
    private Color m_cNaturalColor = Color.white;

    private Tweener m_tweener;

    [SerializeField]
    private UXGraphicFlasherSetting m_graphicFlasherSetting;

    /// <summary>
    /// Starts at 0, which is OutWait, so the first InitState begins with a wait.
    /// </summary>
    private int m_eFlashState;

    /// <summary>
    /// Tweened only to spend time: it starts at 0 and each wait tweens it to 0 again, so the tween
    /// acts as a pure timer for its duration.
    /// </summary>
    private float m_fWaitTime;

    #region 트윈 종료 시

    private void OnTweenComplete()
    {
        AdvanceState();
    }

    private void AdvanceState()
    {
        m_eFlashState = m_eFlashState.LoopingIncrement(FlashState.OutWait, FlashState.Count);

        InitState();
    }

    private void InitState()
    {
        switch (m_eFlashState)
        {
            case FlashState.OutWait:
                // Holds the natural colour for NaturalColorWaitDuration seconds.
                m_tweener = DOTween.To(() =>
                                       {
                                           return m_fWaitTime;
                                       }
                                     , (x) =>
                                       {
                                           m_fWaitTime = x;
                                       }
                                     , 0.0f
                                     , m_graphicFlasherSetting.NaturalColorWaitDuration
                                     );

                break;

            case FlashState.FlashIn:
            {
                // In alpha-only mode the target alpha is the natural alpha times the flash
                // colour's alpha: natural 1 and flash alpha 0 fade to fully transparent. Otherwise
                // the whole colour, alpha included, tweens to FlashColor.
                if (m_graphicFlasherSetting.AlphaOnly)
                {
                    // ReSharper disable once PossibleNullReferenceException
                    m_tweener = DOTween.To(() =>
                                           {
                                               return Alpha;
                                           }
                                         , (x) =>
                                           {
                                               Alpha = x;
                                           }
                                         , m_cNaturalColor.a * m_graphicFlasherSetting.FlashColor.a
                                         , m_graphicFlasherSetting.FlashInDuration
                                         );
                }
                else
                {
                    // ReSharper disable once PossibleNullReferenceException
                    m_tweener = DOTween.To(() =>
                                           {
                                               return Color;
                                           }
                                         , (x) =>
                                           {
                                               Color = x;
                                           }
                                         , m_graphicFlasherSetting.FlashColor
                                         , m_graphicFlasherSetting.FlashInDuration
                                         );
                }
                // The ease is applied after either branch has created the tween.
                m_tweener.SetEase(m_graphicFlasherSetting.FlashInEase);
                break;
            }

            case FlashState.InWait:
                // Holds the flash colour for FlashWaitDuration seconds.
                m_tweener = DOTween.To(() =>
                                       {
                                           return m_fWaitTime;
                                       }
                                     , (x) =>
                                       {
                                           m_fWaitTime = x;
                                       }
                                     , 0.0f
                                     , m_graphicFlasherSetting.FlashWaitDuration
                                     );
                break;

            case FlashState.FlashOut:
            {
                // Returns to the natural alpha only, or to the full natural colour, matching the
                // mode used in FlashIn.
                if (m_graphicFlasherSetting.AlphaOnly)
                {
                    // ReSharper disable once PossibleNullReferenceException
                    m_tweener = DOTween.To(() =>
                                           {
                                               return Alpha;
                                           }
                                         , (x) =>
                                           {
                                               Alpha = x;
                                           }
                                         , m_cNaturalColor.a
                                         , m_graphicFlasherSetting.FlashOutDuration
                                         );
                }
                else
                {
                    // ReSharper disable once PossibleNullReferenceException
                    m_tweener = DOTween.To(() =>
                                           {
                                               return Color;
                                           }
                                         , (x) =>
                                           {
                                               Color = x;
                                           }
                                         , m_cNaturalColor
                                         , m_graphicFlasherSetting.FlashOutDuration
                                         );
                }
                m_tweener.SetEase(m_graphicFlasherSetting.FlashOutEase);
                break;
            }
        }

        // Registered for every state, which is what keeps the cycle running after each tween ends.
        m_tweener.OnComplete(OnTweenComplete);
    }

    #endregion 트윈 종료 시

    #region 라이프사이클 콜백

    protected override void OnCreate()
    {
        base.OnCreate();

        // Read before the first tween changes the graphic; alpha is then replaced with the value
        // from GetAlpha.
        m_cNaturalColor = Graphic.color;
        // ReSharper disable once PossibleNullReferenceException
        m_cNaturalColor.a = Graphic.GetAlpha();

        InitState();
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        if (m_tweener != null)
        {
            // DOTween's Kill does not complete the tween by default, so OnTweenComplete no longer
            // fires and no further state starts.
            m_tweener.Kill();
            m_tweener = null;
        }

        m_graphicFlasherSetting = null;
    }

    #endregion 라이프사이클 콜백
}
