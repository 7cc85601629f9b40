/*
 * Recognises pointer gestures (double tap, double tap then hold, two-point rotation and flick) as
 * small per-frame state machines. Each recogniser derives from PointGestureBase, which supplies a
 * phase counter, a timer and a status bit that the result overloads report. PointGestureManager
 * creates one instance per type and subscribes each to two UniRx subjects. One Update call pushes
 * the frame's delta time into every recogniser's update, and one Reset call returns every
 * recogniser to phase 0. Results are fetched by gesture type from the manager's dictionary, and a
 * result overload a recogniser does not override returns false with zeroed outputs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using TouchPhase = UnityEngine.InputSystem.TouchPhase;
using EnhancedTouch = UnityEngine.InputSystem.EnhancedTouch;
using UnityEngine.InputSystem.LowLevel;
using UniRx;
using System.Linq;

namespace Rensaren.GameFrame.Cartridge
{
    //------------------------------------------------------------------
    internal abstract class PointGestureBase
    {
        /// <summary>
        /// Bit flags combined into m_status; ON, bit 0, marks a recognised gesture.
        /// </summary>
        public enum Status : int
        {
            ON = 1 << 0,    // 状態ON

        };


        protected int   m_status;
        protected GFCInput m_input;
        /// <summary>
        /// Seconds accumulated from the update's delta time while a recogniser waits between steps;
        /// reset clears it.
        /// </summary>
        protected float m_timer;
        /// <summary>
        /// Index of the current state in a recogniser's switch; in every recogniser here, 0 is the
        /// idle state that waits for the gesture to begin.
        /// </summary>
        protected int   m_phase;

        protected abstract void update(float deltaTime);

        protected GFCInput  input { get { return m_input; } }
        
        protected int phase()
        {
            return m_phase;
        }

        protected void setPhase(int phase)
        {
            m_phase = phase;
        }

        /// <summary>
        /// Advances to the following state and returns the new index, so 0 becomes 1.
        /// </summary>
        protected int nextPhase()
        {
            m_phase++;
            return m_phase;
        }

        protected void resetPhase()
        {
            m_phase = 0;
        }

        /// <summary>
        /// 各種ステータス
        /// </summary>
        protected bool isStatus(Status flag)
        {
            // True when any bit of the flag is set in m_status.
            if ((m_status & ((int)flag)) != 0)
            {
                return true;
            }
            return false;
        }

        protected void setStatus(Status flag)
        {
            m_status |= (int)flag;
        }

        protected void clearStatus(Status flag)
        {
            m_status &= ~((int)flag);
        }

        /// <summary>
        /// The default result overloads report false with zero outputs, so asking a recogniser for
        /// a shape of result it does not override yields nothing rather than an error.
        /// </summary>
        public virtual bool result()
        {
            return false;
        }

        public virtual bool result(out float v)
        {
            v = 0.0f;
            return false;
        }
        public virtual bool result(out Vector2 v0)
        {
            v0 = Vector2.zero;
            return false;
        }
        public virtual bool result(out Vector2 v0, out Vector2 v1)
        {
            v0 = v1 = Vector2.zero;
            return false;
        }

        public virtual void Entry(System.IObservable<float> updater, System.IObservable<Unit> reseter)
        {
            // Each delta time pushed through the updater runs this recogniser's update
            // synchronously, and each reset signal runs its reset, including any override.
            updater.Subscribe((dt) =>
            {
                update(dt);
            });
            reseter.Subscribe((_) =>
            {
                this.reset();
            });
        }


        protected virtual void reset()
        {
            m_timer = 0.0f;
            m_status = 0;
            resetPhase();
        }

        /// <summary>
        /// reset is virtual, so a derived override such as the rotation one runs here, after that
        /// class's field initialisers but before its constructor body.
        /// </summary>
        public PointGestureBase(GFCInput input)
        {
            m_input = input;
            reset();
        }
    }

    //------------------------------------------------------------------
    internal class PointGestureFlick : PointGestureBase
    {
        public const float Flick_MinTimer = 1.0f;   // 最小時間
        public const float Flick_LengthRatio = 2.0f;// 最小距離(タップサイズの２倍)

        Vector2 startPosition = Vector2.zero;       // 開始位置
        Vector2 endPosition = Vector2.zero;         // 終了位置
        /// <summary>
        /// Angle of the last recognised flick. It keeps its value after ON clears, so result(out
        /// float) can return a stale angle alongside false.
        /// </summary>
        float m_degreeAngle = 0;

        public PointGestureFlick(GFCInput input) : base(input) { }

        public override bool result()
        {
            return isStatus(Status.ON);
        }


        public override bool result(out float degreeAngle)
        {
            degreeAngle = m_degreeAngle;
            return isStatus(Status.ON);
        }


        /// <summary>
        /// Clearing ON at the start of each update makes a flick report true only on the single
        /// update in which the release is seen.
        /// </summary>
        protected override void update(float deltaTime)
        {
            // ステータス初期化
            clearStatus(Status.ON);

            // フェイズ別に処理を分ける
            switch (phase())
            {
                case 0:
                    if (input.point.PointIsPress() == false)
                        break;
                    // Start and end begin equal, so a press that never moves measures zero length.
                    input.point.PointPosition(out startPosition);
                    endPosition = startPosition;
                    nextPhase();
                    m_timer = 0.0f;
                    break;
                case 1:
                    m_timer += deltaTime;
                    if (input.point.PointIsPress() == false)
                    {
                        // A release within Flick_MinTimer seconds is judged; a slower release
                        // returns to phase 0 without a result.
                        if (m_timer < Flick_MinTimer)
                        {
                            var length = (endPosition - startPosition).sqrMagnitude;
                            var lengthChk = InputSystem.settings.tapRadius * Flick_LengthRatio;
                            // Squared lengths avoid a square root. With a tap radius of 5 the
                            // threshold is 10, so a drag from (0, 0) to (6, 8), length 10, gives
                            // 100 >= 100 and counts.
                            if (length >= lengthChk * lengthChk)
                            {
                                var v = endPosition - startPosition; v.Normalize();
                                // SignedAngle from +x gives -180 to 180, counterclockwise
                                // positive; the (6, 8) drag yields about 53.1 degrees.
                                m_degreeAngle = Vector2.SignedAngle(Vector2.right, v);
                                setStatus(Status.ON);
                            }
                        }
                        resetPhase();
                    }
                    else
                    {
                        // The end position tracks the pointer only while pressed, so the release
                        // frame uses the last pressed position.
                        input.point.PointPosition(out endPosition);
                    }
                    break;
            }
        }
    }

    //------------------------------------------------------------------
    internal class PointGestureManager
    {
        GFCInput m_input;

        Subject<float> m_updater = new Subject<float>();
        Subject<Unit> m_reseter = new Subject<Unit>();

        /// <summary>
        /// One recogniser per concrete type, looked up by typeof(T) in every query.
        /// </summary>
        Dictionary<System.Type, PointGestureBase> m_gesuters = new Dictionary<System.Type, PointGestureBase>();

        public PointGestureManager(GFCInput input)
        {
            m_input = input;
            AddGesture<PointGestureWTap>();
            AddGesture<PointGestureWTapPress>();
            AddGesture<PointGestureRotation>();
            AddGesture<PointGestureFlick>();
            // Sends one reset to all four recognisers after they are subscribed.
            Reset();
        }

        public void AddGesture<T>() where T : PointGestureBase
        {
            // Needs a public constructor taking GFCInput. The new instance is subscribed before it
            // is stored, and adding the same type twice makes Dictionary.Add throw.
            var obj = System.Activator.CreateInstance(typeof(T), m_input) as T;
            obj.Entry(m_updater, m_reseter);
            m_gesuters.Add(typeof(T), obj);
        }

        public T GetGesture<T>() where T : PointGestureBase
        {
            var t = typeof(T);
            return m_gesuters[t] as T;
        }

        internal void Update(float deltaTime)
        {
            m_updater.OnNext(deltaTime);
        }

        internal void Reset()
        {
            m_reseter.OnNext(Unit.Default);
        }

        /// <summary>
        /// ユニバーサル
        /// </summary>
        internal bool Result<T>() where T : PointGestureBase
        {
            var t = typeof(T);
            // Asking for a type never added throws KeyNotFoundException; otherwise the call
            // dispatches to the recogniser's own override of the matching overload.
            return m_gesuters[t].result();
        }
        internal bool Result<T>(out float result) where T : PointGestureBase
        {
            var t = typeof(T);
            return m_gesuters[t].result(out result);
        }
        internal bool Result<T>(out Vector2 v0) where T : PointGestureBase
        {
            var t = typeof(T);
            return m_gesuters[t].result(out v0);
        }
        internal bool Result<T>(out Vector2 v0, out Vector2 v1) where T : PointGestureBase
        {
            var t = typeof(T);
            return m_gesuters[t].result(out v0, out v1);
        }
    }

    //------------------------------------------------------------------
    /// <summary>
    /// 回転
    /// </summary>
    internal class PointGestureRotation : PointGestureBase
    {
        public PointGestureRotation(GFCInput input) : base(input) { }


        /// <summary>
        /// 回転捜査の回転の重み
        /// </summary>
        public const float ScreenRotationRatio = 0.5f;

        protected override void reset()
        {
            base.reset();
            // The weight is pixels per degree from the shorter screen side, so 1920 by 1080 gives
            // 1080 / 360 * 0.5 = 1.5. Screen size is read only on reset.
            m_rotation_weight = Screen.height;
            if (Screen.width < m_rotation_weight)
            {
                m_rotation_weight = Screen.width;
            }
            m_rotation_weight /= 360;
            m_rotation_weight *= ScreenRotationRatio;

            m_angle = 0f;
        }


        Vector2[] m_currentPosition = new Vector2[2] { Vector2.zero, Vector2.zero };
        Vector2[] m_oldPosition = new Vector2[2] { Vector2.zero, Vector2.zero };
        Vector2 stpos = Vector2.zero;

        /// <summary>
        /// Total turn in degrees since the gesture began, not the change in this frame; it is
        /// cleared when the gesture ends.
        /// </summary>
        float m_angle;
        float m_rotation_weight;


        public override bool result(out float r)
        {
            r = m_angle;
            return isStatus(Status.ON);
        }


        protected void updateMouse(float deltaTime)
        {
            // Rotation by mouse needs left and right held together; ON stays set on every frame
            // they are held.
            if (input.MouseButton(GFCInput.MouseButtonType.Left) && input.MouseButton(GFCInput.MouseButtonType.Right))
            {
                setStatus(Status.ON);
                switch (phase())
                {
                    case 0:
                        m_currentPosition[0] = GFCInput.MousePosition();
                        m_oldPosition[0] = m_currentPosition[0];
                        m_angle = 0.0f;
                        nextPhase();
                        break;
                    case 1:
                        m_currentPosition[0] = GFCInput.MousePosition();
                        var rx = m_currentPosition[0].x - m_oldPosition[0].x;
                        var ry = m_currentPosition[0].y - m_oldPosition[0].y;
                        // Horizontal and vertical motion add, so 15 pixels right at weight 1.5
                        // turns 10 degrees, while equal right and downward movement cancels.
                        m_angle += (rx + ry) / m_rotation_weight;
                        m_oldPosition[0] = m_currentPosition[0];
                        break;
                }
            }
            else
            {
                clearStatus(Status.ON);
                resetPhase();
                m_angle = 0.0f;
            }
        }

        protected void updateTouch(float deltaTime)
        {
            var fingers = input.FingerActiveArray();
            if (fingers.Count == 2)
            {
                // Only fingers 0 and 1 take part, which keeps the position arrays within their two
                // slots; two active fingers with other indices end the gesture.
                var currentFingers = fingers.Where(f => f.index == 0 || f.index == 1);
                if (currentFingers.Count() == 2)
                {
                    switch (phase())
                    {
                        case 0:
                            foreach (var finger in currentFingers)
                            {
                                m_currentPosition[finger.index] = finger.screenPosition;
                                m_oldPosition[finger.index] = m_currentPosition[finger.index];
                            }
                            setStatus(Status.ON);
                            m_angle = 0.0f;
                            nextPhase();
                            break;
                        case 1:
                            foreach (var finger in currentFingers)
                            {
                                m_currentPosition[finger.index] = finger.screenPosition;
                            }
                            var cp = m_currentPosition[1] - m_currentPosition[0];
                            var op = m_oldPosition[1] - m_oldPosition[0];
                            // Signed angle between the old and new finger-0-to-finger-1 vectors,
                            // so (100, 0) turning to (0, 100) adds 90.
                            m_angle += Vector2.SignedAngle(op, cp);
                            for (var i = 0; i < 2; ++i)
                            {
                                m_oldPosition[i] = m_currentPosition[i];
                            }
                            break;
                    }
                    return;
                }
            }

            // Any other finger count ends the gesture, clearing ON and the accumulated angle.
            clearStatus(Status.ON);
            resetPhase();
            m_angle = 0.0f;
        }

        protected override void update(float deltaTime)
        {
            if (input.IsUsingTouchDevice())
            {
                updateTouch(deltaTime);
            }
            else
            {
                updateMouse(deltaTime);
            }
        }
    }

    //------------------------------------------------------------------
    internal class PointGestureWTap : PointGestureBase
    {
        public const float WTAP_MinTimer = 1.0f;    // 最小時間

        public PointGestureWTap(GFCInput input) : base(input) { }

        /// <summary>
        /// Position of the first tap, kept after ON clears.
        /// </summary>
        Vector2 startPosition = Vector2.zero;           // 開始位置

        public override bool result()
        {
            return isStatus(Status.ON);
        }


        public override bool result(out Vector2 v0)
        {
            v0 = startPosition;
            return isStatus(Status.ON);
        }


        /// <summary>
        /// ON is cleared on each update, so a double tap reports true only on the update that sees
        /// the second tap.
        /// </summary>
        protected override void update(float deltaTime)
        {
            // ステータス初期化
            clearStatus(Status.ON);

            // タッチから使う
            // フェイズ別に処理を分ける
            switch (phase())
            {
                case 0:
                    if (input.point.PointIsTap() == false)
                        break;
                    input.point.PointPosition(out startPosition);
                    nextPhase();
                    m_timer = 0.0f;
                    break;
                case 1:
                    m_timer += deltaTime;
                    // A second tap within WTAP_MinTimer seconds of the first, for example taps at
                    // 0.0 and 0.4 seconds, sets ON. At 1.0 seconds or more the wait is dropped,
                    // and a tap on that same update is not taken as a new first tap.
                    if (m_timer < WTAP_MinTimer)
                    {
                        if (input.point.PointIsTap() == true)
                        {
                            setStatus(Status.ON);
                            resetPhase();
                        }
                    }
                    else
                    {
                        resetPhase();
                    }
                    break;
            }

        }
    }


    //------------------------------------------------------------------
    internal class PointGestureWTapPress : PointGestureBase
    {
        public const float WTAPPress_MinTimer = 1.0f;   // 最小時間


        public PointGestureWTapPress(GFCInput input) : base(input) { }

        Vector2 m_startPosition = Vector2.zero;           // 開始位置
        Vector2 m_currentPosition = Vector2.zero;         // 現在位置

        public override bool result()
        {
            return isStatus(Status.ON);
        }


        public override bool result(out Vector2 v0, out Vector2 v1)
        {
            v0 = m_startPosition;
            v1 = m_currentPosition;
            return isStatus(Status.ON);
        }


        /// <summary>
        /// Unlike the double tap, ON is not cleared per update: it stays set from the press that
        /// follows a tap until that press is released.
        /// </summary>
        protected override void update(float deltaTime)
        {
            // フェイズ別に処理を分ける
            switch (phase())
            {
                case 0:
                    if (input.point.PointIsTap() == true)
                    {
                        nextPhase();
                        m_timer = 0.0f;
                    }
                    break;
                case 1:
                    m_timer += deltaTime;
                    // A press that begins within WTAPPress_MinTimer seconds of the tap starts the
                    // hold; a press at or after the limit returns to phase 0.
                    if (input.point.PointIsPress() == true)
                    {
                        if (m_timer < WTAPPress_MinTimer)
                        {
                            nextPhase();
                            setStatus(Status.ON);
                            input.point.PointPosition(out m_startPosition);
                            m_currentPosition = m_startPosition;
                        }
                        else
                        {
                            resetPhase(); //-- お約束
                        }
                    }
                    else
                    {
                        // Without a press, the wait continues until the limit, then returns to
                        // phase 0.
                        if (m_timer >= WTAPPress_MinTimer)
                        {
                            clearStatus(Status.ON);
                            resetPhase();
                        }
                    }
                    break;
                case 2:
                    // Releasing ends the hold, but the last start and current positions remain
                    // readable through result.
                    if (input.point.PointIsPress() == false)
                    {
                        clearStatus(Status.ON);
                        resetPhase();
                    }
                    else
                    {
                        // The current position starts at the start position in phase 1 and
                        // follows the press here.
                        input.point.PointPosition(out m_currentPosition);
                    }
                    break;
            }
        }
    }
}
