/*
 * Keeps per-slot button state as bit flags for GFCInput. Trigger and Release are edge flags that
 * last one input update; Hold is a level flag. updateBefore clears the edges at the start of each
 * update, and GFCInput's action callbacks then call UpdateBuffer on individual slots as events
 * arrive.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rensaren.GameFrame.Cartridge
{
    public class GFCInputButton
    {
        /// <summary>
        /// Trigger, Release and Hold occupy separate bits, so one slot can hold several at once,
        /// e.g. Trigger and Hold together right after a press.
        /// </summary>
        public static readonly int ButtonStausTrigger = (1 << 0);
        public static readonly int ButtonStausRelease = (1 << 1);
        public static readonly int ButtonStausHold    = (1 << 2);
        public static readonly int ButtonStausAll     = (ButtonStausTrigger | ButtonStausRelease | ButtonStausHold);

        [Serializable]
        public struct ButtonBuffer
        {
            private int status;

            public void Reset()
            {
                clearStatus(GFCInputButton.ButtonStausAll);
            }

            /// <summary>
            /// Keeps Hold, so a button pressed in an earlier update still reads as held.
            /// </summary>
            public void UpdateBefore()
            {
                clearStatus( GFCInputButton.ButtonStausTrigger );
                clearStatus( GFCInputButton.ButtonStausRelease );
            }

            public void UpdateAfter()
            {
            }
        
            /// <summary>
            /// Only the started and canceled phases change state. Started sets Trigger and Hold;
            /// canceled sets Release and clears Hold; performed is ignored. A press and release
            /// within one update leaves Trigger and Release set with Hold cleared.
            /// </summary>
            public void UpdateBuffer( InputAction.CallbackContext context )
            {
                if( context.started )
                {
                    setStatus(GFCInputButton.ButtonStausTrigger);
                    setStatus(GFCInputButton.ButtonStausHold);
                }
                else if( context.canceled )
                {
                    setStatus(GFCInputButton.ButtonStausRelease);
                    clearStatus(GFCInputButton.ButtonStausHold);
                }
            }

            public bool checkStatus(int flag )
            {
                if( (status & flag) != 0 )
                    return true;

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
        }

        /// <summary>
        /// One slot per physical ButtonType value (23), indexed by the masked ButtonType.
        /// </summary>
        private ButtonBuffer[] m_buttonBuffer = new ButtonBuffer[(int)GFCInput.ButtonType.Max];

        internal void updateBefore()
        {
            for( int i = 0 ; i < m_buttonBuffer.Length ; i++ )
            {
                m_buttonBuffer[i].UpdateBefore();
            }
        }

        internal void updateAfter()
        {
            for( int i = 0 ; i < m_buttonBuffer.Length ; i++ )
            {
                m_buttonBuffer[i].UpdateAfter();
            }
        }

        internal void ResetBuffer()
        {
            for( int i = 0 ; i < m_buttonBuffer.Length ; i++ )
            {
                m_buttonBuffer[i].Reset();
            }
        }

        /// <summary>
        /// Returns the array itself, so GFCInput changes the struct elements in place through the
        /// index.
        /// </summary>
        internal ButtonBuffer[] buttonBuffer => m_buttonBuffer;
    }
}
