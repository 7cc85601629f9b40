/*
 * Builds a sample directory in the debug menu, in editor builds only, that shows each node kind in
 * use. It covers nested directories, a button, static, fixed-size and live-updating text, an
 * on/off toggle, two- and three-choice toggles, and fractional and whole-number sliders. Every
 * callback is an empty lambda, so the nodes only show the layout and the calls that create them.
 */
using Rensaren.Core;
using TMPro;
using UnityEngine.Events;

namespace Rensaren.GameFrame
{
    /**
     * @brief	デバッグ出力とかデバッグメニューのサンプル
     */
    public static class DebugMenuSample
    {
        /// <summary>
        /// Conditional: calls to Log are compiled only when SAMPLE_DEBUGLOG_ON is defined.
        /// </summary>
        [System.Diagnostics.Conditional ("SAMPLE_DEBUGLOG_ON")]
        static void Log (string format)
        {
        }

        /// <summary>
        /// Conditional on UNITY_EDITOR, so calls to Create vanish from player builds and the sample
        /// menu appears only in the editor.
        /// </summary>
        [System.Diagnostics.Conditional ("UNITY_EDITOR")]
        public static void Create ()
        { 
            var SAMPLE_MENU = GameFrame.GetDebugMenu().CreateDirectory(GameFrame.GetDebugMenu().systemNode, "サンプル");

            //	ディレクトリ作成
            DebugMenuNodeBase d0;
            // d0 and d00 outlive the block below so the button and the first text can be placed
            // inside them later.
            DebugMenuNodeBase d00;
            {
                string[] dira_list = { "ディレクトリ1", "ディレクトリ2", "ディレクトリ3" };
                d0 = GameFrame.GetDebugMenu().CreateDirectory(SAMPLE_MENU, dira_list[0]);
                GameFrame.GetDebugMenu().CreateDirectory(SAMPLE_MENU, dira_list[1]);
                GameFrame.GetDebugMenu().CreateDirectory(SAMPLE_MENU, dira_list[2]);

                string[] dira_list_2 = { "ディレクトリ1-1", "ディレクトリ1-2"};
                d00 = GameFrame.GetDebugMenu().CreateDirectory(d0, dira_list_2[0]);
                GameFrame.GetDebugMenu().CreateDirectory(d0, dira_list_2[1]);

                // Adds a directory with the same title as d00 inside d00 itself, showing that one
                // title may appear at different depths.
                GameFrame.GetDebugMenu().CreateDirectory(d00, dira_list_2[0]);
            }

            //	ボタン作成
            {
                string[] button_title_list = { "ぼたん" };
                // Callbacks and arguments are parallel arrays indexed by the title loop, so each
                // must be at least as long as button_title_list.
                UnityAction<object>[] callbacks = { (object obj) => { } };
                object[] callback_arg = { null };
                for (var a = 0; a < button_title_list.Length; ++a)
                    GameFrame.GetDebugMenu().CreateButton(d0, button_title_list[a], callbacks[a], callback_arg[a]);
            }

            //	テキスト作成
            {
                string[] text_title_list = { "テキストテスト" };
                for (var a = 0; a < text_title_list.Length; ++a)
                    GameFrame.GetDebugMenu().CreateText(d00, text_title_list[a]);
            }

            {
                string[] text_title_list = { "テキスト\nデフォルトで\nベストフィット状態です\n" };
                for (var a = 0; a < text_title_list.Length; ++a)
                    GameFrame.GetDebugMenu().CreateText(SAMPLE_MENU, text_title_list[a]);
            }

            {
                // A font size is passed here, so this text keeps size 5 instead of fitting its
                // box.
                const int FONT_SIZE_X5 = 5;
                string[] text_title_list = { "テキスト\n大きさを固定できます\n5サイズ\n" };
                for (var a = 0; a < text_title_list.Length; ++a)
                    GameFrame.GetDebugMenu().CreateText(SAMPLE_MENU, text_title_list[a], FONT_SIZE_X5);
            }

            {
                const int FONT_SIZE_X5 = 5;
                // The updater rewrites the text with realtimeSinceStartup to two decimals; for
                // example, 12.3456 seconds shows as 更新テスト 12.35.
                GameFrame.GetDebugMenu().CreateText(SAMPLE_MENU, "", FONT_SIZE_X5, (t)=> { t.text = string.Format( "更新テスト {0:0.00}", UnityEngine.Time.realtimeSinceStartup);});
            }

            //	トグルスイッチ作成
            {
                string[] toggle_title_list = { "トグルスイッチ" };
                UnityAction<bool>[] toggle_callbacks = { (bool r) => { } };
                for (var a = 0; a < toggle_title_list.Length; ++a)
                    GameFrame.GetDebugMenu().CreateToggle(SAMPLE_MENU, toggle_title_list[a], toggle_callbacks[a], false);
            }

            {
                string[] toggle_title_list = { "トグル2選択" };
                string item_a = "item a";
                string item_b = "item b";
                UnityAction<int>[] toggle_callbacks = { (int r) => { } };
                for (var a = 0; a < toggle_title_list.Length; ++a)
                    GameFrame.GetDebugMenu().CreateToggle2(SAMPLE_MENU, toggle_title_list[a], item_a, item_b, toggle_callbacks[a], 0);
            }

            {
                string[] toggle_title_list = { "トグル3選択" };
                string item_a = "item a";
                string item_b = "item b";
                string item_c = "item c";
                UnityAction<int>[] toggle_callbacks = { (int r) => { } };
                for (var a = 0; a < toggle_title_list.Length; ++a)
                    GameFrame.GetDebugMenu().CreateToggle3(SAMPLE_MENU, toggle_title_list[a], item_a, item_b, item_c, toggle_callbacks[a], 0);
            }

            //	スライダー作成
            {
                // The arguments are min 0, max 10, initial value 0.5 and wholeNumbers false; the
                // second slider passes true, so it snaps to integers and starts at 1.
                GameFrame.GetDebugMenu().CreateSlider(SAMPLE_MENU, "スライダー1(浮動少数)", 0.0f, 10.0f, 0.5f, false, (v) => { });
                GameFrame.GetDebugMenu().CreateSlider(SAMPLE_MENU, "スライダー2(整数)", 0.0f, 10.0f, 1.0f, true, (v) => { });
            }
        }
    }
}
