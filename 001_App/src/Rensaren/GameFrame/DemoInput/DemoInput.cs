/*
 * Builds a live input monitor panel. Three tables pair a display label with an updater lambda that
 * reads the GFCInput cartridge and writes into a status widget. Start fetches the cartridge,
 * builds the tables, and waits for GameFrame to be ready. It then clones one template widget per
 * table entry under PanelRoot, hides the templates, and loops forever, calling every pack's update
 * once per frame. A pack's ctrl is null until its instancing method runs, so updates must follow
 * instancing. Button packs clear their value before each update, while axis and values packs keep
 * whatever was last written.
 */
using System;
using System.Collections;
using Rensaren.GameFrame.Cartridge;
using UnityEngine;

namespace Rensaren.GameFrame.DemoInput
{
    /// <summary>
    /// 入力系デモ。
    /// </summary>
    public class DemoInput : MonoBehaviour
    {
        // 見た目展開系
        [SerializeField] private GameObject PanelRoot;
        /// <summary>
        /// Templates cloned once per table entry; they are deactivated after cloning so only the
        /// clones show.
        /// </summary>
        [SerializeField] private GameObject ButtonStatusOriginal;
        [SerializeField] private GameObject AxisStatusOriginal;
        [SerializeField] private GameObject ValuesStatusOriginal;


        /// <summary>
        /// Assigned at the top of Start; the table lambdas read this field when invoked, not when
        /// created.
        /// </summary>
        private GFCInput appInput;

        #region テーブル情報
        private InputAxisPack[] GetInputAxisTable()
        {
            // 入力情報レベルの重複コードを抽象化。
            System.Action<InputAxisStatus, GFCInput.AxisType> axisFunction = (ctrl, type) =>
            {
                // Copies the cartridge's axis vector into the widget, which then positions its
                // pointer from these fields.
                Vector2 axis = appInput.Axis(type);
                ctrl.xAxis = axis.x;
                ctrl.yAxis = axis.y;
            };
            Action<InputAxisStatus> gestureRotation = (ctrl) =>
            {
                float rotation = 0.0f;
                // The rotation is treated as degrees and turned into a unit direction vector; for
                // example 90 gives roughly (0, 1).
                if (appInput.PointGestureRotation(out rotation))
                {
                    ctrl.xAxis = Mathf.Cos((Mathf.PI / 180.0f) * rotation);
                    ctrl.yAxis = Mathf.Sin((Mathf.PI / 180.0f) * rotation);
                }
                else
                {
                    // With no rotation gesture this frame, the display returns to the centre.
                    ctrl.xAxis = 0.0f;
                    ctrl.yAxis = 0.0f;
                }
            };
            Action<InputAxisStatus> gestureFlick = (ctrl) =>
            {
                float angle = 0.0f;
                // There is no else branch, and axis packs do not clear their widget, so the last
                // flick direction stays shown until the next flick; an angle of 180 shows (-1, 0).
                if (appInput.PointGestureFlick(out angle))
                {
                    ctrl.xAxis = Mathf.Cos((Mathf.PI / 180.0f) * angle);
                    ctrl.yAxis = Mathf.Sin((Mathf.PI / 180.0f) * angle);
                }
            };

            // Table order sets the order in which widgets are cloned and parented under PanelRoot.
            InputAxisPack[] table =
            {
                new InputAxisPack("Left Axis", ctrl =>
                {
                    axisFunction(ctrl, GFCInput.AxisType.LeftAxis);
                }),
                new InputAxisPack("Right Axis", ctrl =>
                {
                    axisFunction(ctrl, GFCInput.AxisType.RightAxis);
                }),
                new InputAxisPack("GESRotation\n", ctrl =>
                {
                    gestureRotation(ctrl);
                }),
                new InputAxisPack("GESFlick\n", ctrl =>
                {
                    gestureFlick(ctrl);
                }),
            };
            return table;
        }

