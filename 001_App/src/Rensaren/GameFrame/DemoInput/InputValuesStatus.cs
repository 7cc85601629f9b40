/*
 * Shows up to several label/value rows, addressed by an index into the parallel labels and values
 * arrays. Both arrays need an entry at every index callers use. String values are shown as given,
 * while float values are formatted to three decimals, and a float row with no label is hidden.
 */
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace Rensaren.GameFrame.DemoInput
{
    public class InputValuesStatus : MonoBehaviour
    {
        // text 
        [SerializeField] private Text text;

        // labels
        [SerializeField] private Text[] labels;

        // values
        [SerializeField] private Text[] values;

        public Text buttonText => text;

        /// <summary>
        /// Always shows the row, even for a null or empty label, and writes the value text
        /// unformatted.
        /// </summary>
        public void SetValueFromString(int index, string label, string value)
        {
            labels[index].gameObject.SetActive(true);
            values[index].gameObject.SetActive(true);

            labels[index].text = label;
            values[index].text = value;
        }

        public void SetValue(int index, string label, float input_value)
        {
            // A null or empty label hides the row, but its texts are still written below.
            if (string.IsNullOrEmpty(label))
            {
                labels[index].gameObject.SetActive(false);
                values[index].gameObject.SetActive(false);
            }
            else
            {
                labels[index].gameObject.SetActive(true);
                values[index].gameObject.SetActive(true);
            }

            labels[index].text = label;
            // Three decimals, for example 1.5 becomes "1.500".
            values[index].text = string.Format("{0:0.000}", input_value);
        }
    }
}
