/*
 * Answers pointer queries from either touch or mouse, choosing by GFCInput.IsUsingTouchDevice on
 * every call. On touch, the primary pointer is only the active finger with index 0, read through
 * the Input System's enhanced touch API; on mouse it is the left button, read through GFCInput.
 * updateAfter is the per-frame step: it first refreshes per-finger movement in a buffer that
 * PointDelta reads, then advances the gesture manager by GFCInput's delta time. Gesture queries
 * are forwarded to that manager, keyed by the gesture's type, so their results reflect the last
 * updateAfter.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.EnhancedTouch;
using EnhancedTouch = UnityEngine.InputSystem.EnhancedTouch;
using Touch = UnityEngine.InputSystem.EnhancedTouch.Touch;
using UnityEngine.InputSystem.LowLevel;
using TouchPhase = UnityEngine.InputSystem.TouchPhase;

namespace Rensaren.GameFrame.Cartridge
{
    public class GFCInputPoint
    {
        private const int MAX_FINGER = 12;
        private GFCInput m_input;

        PointGestureManager m_gesture;

        /// <summary>
        /// On touch, every active finger counts; on mouse, each held button among left, right and
        /// center adds one, so left and right held together gives 2 and the result never exceeds 3.
        /// </summary>
        internal int PointCount()
        {
            if (m_input.IsUsingTouchDevice())
            {
                return Touch.activeFingers.Count;
            }

            var n = 0;
            if (m_input.MouseButton(GFCInput.MouseButtonType.Left))
                ++n;
            if (m_input.MouseButton(GFCInput.MouseButtonType.Right))
                ++n;
            if (m_input.MouseButton(GFCInput.MouseButtonType.Center))
                ++n;
            return n;
        }

        internal bool PointIsDown()
        {
            if (m_input.IsUsingTouchDevice())
            {
                // Only finger 0 is checked: if it is not active the answer is false even while
                // other fingers touch. Began holds just on the frame the touch starts.
                foreach (var finger in Touch.activeFingers)
                {
                    if (finger.index == 0)
                    {
                        var touch = finger.currentTouch;
                        return touch.phase == TouchPhase.Began;
                    }
                }
                return false;
            }

            // この瞬間マウスボタンを押した?
            return m_input.MouseButtonDown(GFCInput.MouseButtonType.Left);
        }

        internal bool PointIsPress()
        {
            if (m_input.IsUsingTouchDevice())
            {
                foreach (var finger in Touch.activeFingers)
                {
                    if (finger.index == 0)
                    {
                        var touch = finger.currentTouch;
                        // isInProgress covers Began, Moved and Stationary, so this stays true from
                        // first contact until the finger lifts.
                        return touch.isInProgress;
                    }
                }
                return false;
            }

            // 押している?
            return m_input.MouseButton(GFCInput.MouseButtonType.Left);
        }

        internal bool PointPosition(out Vector2 position)
        {
            if (m_input.IsUsingTouchDevice())
            {
                foreach (var finger in Touch.activeFingers)
                {
                    if (finger.index == 0)
                    {
                        // Finger 0 in a finished phase falls through to the false, zero result
                        // below.
                        if (finger.currentTouch.isInProgress)
                        {
                            position = finger.currentTouch.screenPosition;
                            return true;
                        }
                    }
                }

                position = Vector2.zero;
                return false;
            }

            // The mouse position is reported only while the left button is held, matching the
            // touch rule that a position exists only during contact.
            if (!m_input.MouseButton(GFCInput.MouseButtonType.Left))
            {
                position = Vector2.zero;
                return false;
            }
            position = GFCInput.MousePosition();
            return true;
        }

        internal bool PointDelta(out Vector2 delta)
        {
            if (m_input.IsUsingTouchDevice())
            {
                foreach (var finger in Touch.activeFingers)
                {
                    if (finger.index == 0 && finger.index < MAX_FINGER)
                    {
                        // The value comes from the buffer filled in the last updateAfter, not from
                        // the current touch. It is returned as valid whenever finger 0 is active,
                        // even if it is zero.
                        delta = m_fungerbuf[finger.index].delta;
                        return true;
                    }
                }

                delta = Vector2.zero;
                return false;
            }

            if (!m_input.MouseButton(GFCInput.MouseButtonType.Left))
            {
                delta = Vector2.zero;
                return false;
            }
            delta = GFCInput.MouseDelta();
            return true;
        }

        internal bool PointIsTap()
        {
            if (m_input.IsUsingTouchDevice())
            {
                foreach (var finger in Touch.activeFingers)
                {
                    if (finger.index == 0)
                    {
                        var touch = finger.currentTouch;
                        return touch.isTap;
                    }
                }
                return false;
            }

            return m_input.MouseButtonTap(GFCInput.MouseButtonType.Left);
        }

        internal bool PointIsRelease()
        {
            if (m_input.IsUsingTouchDevice())
            {
                foreach (var finger in Touch.activeFingers)
                {
                    if (finger.index == 0)
                    {
                        var touch = finger.currentTouch;
                        return touch.phase == TouchPhase.Ended;
                    }
                }
                return false;
            }

            return m_input.MouseButtonRelease(GFCInput.MouseButtonType.Left);
        }

        internal bool PointGestureIsWTap()
        {
            return m_gesture.Result<PointGestureWTap>();
        }

        internal bool PointGestureIsWTap(out Vector2 startPosition)
        {
            return m_gesture.Result<PointGestureWTap>(out startPosition);
        }

        internal bool PointGestureIsWTapPress()
        {
            return m_gesture.Result<PointGestureWTapPress>();
        }

        internal bool PointGestureIsWTapPress(out Vector2 startPosition, out Vector2 currentPosition)
        {
            return m_gesture.Result<PointGestureWTapPress>(out startPosition, out currentPosition);
        }

        internal bool PointGestureRotation(out float degreeAngle)
        {
            return m_gesture.Result<PointGestureRotation>(out degreeAngle);
        }

        internal bool PointGestureFlick(out float degreeAngle)
        {
            return m_gesture.Result<PointGestureFlick>(out degreeAngle);
        }

        internal bool PointGestureFlick(out Vector2 v)
        {
            // The angle is measured counterclockwise from +x, so 90 gives (0, 1) and 180 gives
            // (-1, 0); the result is always a unit vector.
            if (m_gesture.Result<PointGestureFlick>(out float degreeAngle))
            {
                v.x = Mathf.Cos(Mathf.Deg2Rad * degreeAngle);
                v.y = Mathf.Sin(Mathf.Deg2Rad * degreeAngle);
                return true;
            }
            v = Vector2.zero;
            return false;
        }

        private struct FingerBuffer
        {
            public Vector2 delta;
            public Vector2 lastScreenPosition;
        }

        /// <summary>
        /// One slot per finger index, sized to MAX_FINGER; fingers with a higher index are skipped
        /// when filling it.
        /// </summary>
        private FingerBuffer[] m_fungerbuf = new FingerBuffer[12];

        private void updateFingerDelta()
        {
            if (m_input.IsUsingTouchDevice())
            {
                foreach (var finger in Touch.activeFingers)
                {
                    if (finger.index < MAX_FINGER)
                    {
                        var phase = finger.currentTouch.phase;
                        if (phase == TouchPhase.Moved ||
                           phase == TouchPhase.Stationary)
                        {
                            // Movement since the previous updateAfter; for example, last (100,
                            // 200) and now (110, 195) give (10, -5).
                            m_fungerbuf[finger.index].delta = finger.screenPosition - m_fungerbuf[finger.index].lastScreenPosition;
                        }
                        else if(phase==TouchPhase.Ended)
                        {
                            // A touch that starts or ends reports no movement, so a new contact
                            // does not jump from where the previous one on this index left off.
                            m_fungerbuf[finger.index].delta = Vector2.zero;
                        }
                        else if (phase == TouchPhase.Began)
                        {
                            m_fungerbuf[finger.index].delta = Vector2.zero;
                        }
                        // Stored in every phase so the next Moved or Stationary frame measures
                        // from this frame's position.
                        m_fungerbuf[finger.index].lastScreenPosition = finger.screenPosition;
                    }
                }
            }
        }

        internal void updateBefore()
        {
        }

        /// <summary>
        /// Must run once per frame: the finger deltas are refreshed first, and the gestures then
        /// accumulate their timers from GFCInput's delta time.
        /// </summary>
        internal void updateAfter()
        {
            // タッチの差分を計算
            updateFingerDelta();
            // ジェスチャー処理の更新
            m_gesture.Update(m_input.GetDeltaTime());
        }

        internal GFCInputPoint(GFCInput  gfcInput)
        {
            m_input = gfcInput;
            // The manager receives the same GFCInput, which it hands to each gesture it creates.
            m_gesture = new PointGestureManager(gfcInput);
        }
    }
}