        private InputButtonPack[] GetInputButtonTable()
        {

            // 入力情報レベルの重複コードを抽象化。
            System.Action<InputStatus, GFCInput.ButtonType> buttonFunction = (ctrl, type) =>
            {
                // Down and release restore each indicator's full colour for one frame, after which
                // InputStatus fades it. Hold also shows 1.00; otherwise the value stays at the
                // 0.00 written by StatusAllClear before this runs.
                if (appInput.ButtonDown(type)) ctrl.SetViewDownImage();
                if (appInput.ButtonRelease(type)) ctrl.SetViewReleaseImage();
                if (appInput.Button(type))
                {
                    ctrl.SetViewHoldImage();
                    ctrl.SetValue(1.0f);
                }
            };
            // Same pattern as buttonFunction, but reads the mouse button queries.
            Action<InputStatus, GFCInput.MouseButtonType> moouseButtonFunction = (ctrl, type) =>
            {
                if (appInput.MouseButtonDown(type)) ctrl.SetViewDownImage();
                if (appInput.MouseButtonRelease(type)) ctrl.SetViewReleaseImage();
                if (appInput.MouseButton(type))
                {
                    ctrl.SetViewHoldImage();
                    ctrl.SetValue(1.0f);
                }
            };
            // Maps pointer tap, release and press onto the down, release and hold indicators.
            Action<InputStatus> pointFunction = (ctrl) =>
            {
                if (appInput.PointIsTap()) ctrl.SetViewDownImage();
                if (appInput.PointIsRelease()) ctrl.SetViewReleaseImage();
                if (appInput.PointIsPress())
                {
                    ctrl.SetViewHoldImage();
                    ctrl.SetValue(1.0f);
                }
            };
            // Only the down and hold indicators are driven, and no value is set, so the value text
            // stays at 0.00.
            Action<InputStatus> gestureFunction = (ctrl) =>
            {
                if (appInput.PointGestureIsWTap()) ctrl.SetViewDownImage();
                if (appInput.PointGestureIsWTapPress()) ctrl.SetViewHoldImage();
            };


            InputButtonPack[] table =
            {
                new InputButtonPack("Button00 \nswitch A\nPS4 ○", ctrl =>
                {
                    buttonFunction(ctrl, GFCInput.ButtonType.Button00);
                }),
                new InputButtonPack("Button01 \nswitch B\nPS4 ×", ctrl =>
                {
                    buttonFunction(ctrl, GFCInput.ButtonType.Button01);
                }),
                new InputButtonPack("Button02 \nswitch X\nPS4 △", ctrl =>
                {
                    buttonFunction(ctrl, GFCInput.ButtonType.Button02);
                }),
                new InputButtonPack("Button03 \nswitch Y\nPS4 □", ctrl =>
                {
                    buttonFunction(ctrl, GFCInput.ButtonType.Button03);
                }),
                new InputButtonPack("Button04 \nswitch ZR\nPS4 R1", ctrl =>
                {
                    buttonFunction(ctrl, GFCInput.ButtonType.Button04);
                }),
                new InputButtonPack("Button05 \nswitch ZL\nPS4 L1", ctrl =>
                {
                    buttonFunction(ctrl, GFCInput.ButtonType.Button05);
                }),
                new InputButtonPack("Button06 \nswitch ZTR\nPS4 R2", ctrl =>
                {
                    buttonFunction(ctrl, GFCInput.ButtonType.Button06);
                }),
                new InputButtonPack("Button07 \nswitch ZTL\nPS4 L2", ctrl =>
                {
                    buttonFunction(ctrl, GFCInput.ButtonType.Button07);
                }),
                new InputButtonPack("Button08 \nLeftStick", ctrl =>
                {
                    buttonFunction(ctrl, GFCInput.ButtonType.Button08);
                }),
                new InputButtonPack("Button09 \nRightStick", ctrl =>
                {
                    buttonFunction(ctrl, GFCInput.ButtonType.Button09);
                }),
                new InputButtonPack("Pad  Up", ctrl =>
                {
                    buttonFunction(ctrl, GFCInput.ButtonType.PadUp);
                }),
                new InputButtonPack("PadDown", ctrl =>
                {
                    buttonFunction(ctrl, GFCInput.ButtonType.PadDown);
                }),
                new InputButtonPack("PadLeft", ctrl =>
                {
                    buttonFunction(ctrl, GFCInput.ButtonType.PadLeft);
                }),
                new InputButtonPack("PadRight", ctrl =>
                {
                    buttonFunction(ctrl, GFCInput.ButtonType.PadRight);
                }),
                new InputButtonPack("System00", ctrl =>
                {
                    buttonFunction(ctrl, GFCInput.ButtonType.System00);
                }),
                new InputButtonPack("System01", ctrl =>
                {
                    buttonFunction(ctrl, GFCInput.ButtonType.System01);
                }),
                new InputButtonPack("Mouse\nLeft", ctrl =>
                {
                    moouseButtonFunction(ctrl, GFCInput.MouseButtonType.Left);
                }),
                new InputButtonPack("Mouse\nRight", ctrl =>
                {
                    moouseButtonFunction(ctrl, GFCInput.MouseButtonType.Right);
                }),
                new InputButtonPack("Mouse\nCenter", ctrl =>
                {
                    moouseButtonFunction(ctrl, GFCInput.MouseButtonType.Center);
                }),
                new InputButtonPack("Mouse\nForward", ctrl =>
                {
                    moouseButtonFunction(ctrl, GFCInput.MouseButtonType.Forward);
                }),
                new InputButtonPack("Mouse\nBack", ctrl =>
                {
                    moouseButtonFunction(ctrl, GFCInput.MouseButtonType.Back);
                }),
                new InputButtonPack("Point\n", ctrl =>
                {
                    pointFunction(ctrl);
                }),
                new InputButtonPack("Gesture\nWTap", ctrl =>
                {
                    gestureFunction(ctrl);
                }),
            };
            return table;
        }

