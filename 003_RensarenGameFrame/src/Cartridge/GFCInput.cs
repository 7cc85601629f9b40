/*
 * Collects gamepad and keyboard input from the Input System's Main action map into per-slot button
 * and axis buffers, exposes mouse and touch queries, and drives gamepad rumble and a mouse-cursor
 * visibility callback. Entry creates the action wrapper and the four helper objects, registers
 * this object as the Main map's callback target, and hooks the Input System's update events. On
 * every input update, BeforeUpdate first clears the one-update edge flags. The OnXxx callbacks
 * then set flags while events are processed. AfterUpdate lets the helpers finish, counts down
 * vibration and tracks how long the mouse has been idle. Query methods such as ButtonDown and Axis
 * only read the buffers, so they see the result of the latest completed update.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.InputSystem.Users;
using UnityEngine.InputSystem;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine.InputSystem.EnhancedTouch;
using UnityEngine.InputSystem.Layouts;
using UnityEngine.InputSystem.Utilities;
using Finger = UnityEngine.InputSystem.EnhancedTouch.Finger;
using Touch = UnityEngine.InputSystem.EnhancedTouch.Touch;

namespace Rensaren.GameFrame.Cartridge
{
    [Serializable]
    public class GFCInput : CartridgeBase<GFCInput>, InputSystemActions.IMainActions
    {
        /// <summary>
        /// These four helpers are created only in Entry, so any query or action callback before
        /// Entry runs dereferences null.
        /// </summary>
        internal GFCInputButton button { get; private set; }
        internal GFCInputAxis axis { get; private set; }
        internal GFCInputMouse mouse { get; private set; }
        internal GFCInputPoint point { get; private set; }

        /// <summary>
        /// Paired with activeVibrationTimer: the priority only blocks new requests while that
        /// timer, in unscaled seconds, is above zero; at zero or below no vibration counts as
        /// running.
        /// </summary>
        private VibrationPriority activeVibrationPriority { get; set; }
        private float                    activeVibrationTimer    { get; set; }

        private Action<float, float> m_forceFeedbackCallback { get; set; }
        private Action               m_forceFeedbackStopCallback { get; set; }

        /// <summary>
        /// Gates only new requests in RequestVibration; StopVibration and the countdown in
        /// UpdateVibration still run when it is false.
        /// </summary>
        private bool enableVibration { get; set; } = true;

        public enum VibrationType
        {
            Low = 0,
            Middle,
            High
        };

        public enum VibrationPriority
        {
            Low = 0,
            Middle,
            High
        };

        /// <summary>
        /// Unscaled seconds during which the mouse has not moved and no point is pressed;
        /// AfterUpdate resets it on any movement or press.
        /// </summary>
        private float    m_fMouseStaleCounter;
        private bool     m_bIsMouseStale;
        /// <summary>
        /// Set from outside to hide the cursor for a stretch regardless of mouse activity; combined
        /// with the stale flag in RecalcMouseCursorVisiblility.
        /// </summary>
        private bool     m_bIsInMouseBlockedSequence;
        private Action<bool> m_mouseCursorVisibilityCallback;

        // 合体する際の読み替え用ビット数
        private const int kAliasShift     = 24;
        /// <summary>
        /// 0x00FFFFFF: the low 24 bits of a ButtonType or AxisType are the buffer slot and the bits
        /// above are an alias tag, e.g. Circle = (2 &lt;&lt; 24) | 0 = 33554432, which masks back
        /// to slot 0.
        /// </summary>
        private const int kAliasShiftMask = (1 << kAliasShift) - 1;

        public const ButtonType DefaultOKButton     = ButtonType.Button01;
        public const ButtonType DefaultCancelButton = ButtonType.Button00;

        /// <summary>
        /// Values below Max are buffer slots in the order the OnXxx callbacks write them, so Max is
        /// 23 and equals the buffer length. Aliases add tag 1 or 2 above bit 24 so several platform
        /// names share one slot.
        /// </summary>
        public enum ButtonType : int {
            Button00 = 0,
            Button01,
            Button02,
            Button03,
            Button04,
            Button05,
            Button06,
            Button07,
            Button08,
            Button09,
            PadUp,
            PadDown,
            PadLeft,
            PadRight,
            System00,
            System01,
            Button10,
            // Right stick pushed up / down, read as buttons.
            AxisRightYPlus,
            AxisRightYMinus,
            // Keyboard number keys 1 to 4.
            Key_1,
            Key_2,
            Key_3,
            Key_4,
            Max,

            // エイリアス
            SELECT          = (1 << kAliasShift) | System00,
            START           = (1 << kAliasShift) | System01,
            A               = (1 << kAliasShift) | Button00,
            B               = (1 << kAliasShift) | Button01,
            X               = (1 << kAliasShift) | Button02,
            Y               = (1 << kAliasShift) | Button03,
            ZL              = (1 << kAliasShift) | Button04,
            ZR              = (1 << kAliasShift) | Button05,
            ZTL             = (1 << kAliasShift) | Button06,
            ZTR             = (1 << kAliasShift) | Button07,

            Plus            = (1 << kAliasShift) | System01,
            Minus           = (1 << kAliasShift) | System00,
            Circle          = (2 << kAliasShift) | Button00,
            Cross           = (2 << kAliasShift) | Button01,
            Triangle        = (2 << kAliasShift) | Button02,
            Square          = (2 << kAliasShift) | Button03,
            L1              = (2 << kAliasShift) | Button04,
            R1              = (2 << kAliasShift) | Button05,
            L2              = (2 << kAliasShift) | Button06,
            R2              = (2 << kAliasShift) | Button07,
            L3              = (2 << kAliasShift) | Button08,
            R3              = (2 << kAliasShift) | Button09,
            Options         = (1 << kAliasShift) | System01,
            TouchpadClick   = (1 << kAliasShift) | System00,

            // 決定/キャンセル: the slots of the default OK and Cancel buttons, which a platform may
            // swap. Untagged, so they keep their value through ButtonTypeToInt.
            GFC_BTN_OK      = Button01,
            GFC_BTN_CANCEL  = Button00,

            /// <summary>
            /// No button: all low bits set, so ButtonTypeToInt keeps it None. It has no buffer
            /// slot, so it is only stored and compared, never read.
            /// </summary>
            None            = kAliasShiftMask,
        }

        /// <summary>
        /// Number of physical button slots (the buffer length).
        /// </summary>
        public const int ButtonNum = (int)ButtonType.Max;

        /// <summary>
        /// Same tagging scheme as ButtonType: DigitalPad, LeftAxis and RightAxis are slots 0 to 2,
        /// and Pad, L and R mask back to them.
        /// </summary>
        public enum AxisType {
            DigitalPad = 0,

            LeftAxis,
            RightAxis,
            Max,

            // エイリアス
            Pad = (1 << kAliasShift) | DigitalPad,
            L = (1 << kAliasShift) | LeftAxis,
            R = (1 << kAliasShift) | RightAxis,
        }

        public enum MouseButtonType {
            Left = 0,
            Right,
            Center,
            Forward,
            Back,
            Max,
        }

        /// <summary>
        /// Strips the alias tag, e.g. B = (1 &lt;&lt; 24) | 1 and Cross = (2 &lt;&lt; 24) | 1 both
        /// give 1, the same slot as Button01 and GFC_BTN_OK.
        /// </summary>
        public static int ButtonTypeToInt( ButtonType buttonType )
        {
            return (int)buttonType & kAliasShiftMask;
        }

        public static int AxisTypeToInt( AxisType axisType )
        {
            return (int)axisType & kAliasShiftMask;
        }

        /// <summary>
        /// Affects only later RequestVibration calls; a vibration already running keeps going until
        /// its timer ends or StopVibration is called.
        /// </summary>
        public void EnableControllerForceFeedback( bool enable )
        {
            enableVibration = enable;
        }

        /// <summary>
        /// Replaces any earlier pair, so only one callback pair is held at a time.
        /// </summary>
        public void RegisterForceFeedbackCallback( Action<float, float> callback, Action stopCallback )
        {
            m_forceFeedbackCallback = callback;
            m_forceFeedbackStopCallback = stopCallback;
        }

        /// <summary>
        /// Restarts the rumble timer at time seconds and sets both motors to a fixed strength: 0.3
        /// for Low, 0.5 for Middle, 0.9 for High.
        /// </summary>
        public void RequestVibration( VibrationType vibrationType, float time = 0.5f, VibrationPriority vibrationPriority = VibrationPriority.Low )
        {
            if( !enableVibration )
                return;

            // A request is refused only while a vibration is running and that vibration has
            // strictly higher priority. With Middle running, a Low request is ignored. A Middle
            // request replaces it and restarts the timer, and so does any request once the timer
            // has reached zero.
            if( activeVibrationTimer > 0f && activeVibrationPriority > vibrationPriority )
                return;

            activeVibrationTimer = time;
            activeVibrationPriority = vibrationPriority;

            switch( vibrationType )
            {
                case VibrationType.Low:
                    _requestVibration( 0.3f, 0.3f );
                    break;

                case VibrationType.Middle:
                    _requestVibration( 0.5f, 0.5f );
                    break;

                case VibrationType.High:
                    _requestVibration( 0.9f, 0.9f );
                    break;
            }
        }

        /// <summary>
        /// Acts only on Gamepad.current; without a gamepad nothing spins, though RequestVibration
        /// has already set the timer and priority.
        /// </summary>
        private void _requestVibration( float l, float r )
        {
            var device = Gamepad.current;

            if( device == null )
                return;

            device.SetMotorSpeeds(l,r);
        }

        /// <summary>
        /// Zeroing the timer here also clears the priority block in RequestVibration, so any
        /// request is accepted afterwards.
        /// </summary>
        public void StopVibration()
        {
            var device = Gamepad.current;

            device?.SetMotorSpeeds( 0f, 0f );

            activeVibrationTimer = 0;
        }

        /// <summary>
        /// Called from AfterUpdate with unscaled time. The value from before the subtraction makes
        /// the stop fire once, on the update where the timer crosses from positive to zero or
        /// below. With 0.05 s left and a delta of 0.1, it goes to -0.05 and the motors stop. On the
        /// next update the old value is 0, so nothing more happens.
        /// </summary>
        public void UpdateVibration( float deltaTime )
        {
            var time = activeVibrationTimer;

            activeVibrationTimer -= deltaTime;

            // 終了時
            if( time > 0f && activeVibrationTimer <= 0f )
            {
                StopVibration();

                activeVibrationTimer = 0;
            }
        }

        // ボタンを押したらtrue
        public bool ButtonDown( ButtonType buttonType )
        {
            return button.buttonBuffer[ButtonTypeToInt(buttonType)].checkStatus(GFCInputButton.ButtonStausTrigger);
        }
        // ボタンを押している間true
        public bool Button( ButtonType buttonType )
        {
            return button.buttonBuffer[ButtonTypeToInt(buttonType)].checkStatus(GFCInputButton.ButtonStausHold);
        }
        // ボタンを離したらtrue
        public bool ButtonRelease( ButtonType buttonType )
        {
            return button.buttonBuffer[ButtonTypeToInt(buttonType)].checkStatus(GFCInputButton.ButtonStausRelease);
        }

        // どれかのボタンを押したらtrue
        public bool AnyButtonDown()
        {
            for( int i = 0; i < ButtonNum; ++i )
            {
                if( button.buttonBuffer[i].checkStatus(GFCInputButton.ButtonStausTrigger) )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sets only Trigger, so ButtonDown reports true but Button does not, and the next
        /// BeforeUpdate clears it again.
        /// </summary>
        public void ButtonSetDown( ButtonType buttonType )
        {
            button.buttonBuffer[ButtonTypeToInt(buttonType)].setStatus(GFCInputButton.ButtonStausTrigger);
        }

        /// <summary>
        /// The elements are structs, so callers must change them through the array index; a copy in
        /// a local variable would not write back.
        /// </summary>
        public GFCInputButton.ButtonBuffer[] buttonBuffer => button.buttonBuffer;

        /// <summary>
        /// Indexed through AxisTypeToInt, so L and LeftAxis read the same slot.
        /// </summary>
        public Vector2 Axis( AxisType axisType ) {
            return axis.axisBuffer[AxisTypeToInt(axisType)].status;
        }
        public GFCInputAxis.AxisBuffer[] axisBuffer => axis.axisBuffer;
        
        /// <summary>
        /// Static and reads the device directly, so it works even before Entry and returns
        /// Vector2.zero when no mouse is connected.
        /// </summary>
        public static Vector2 MousePosition() {
            if( Mouse.current == null ) {
                return Vector2.zero;
            }
            return Mouse.current.position.ReadValue();
        }

        public static Vector2 MouseDelta() {
            if( Mouse.current == null ) {
                return Vector2.zero;
            }
            return Mouse.current.delta.ReadValue();
        }

        /// <summary>
        /// Also true when no mouse is connected, since MouseDelta then returns zero; the idle
        /// counter in AfterUpdate can therefore still run out.
        /// </summary>
        public static bool IsMouseCursorStill => Mathf.Approximately(MouseDelta().magnitude, 0f);

        /// <summary>
        /// The setter notifies the visibility callback only when the value actually changes, so
        /// AfterUpdate can assign it on every update without repeated calls.
        /// </summary>
        private bool IsMouseStale
        {
            get { return m_bIsMouseStale; }
            set
            {
                if(value == m_bIsMouseStale)
                {
                    return;
                }

                m_bIsMouseStale = value;
                RecalcMouseCursorVisiblility();
            }
        }

        public bool IsInMouseBlockedSequence
        {
            get { return m_bIsInMouseBlockedSequence; }
            set
            {
                if(value == m_bIsInMouseBlockedSequence)
                {
                    return;
                }

                m_bIsInMouseBlockedSequence = value;
                RecalcMouseCursorVisiblility();
            }
        }

        /// <summary>
        /// Replaces any earlier listener. It receives true when the cursor should be shown.
        /// </summary>
        public void RegisterMouseCursorVisibilityCallback( Action<bool> _mouseCursorVisibilityCallback )
        {
            m_mouseCursorVisibilityCallback = _mouseCursorVisibilityCallback;
        }

        /// <summary>
        /// Visible only when the mouse is not idle and no blocked sequence is active; for example
        /// stale = false and blocked = true gives false.
        /// </summary>
        private void RecalcMouseCursorVisiblility()
        {
            if(m_mouseCursorVisibilityCallback != null) { m_mouseCursorVisibilityCallback.Invoke((!IsMouseStale) && !IsInMouseBlockedSequence); }
        }

        //        マウスホイール情報, 1回動かした時の移動量は不定値 x,y両方
        public static Vector2 MouseWheel() {
            if (Mouse.current == null)
            {
                return Vector2.zero;
            }

            return Mouse.current.scroll.ReadValue();
        }

        
        /// <summary>
        /// The mouse queries read flags that GFCInputMouse.updateAfter rebuilds by polling the
        /// device on each update, not from action callbacks.
        /// </summary>
        public bool MouseButtonDown(MouseButtonType button)
        {
            return mouse.mouseButtonBuffer[(int)button].checkStatus(GFCInputMouse.ButtonStausTrigger);
        }

        public bool MouseButton(MouseButtonType button)
        {
            return mouse.mouseButtonBuffer[(int)button].checkStatus(GFCInputMouse.ButtonStausHold);
        }

        public bool MouseButtonRelease(MouseButtonType button)
        {
            return mouse.mouseButtonBuffer[(int)button].checkStatus(GFCInputMouse.ButtonStausRelease);
        }

        /// <summary>
        /// Set for one update when a button is released within the Input System's default tap time
        /// of being pressed.
        /// </summary>
        public bool MouseButtonTap(MouseButtonType button)
        {
            return mouse.mouseButtonBuffer[(int)button].checkStatus(GFCInputMouse.ButtonStausTap);
        }

        public float MouseButtonHoldTimer(MouseButtonType button)
        {
            return 0f;
        }

        /// <summary>
        /// Touch.activeFingers needs EnhancedTouchSupport enabled, which happens in the onEnable
        /// subscription set up by Entry.
        /// </summary>
        public ReadOnlyArray<Finger> FingerActiveArray()
        {
            return Touch.activeFingers;
        }

        /// <summary>
        /// The point and gesture queries below forward to the GFCInputPoint created in Entry with a
        /// reference back to this object.
        /// </summary>
        public int PointCount()
        {
            return point.PointCount();
        }

        public bool PointIsDown()
        {
            return point.PointIsDown();
        }
        
        public bool PointIsPress()
        {
            return point.PointIsPress();
        }

        public bool PointPosition(out Vector2 position)
        {
            return point.PointPosition(out position);
        }

        public bool PointDelta(out Vector2 delta)
        {
            return point.PointDelta(out delta);
        }

        public bool PointIsTap()
        {
            return point.PointIsTap();
        }

        public bool PointIsRelease()
        {
            return point.PointIsRelease();
        }
        
        public bool PointGestureIsWTap()
        {
            return point.PointGestureIsWTap();
        }

        public bool PointGestureIsWTap(out Vector2 startPosition)
        {
            return point.PointGestureIsWTap(out startPosition);
        }

        public bool PointGestureIsWTapPress()
        {
            return point.PointGestureIsWTapPress();
        }

        public bool PointGestureIsWTapPress(out Vector2 startPosition,out Vector2 currentPosition)
        {
            return point.PointGestureIsWTapPress(out startPosition,out currentPosition);
        }

        public bool PointGestureRotation(out float degreeAngle)
        {
            return point.PointGestureRotation(out degreeAngle);
        }

        public bool PointGestureFlick(out float degreeAngle)
        {
            return point.PointGestureFlick(out degreeAngle);
        }

        public bool PointGestureFlick(out Vector2 v)
        {
            return point.PointGestureFlick(out v);
        }

        /// <summary>
        /// Reports only that a touchscreen device exists, not that it was used.
        /// </summary>
        public bool IsUsingTouchDevice()
        {
            return Touchscreen.current != null;
        }

        /// <summary>
        /// True only when a TouchSimulation instance exists and is enabled.
        /// </summary>
        internal bool IsTouchTouchSimulation()
        {
            if( TouchSimulation.instance != null && TouchSimulation.instance.enabled )
                return true;

            return false;
        }


        // コールバック用

        public void OnButton00(InputAction.CallbackContext context)
        {
            button.buttonBuffer[0].UpdateBuffer(context);
        }

        public void OnButton01(InputAction.CallbackContext context)
        {
            button.buttonBuffer[1].UpdateBuffer(context);
        }
    
        public void OnButton02(InputAction.CallbackContext context)
        {
            button.buttonBuffer[2].UpdateBuffer(context);
        }

        public void OnButton03(InputAction.CallbackContext context)
        {
            button.buttonBuffer[3].UpdateBuffer(context);
        }

        public void OnButton04(InputAction.CallbackContext context)
        {
            button.buttonBuffer[4].UpdateBuffer(context);
        }

        public void OnButton05(InputAction.CallbackContext context)
        {
            button.buttonBuffer[5].UpdateBuffer(context);
        }
        public void OnButton06(InputAction.CallbackContext context)
        {
            button.buttonBuffer[6].UpdateBuffer(context);
        }
        public void OnButton07(InputAction.CallbackContext context)
        {
            button.buttonBuffer[7].UpdateBuffer(context);
        }
        public void OnButton08(InputAction.CallbackContext context)
        {
            button.buttonBuffer[8].UpdateBuffer(context);
        }
        public void OnButton09(InputAction.CallbackContext context)
        {
            button.buttonBuffer[9].UpdateBuffer(context);
        }
        public void OnButton10(InputAction.CallbackContext context)
        {
            button.buttonBuffer[(int)ButtonType.Button10].UpdateBuffer(context);
        }
        public void OnAxisRightYPlus(InputAction.CallbackContext context)
        {
            button.buttonBuffer[(int)ButtonType.AxisRightYPlus].UpdateBuffer(context);
        }
        public void OnAxisRightYMinus(InputAction.CallbackContext context)
        {
            button.buttonBuffer[(int)ButtonType.AxisRightYMinus].UpdateBuffer(context);
        }
        public void OnKey_1(InputAction.CallbackContext context)
        {
            button.buttonBuffer[(int)ButtonType.Key_1].UpdateBuffer(context);
        }
        public void OnKey_2(InputAction.CallbackContext context)
        {
            button.buttonBuffer[(int)ButtonType.Key_2].UpdateBuffer(context);
        }
        public void OnKey_3(InputAction.CallbackContext context)
        {
            button.buttonBuffer[(int)ButtonType.Key_3].UpdateBuffer(context);
        }
        public void OnKey_4(InputAction.CallbackContext context)
        {
            button.buttonBuffer[(int)ButtonType.Key_4].UpdateBuffer(context);
        }
        public void OnSystem00(InputAction.CallbackContext context)
        {
            button.buttonBuffer[(int)ButtonType.System00].UpdateBuffer(context);
        }
        public void OnSystem01(InputAction.CallbackContext context)
        {
            button.buttonBuffer[(int)ButtonType.System01].UpdateBuffer(context);
        }
        /// <summary>
        /// Each direction updates its own button slot and also one component of the DigitalPad axis
        /// slot: Up and Down share Y, Left and Right share X.
        /// </summary>
        public void OnDigitalPadUp(InputAction.CallbackContext context)
        {
            float value = context.ReadValue<float>();

            button.buttonBuffer[(int)ButtonType.PadUp].UpdateBuffer(context);
            axis.axisBuffer[(int)AxisType.DigitalPad].SetBufferY(value);
        }
        public void OnDigitalPadDown(InputAction.CallbackContext context)
        {
            float value = context.ReadValue<float>();

            button.buttonBuffer[(int)ButtonType.PadDown].UpdateBuffer(context);
            axis.axisBuffer[(int)AxisType.DigitalPad].SetBufferY(value);
        }
        public void OnDigitalPadLeft(InputAction.CallbackContext context)
        {
            float value = context.ReadValue<float>();

            button.buttonBuffer[(int)ButtonType.PadLeft].UpdateBuffer(context);
            axis.axisBuffer[(int)AxisType.DigitalPad].SetBufferX(value);
        }
        public void OnDigitalPadRight(InputAction.CallbackContext context)
        {
            float value = context.ReadValue<float>();

            button.buttonBuffer[(int)ButtonType.PadRight].UpdateBuffer(context);
            axis.axisBuffer[(int)AxisType.DigitalPad].SetBufferX(value);
        }
        /// <summary>
        /// Stick callbacks write only the axis buffer; no button slot tracks the left stick.
        /// </summary>
        public void OnLeftAxisX(InputAction.CallbackContext context)
        {
            float value = context.ReadValue<float>();

            axis.axisBuffer[(int)AxisType.LeftAxis].SetBufferX(value);
        }
        public void OnLeftAxisY(InputAction.CallbackContext context)
        {
            float value = context.ReadValue<float>();

            axis.axisBuffer[(int)AxisType.LeftAxis].SetBufferY(value);
        }
        public void OnRightAxisX(InputAction.CallbackContext context)
        {
            float value = context.ReadValue<float>();

            axis.axisBuffer[(int)AxisType.RightAxis].SetBufferX(value);
        }
        public void OnRightAxisY(InputAction.CallbackContext context)
        {
            float value = context.ReadValue<float>();

            axis.axisBuffer[(int)AxisType.RightAxis].SetBufferY(value);
        }

        public void OnRightAxisXY(InputAction.CallbackContext context)
        {
       
        }

        /// <summary>
        /// Created in Entry and disposed in Remove; the Main map is enabled only by the onEnable
        /// subscription, not by Entry itself.
        /// </summary>
        public InputSystemActions m_input;

        /// <summary>
        /// Holds the enable, disable and focus subscriptions so that Remove can drop all of them at
        /// once.
        /// </summary>
        private readonly CompositeDisposable m_subscriptions = new CompositeDisposable();

        /// <summary>
        /// Callbacks are registered and the helpers built before any update hook is attached, so
        /// BeforeUpdate and AfterUpdate never run against null helpers.
        /// </summary>
        public override void Entry( GameFrame gameFrame )
        {
            m_input = new InputSystemActions();
            m_input.Main.SetCallbacks( this );

            button = new GFCInputButton();
            axis = new GFCInputAxis();
            mouse = new GFCInputMouse();
            point = new GFCInputPoint( this );

            // These are static Input System events. They keep this object referenced and running
            // until Remove unhooks them.
            InputSystem.onBeforeUpdate += BeforeUpdate;
            InputSystem.onAfterUpdate += AfterUpdate;
            InputSystem.onDeviceChange += ChangeDevice;
            
            gameFrame.entryPoints.onEnable.Subscribe(_ =>
            {
                m_input.Main.Enable();
                EnhancedTouchSupport.Enable();

                // The buffers are reset after enabling, and after disabling, so Hold flags from
                // before the switch do not carry over.
                ResetBuffer();
            }).AddTo(m_subscriptions);
            
            gameFrame.entryPoints.onDisable.Subscribe(_ =>
            {
                EnhancedTouchSupport.Disable();
                m_input.Main.Disable();

                ResetBuffer();
            }).AddTo(m_subscriptions);

            // Losing focus clears button and axis state so a button held at that moment is not
            // reported as held afterwards. Regaining focus re-sends the current cursor visibility.
            gameFrame.entryPoints.onApplicationFocus.Subscribe(hasFocus =>
            {
                if( !hasFocus )
                    ResetBuffer();
                if( hasFocus )
                    RecalcMouseCursorVisiblility();
            }).AddTo(m_subscriptions);
            
            SetReady();
        }

        public override void Remove()
        {
            // Cleared first so that no visibility callback fires during teardown.
            m_mouseCursorVisibilityCallback = null;

            InputSystem.onBeforeUpdate -= BeforeUpdate;
            InputSystem.onAfterUpdate -= AfterUpdate;
            InputSystem.onDeviceChange -= ChangeDevice;
            // AfterUpdate no longer runs to stop a running vibration when its time is up.
            StopVibration();

            // UniRx's CompositeDisposable.Clear disposes the three entry-point subscriptions, so
            // the enable, disable and focus handlers stop firing.
            m_subscriptions.Clear();

            // Null-conditional, so Remove still finishes when m_input was never created.
            m_input?.Main.Disable();
            m_input?.Dispose();
        }

        /// <summary>
        /// Matches the delta to the Input System's update mode; in any other mode, such as manual
        /// processing, it returns 0 and timers driven by it do not advance.
        /// </summary>
        internal float GetDeltaTime()
        {
            if( InputSystem.settings.updateMode == InputSettings.UpdateMode.ProcessEventsInDynamicUpdate )
                return Time.deltaTime;
            if( InputSystem.settings.updateMode == InputSettings.UpdateMode.ProcessEventsInFixedUpdate)
                return Time.fixedDeltaTime;

            return 0f;
        }

        /// <summary>
        /// AfterUpdate uses this unscaled variant, so vibration length and the idle timeout ignore
        /// Time.timeScale.
        /// </summary>
        internal float GetUnscaledDeltaTime()
        {
            if( InputSystem.settings.updateMode == InputSettings.UpdateMode.ProcessEventsInDynamicUpdate )
                return Time.unscaledDeltaTime;
            if( InputSystem.settings.updateMode == InputSettings.UpdateMode.ProcessEventsInFixedUpdate )
                return Time.fixedUnscaledDeltaTime;

            return 0f;
        }

        /// <summary>
        /// Runs before the Input System processes the update's events, so edge flags set by the
        /// callbacks live for exactly one update.
        /// </summary>
        void BeforeUpdate()
        {
            button.updateBefore();
            axis.updateBefore();
            mouse.updateBefore();
            point.updateBefore();
        }

        void AfterUpdate()
        {
            var deltaTime = GetUnscaledDeltaTime();

            button.updateAfter();
            axis.updateAfter();
            mouse.updateAfter();
            point.updateAfter();

            UpdateVibration(deltaTime);

            // The cursor becomes stale once the counter goes strictly above 5 seconds with no
            // movement and no point press, e.g. after about 301 updates of 1/60 s. Any movement or
            // press resets it and shows the cursor again.
            if( IsMouseCursorStill && (!PointIsPress()) )
            {
                // Once stale, the counter stops growing until the next movement or press resets
                // it.
                if( !IsMouseStale )
                {
                    m_fMouseStaleCounter += deltaTime;
                    if( m_fMouseStaleCounter > 5f )
                        IsMouseStale = true;
                }
            }
            else
            {
                m_fMouseStaleCounter = 0f;
                IsMouseStale = false;
            }
        }

        void ChangeDevice(InputDevice device, InputDeviceChange change)
        {
        }

        /// <summary>
        /// Resets only buttons and axes. Mouse flags are rebuilt from the device in the next
        /// AfterUpdate, and point state is not touched here.
        /// </summary>
        public void ResetBuffer()
        {
            button.ResetBuffer();
            axis.ResetBuffer();
        }
    }
}
