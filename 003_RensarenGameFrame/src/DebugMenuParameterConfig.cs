/*
 * Builds a numeric-tuning directory with a caption and a fractional slider (range 0 to 6, default
 * 2) whose callback stores the value that PhotoModeDistance returns.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Rensaren.GameFrame
{
    public static class DebugMenuParameterConfig
    {
        /// <summary>
        /// Stays 0 until the slider callback first runs.
        /// </summary>
        private static float m_photoModeDistance;
        public static float PhotoModeDistance { get { return m_photoModeDistance; } }

        public static void Create()
        {
            DebugMenu dbgMenu = GameFrame.GetDebugMenu();

            DebugMenuNodeDirectory parameterConfigDira = dbgMenu.CreateDirectory(dbgMenu.systemNode, "数値調整");
            dbgMenu.CreateText(parameterConfigDira, "キャラクターを非表示にする距離", 11, null, 23);
            dbgMenu.CreateSlider(parameterConfigDira, "撮影モード", 0.0f, 6.0f, 2.0f, false, (fValue) =>
            {
                m_photoModeDistance = fValue;
            });
        }
    }
}
