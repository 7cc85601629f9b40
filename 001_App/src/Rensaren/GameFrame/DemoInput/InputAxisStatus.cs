/*
 * Displays a two-dimensional axis value by moving a pointer child to the axis values scaled by 24
 * in local space, and prints both values with two decimals. The refresh runs every frame in play
 * mode and in the editor whenever the inspector values change, so the sliders preview the pointer.
 */
using System;
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace Rensaren.GameFrame.DemoInput
{
    public class InputAxisStatus : MonoBehaviour
    {
        [SerializeField] private Text text;
        [SerializeField] private Text x_valueText;
        [SerializeField] private Text y_valueText;
        [SerializeField] private GameObject pointer;
        
        public Text buttonText => text;

        /// <summary>
        /// Local-space distance for a full axis deflection; xAxis 0.5 and yAxis -1 place the
        /// pointer at (12, -24).
        /// </summary>
        private readonly float pointMoveWeight = 24.0f;
        
        [Range(-1.0f, 1.0f)]
        [SerializeField] public float xAxis;
        
        [Range(-1.0f, 1.0f)]
        [SerializeField] public float yAxis;

        private void Update()
        {
            AxisUpdate();
        }

        private void OnValidate()
        {
            AxisUpdate();
        }

        private void AxisUpdate()
        {
            // Only x and y are replaced, so the pointer keeps its existing local z.
            var target = pointer.transform.localPosition;
            var val = new Vector2(xAxis, yAxis);
            val *= pointMoveWeight;
            target.x = val.x;
            target.y = val.y;
            pointer.transform.localPosition = target;

            x_valueText.text = string.Format("{0:0.00}", xAxis);
            y_valueText.text = string.Format("{0:0.00}", yAxis);
        }

        /// <summary>
        /// Zeroes the axis fields; the texts are rewritten from these fields on the next Update
        /// anyway.
        /// </summary>
        public void StatusAllClear()
        {
            x_valueText.text = "0.00";
            y_valueText.text = "0.00";
            xAxis = 0.0f;
            yAxis = 0.0f;
        }

    }
}
