/*
 * Tracks five mouse buttons by polling Mouse.current once per input update instead of listening to
 * actions. updateBefore clears edge flags, then updateAfter passes each button's isPressed and the
 * device's lastUpdateTime to UpdateBuffer. UpdateBuffer derives press and release edges by
 * comparing the new state with the stored Hold flag. A release counts as a Tap when it comes
 * within InputSystem.settings.defaultTapTime of the press.
 */
using System;
using UnityEngine.InputSystem;

namespace Rensaren.GameFrame.Cartridge
{
    internal class GFCInputMouse
    {
        [Serializable]
        public struct MouseButtonBuffer  
        {
            public void Reset()
            {
                status = 0;
            }

            public void UpdateBefore()
            {
                clearStatus(ButtonStausTrigger);
                clearStatus(ButtonStausRelease);
                clearStatus(ButtonStausTap);
            }

            public void UpdateAfter()
            {
            }
        
            /// <summary>
            /// Clears all three edge flags first, so each call reflects only this comparison.
            /// Pressed while Hold was clear sets Trigger and records the press time. Released while
            /// Hold was set sets Release and may set Tap.
            /// </summary>
            public void UpdateBuffer(bool value, double lastUpdateTime)
            {
                clearStatus(ButtonStausTrigger);
                clearStatus(ButtonStausRelease);
                clearStatus(ButtonStausTap);
            
                if( value )
                {
                    if(!checkStatus(ButtonStausHold))
                    {
                        setStatus(ButtonStausTrigger);
                        holdTime = lastUpdateTime;
                    }
                    setStatus(ButtonStausHold);
                }
                else
                {
                    if( checkStatus(ButtonStausHold) )
                    {
                        setStatus(ButtonStausRelease);

                        // Measured with the device's lastUpdateTime. If the tap time were 0.2, a
                        // press at 10.0 and a release at 10.15 give 0.15 and set Tap; a release at
                        // 10.3 does not.
                        if(lastUpdateTime - holdTime <= InputSystem.settings.defaultTapTime)
                        {
                            setStatus(ButtonStausTap);
                        }
                    }
                    clearStatus(ButtonStausHold);
                }
            }

            public bool checkStatus(int flag)
            {
                if((status & flag) != 0)
                {
                    return true;
                }
                return false;
            }

            public void setStatus(int flag)
            {
                status |= flag;
            }

            public void clearStatus(int flag)
            {
                status &= ~flag;
            }

            int    status;
            /// <summary>
            /// Device time of the last press edge; it is read only when that press is released.
            /// </summary>
            public double holdTime;
        }
    
        private MouseButtonBuffer[] m_mouseButtonBuffer = new MouseButtonBuffer[(int)GFCInput.MouseButtonType.Max];

        internal const int ButtonStausTrigger = (1 << 0);
        internal const int ButtonStausRelease = (1 << 1);
        internal const int ButtonStausHold    = (1 << 2);
        internal const int ButtonStausTap     = (1 << 3);
        internal const int ButtonStausAll     = (ButtonStausTrigger | ButtonStausRelease | ButtonStausHold | ButtonStausTap);

        /// <summary>
        /// Tap is not cleared here; UpdateBuffer clears it on its next call.
        /// </summary>
        internal void updateBefore()
        {
            for(int i = 0; i < m_mouseButtonBuffer.Length; ++i)
            {
                m_mouseButtonBuffer[i].clearStatus(ButtonStausTrigger);
                m_mouseButtonBuffer[i].clearStatus(ButtonStausRelease);
            }
        }

        /// <summary>
        /// With no mouse connected it returns before polling, so flags keep whatever updateBefore
        /// left.
        /// </summary>
        internal void updateAfter()
        {
            if (Mouse.current == null)
            {
                return;
            }

            var lastUpdateTime = Mouse.current.lastUpdateTime;
            m_mouseButtonBuffer[(int)GFCInput.MouseButtonType.Left].UpdateBuffer(Mouse.current.leftButton.isPressed, lastUpdateTime);
            m_mouseButtonBuffer[(int)GFCInput.MouseButtonType.Right].UpdateBuffer(Mouse.current.rightButton.isPressed, lastUpdateTime);
            m_mouseButtonBuffer[(int)GFCInput.MouseButtonType.Center].UpdateBuffer(Mouse.current.middleButton.isPressed, lastUpdateTime);
            m_mouseButtonBuffer[(int)GFCInput.MouseButtonType.Forward].UpdateBuffer(Mouse.current.forwardButton.isPressed, lastUpdateTime);
            m_mouseButtonBuffer[(int)GFCInput.MouseButtonType.Back].UpdateBuffer(Mouse.current.backButton.isPressed, lastUpdateTime);
        }

        internal MouseButtonBuffer[] mouseButtonBuffer => m_mouseButtonBuffer;
    }
}
