using UnityEngine;

namespace Rensaren.GameFrame.Cartridge
{
    /// <summary>
    /// The time-taking methods share one rule: onFinish runs after the fade ends, and
    /// isTimeUnscaled picks unscaled time so the fade still runs while the game is paused.
    /// </summary>
    public interface IFader
    {
        void FadeColor(float _time, Color _targetColor, System.Action _onFinish = null, bool _isTimeUnscaled = false);
        void FadeInBlack(float time, System.Action onFinish = null, bool isTimeUnscaled = false);
        void FadeInWhite(float time, System.Action onFinish = null, bool isTimeUnscaled = false);
        void FadeOutBlack(float time, System.Action onFinish = null, bool isTimeUnscaled = false);
        void FadeOutWhite(float time, System.Action onFinish = null, bool isTimeUnscaled = false);
        /// <summary>
        /// The WithReset variants first end any fade in progress and set the filler to the start
        /// of the fade (opaque for a fade in, clear for a fade out) in the fade's colour.
        /// </summary>
        void FadeInBlackWithReset(float time, System.Action onFinish = null, bool isTimeUnscaled = false);
        void FadeInWhiteWithReset(float time, System.Action onFinish = null, bool isTimeUnscaled = false);
        void FadeOutBlackWithReset(float time, System.Action onFinish = null, bool isTimeUnscaled = false);
        void FadeOutWhiteWithReset(float time, System.Action onFinish = null, bool isTimeUnscaled = false);
        void FadeFromExecuter(Fader.FadeExecuterBase executer, System.Action _onFinish = null);
        bool IsFadeExec();
        /// <summary>
        /// Ends any fade in progress at once rather than letting it run out its time.
        /// </summary>
        void FadeForceFinish();

        Color FillerColor { get; set; }
        bool IsFillerActive { get; set; }
    }
}