        private InputValuesPack[] GetInputValuesTable()
        {
            System.Action<InputValuesStatus> valueFunction00 = (ctrl) =>
            {
                // Mouse queries are called statically on GFCInput, not through appInput.
                var mousePosition = GFCInput.MousePosition();
                ctrl.SetValue(0, "x", mousePosition.x);
                ctrl.SetValue(1, "y", mousePosition.y);
                // A null label makes InputValuesStatus hide slots 2 and 3, leaving only x and y
                // visible.
                ctrl.SetValue(2, null, 0.0f);
                ctrl.SetValue(3, null, 0.0f);
            };
            System.Action<InputValuesStatus> valueFunction01 = (ctrl) =>
            {
                var mouseDelta = GFCInput.MouseDelta();
                ctrl.SetValue(0, "x", mouseDelta.x);
                ctrl.SetValue(1, "y", mouseDelta.y);
                ctrl.SetValue(2, null, 0.0f);
                ctrl.SetValue(3, null, 0.0f);
            };
            System.Action<InputValuesStatus> valueFunction02 = (ctrl) =>
            {
                var mouseWheel = GFCInput.MouseWheel();
                ctrl.SetValue(0, "x", mouseWheel.x);
                ctrl.SetValue(1, "y", mouseWheel.y);
                ctrl.SetValue(2, null, 0.0f);
                ctrl.SetValue(3, null, 0.0f);
            };
            System.Action<InputValuesStatus> valueFunctionPointStatus = (ctrl) =>
            {
                int pointCut = appInput.PointCount();
                // Point count is shown as text in slot 0, and the other three slots are hidden.
                ctrl.SetValueFromString(0, "point cnt", pointCut.ToString());
                ctrl.SetValue(1, null, 0.0f);
                ctrl.SetValue(2, null, 0.0f);
                ctrl.SetValue(3, null, 0.0f);
            };
            System.Action<InputValuesStatus> valueFunctionPointPosition = (ctrl) =>
            {
                int pointCut = appInput.PointCount();
                ctrl.SetValueFromString(0, "point cnt", pointCut.ToString());

                Vector2 position;
                // When there is no position this frame, the slots show "---" instead of numbers.
                if (appInput.PointPosition(out position))
                {
                    ctrl.SetValueFromString(0, "posx", position.x.ToString());
                    ctrl.SetValueFromString(1, "posy", position.y.ToString());
                }
                else
                {
                    ctrl.SetValueFromString(0, "posx", "---");
                    ctrl.SetValueFromString(1, "posy", "---");
                }

                Vector2 delta;
                // Delta goes into slots 2 and 3, with the same "---" fallback when unavailable.
                if (appInput.PointDelta(out delta))
                {
                    ctrl.SetValueFromString(2, "deltax", delta.x.ToString());
                    ctrl.SetValueFromString(3, "deltay", delta.y.ToString());
                }
                else
                {
                    ctrl.SetValueFromString(2, "deltax", "---");
                    ctrl.SetValueFromString(3, "deltay", "---");
                }
            };
            InputValuesPack[] table =
            {
                new InputValuesPack("Mouse\nPosition", ctrl =>
                {
                    valueFunction00(ctrl);
                }),
                new InputValuesPack("Mouse\nDelta", ctrl =>
                {
                    valueFunction01(ctrl);
                }),
                new InputValuesPack("Mouse\nWheel", ctrl =>
                {
                    valueFunction02(ctrl);
                }),
                new InputValuesPack("PointStatus", ctrl =>
                {
                    valueFunctionPointStatus(ctrl);
                }),
                new InputValuesPack("PointPosition", ctrl =>
                {
                    valueFunctionPointPosition(ctrl);
                }),

            };
            return table;
        }

        #endregion テーブル情報

