/*
 * Keeps the attached RectTransform's sizeDelta equal to the screen's pixel size, checking once in
 * Awake and then every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rensaren.GameFrame.UI
{
    public class AdjustScreenSize : UnityEngine.MonoBehaviour
    {
        private RectTransform m_rt;
        private Vector2 m_sizeDelta;

        void Awake()
        {
            m_rt = GetComponent<UnityEngine.RectTransform>();
            updateSize();
        }

        // Update is called once per frame
        void Update()
        {
            updateSize();
        }

        private void updateSize()
        {
            // The cached size starts at zero, so the first check always writes; later frames write
            // only after the screen size changes.
            if (m_sizeDelta.x != (float)UnityEngine.Screen.width ||
                m_sizeDelta.y != (float)UnityEngine.Screen.height)
            {
                m_sizeDelta = new Vector2((float)UnityEngine.Screen.width, (float)UnityEngine.Screen.height);

                if (m_rt != null)
                {
                    m_rt.sizeDelta = m_sizeDelta;
                }
            }
        }
    }
}
