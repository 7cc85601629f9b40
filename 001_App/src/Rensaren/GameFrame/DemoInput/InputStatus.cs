/*
 * Shows one button's state with three indicator images and a value text. Awake records each
 * image's colour as set in the scene; the SetView methods restore that colour, and Update
 * multiplies each image's alpha by 0.8 every frame. A restored indicator therefore flashes and
 * then fades. Callers clear the value with StatusAllClear and then set it with SetValue.
 */
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace Rensaren.GameFrame.DemoInput
{
    public class InputStatus : MonoBehaviour
    {
        [SerializeField] private Text text;
        [SerializeField] private Image down;
        [SerializeField] private Image release;
        [SerializeField] private Image hold;
        [SerializeField] private Text value;

        private Color def_color_down;
        private Color def_color_release;
        private Color def_color_hold;


        private void Awake()
        {
            // Must run before any SetView call, since those methods restore these saved colours.
            def_color_down = down.color;
            def_color_release = release.color;
            def_color_hold = hold.color;
        }

        public void StatusAllClear()
        {
            // Clears only the value text; the indicator images keep fading on their own.
            value.text = "0.00";
        }

        public Text buttonText => text;

        public void SetViewDownImage()
        {
            down.color = def_color_down;
        }

        public void SetViewReleaseImage()
        {
            release.color = def_color_release;
        }

        public void SetViewHoldImage()
        {
            hold.color = def_color_hold;
        }

        public void SetValue(float input_value)
        {
            value.text = string.Format("{0:0.00}", input_value);
        }

        private void fadeout(Image image)
        {
            // The fade is per frame, so its speed depends on frame rate; after 10 frames alpha is
            // 0.8^10, about 0.11 of the original.
            float rate = 0.8f;
            var col = image.color;
            col.a *= rate;
            image.color = col;
        }
        private void Update()
        {
            fadeout(down);
            fadeout(release);
            fadeout(hold);
        }

    }
}