        /// <summary>
        /// Pairs a label with a button updater; ctrl is filled in by ButtonInstancing and is null
        /// before then.
        /// </summary>
        class InputButtonPack
        {
            public string name;
            public InputStatus ctrl;
            public System.Action<InputStatus> updater;
            public InputButtonPack(string name, System.Action<InputStatus> updater)
            {
                this.name = name;
                this.ctrl = null;
                this.updater = updater;
            }
            public void update()
            {
                // Resets the value text to 0.00 before the updater runs, so 1.00 appears only on
                // frames where the input is held.
                ctrl.StatusAllClear();
                updater(ctrl);
            }
        }
        /// <summary>
        /// Unlike the button pack, update does not clear the widget, so xAxis and yAxis keep their
        /// previous values when an updater leaves them unchanged.
        /// </summary>
        class InputAxisPack
        {
            public string name;
            public InputAxisStatus ctrl;
            public System.Action<InputAxisStatus> updater;
            public InputAxisPack(string name, System.Action<InputAxisStatus> updater)
            {
                this.name = name;
                this.ctrl = null;
                this.updater = updater;
            }
            public void update()
            {
                updater(ctrl);
            }
        }
        /// <summary>
        /// Values pack; its updaters set every slot themselves, so no clearing step is needed.
        /// </summary>
        class InputValuesPack
        {
            public string name;
            public InputValuesStatus ctrl;
            public System.Action<InputValuesStatus> updater;
            public InputValuesPack(string name, System.Action<InputValuesStatus> updater)
            {
                this.name = name;
                this.ctrl = null;
                this.updater = updater;
            }
            public void update()
            {
                updater(ctrl);
            }
        }


        /// <summary>
        /// インスタンス立ち上げ処理
        /// </summary>
        /// <returns></returns>
        private IEnumerator Start()
        {
            // Fetched before any lambda runs, because the lambdas in the tables built next read
            // appInput.
            appInput = GameFrame.GetCartridge<GFCInput>();

            var inputAxisTalbe = GetInputAxisTable();
            var inputButtonTalbe = GetInputButtonTable();
            var inputValuesTalbe = GetInputValuesTable();

            // Widgets are cloned only after GameFrame reports all parts ready.
            yield return GameFrame.AllReadyWait();

            // 生成
            for (int i = 0; i < inputAxisTalbe.Length; i++) AxisInstancing(inputAxisTalbe[i]);
            for (int i = 0; i < inputButtonTalbe.Length; i++) ButtonInstancing(inputButtonTalbe[i]);
            for (int i = 0; i < inputValuesTalbe.Length; i++) ValuesInstancing(inputValuesTalbe[i]);

            // Templates are hidden after all cloning, because each clone copies the template and
            // is then set active explicitly.
            ButtonStatusOriginal.SetActive(false);
            AxisStatusOriginal.SetActive(false);
            ValuesStatusOriginal.SetActive(false);

            // Runs once per frame for the life of this component; the coroutine stops only when
            // the component or its object is disabled or destroyed.
            while (true)
            {
                foreach (var pack in inputAxisTalbe) pack.update();
                foreach (var pack in inputButtonTalbe) pack.update();
                foreach (var pack in inputValuesTalbe) pack.update();
                yield return null;
            }
        }

        // 汎用アクティブ関数：ラベル系
        private void AxisInstancing(InputAxisPack pack)
        {
            // Instantiate copies the template, including its components; SetParent keeps the world
            // position.
            GameObject obj = UnityEngine.Object.Instantiate(AxisStatusOriginal);
            obj.transform.SetParent(PanelRoot.transform);
            obj.SetActive(true);
            // The template must carry an InputAxisStatus; otherwise ctrl is null and the next line
            // throws.
            var ctrl = obj.GetComponent<InputAxisStatus>();
            ctrl.buttonText.text = pack.name;
            // Linking the widget here is what makes the pack's update usable.
            pack.ctrl = ctrl;
        }
        private void ButtonInstancing(InputButtonPack pack)
        {
            GameObject obj = UnityEngine.Object.Instantiate(ButtonStatusOriginal);
            obj.transform.SetParent(PanelRoot.transform);
            obj.SetActive(true);
            // Same cloning steps as AxisInstancing, using the button template and InputStatus.
            var ctrl = obj.GetComponent<InputStatus>();
            ctrl.buttonText.text = pack.name;
            pack.ctrl = ctrl;
        }
        private void ValuesInstancing(InputValuesPack pack)
        {
            GameObject obj = UnityEngine.Object.Instantiate(ValuesStatusOriginal);
            obj.transform.SetParent(PanelRoot.transform);
            obj.SetActive(true);
            // Same cloning steps again, using the values template and InputValuesStatus.
            var ctrl = obj.GetComponent<InputValuesStatus>();
            ctrl.buttonText.text = pack.name;
            pack.ctrl = ctrl;
        }

    }
}
