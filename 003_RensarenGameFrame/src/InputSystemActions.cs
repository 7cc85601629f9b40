// The class Unity's Input System generates from the project's input actions asset, which did not ship with the
// code: maps Main (what GFCInput reads) and UI (what 001_App reads), with plain keyboard and gamepad bindings.
// Bindings carry the asset's binding groups, which 001_App's rebinding masks by: gamepad "PcMacWithoutKeyboard",
// keyboard and mouse "PCMac", and the UI's OK/Cancel gamepad bindings also "OKCancel".
// Button slots follow GFCInput.ButtonType's aliases: Button00 = A/Circle (east), Button01 = B/Cross (south), ...
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rensaren.GameFrame
{
    public partial class @InputSystemActions : IInputActionCollection2, IDisposable
    {
        /// <summary>
        /// The asset is created in code by the constructor and belongs to this instance; every map,
        /// lookup, enumeration and Enable/Disable call goes through it, and Dispose destroys it.
        /// </summary>
        public InputActionAsset asset { get; }

        /// <summary>
        /// Add order matters: the static Hook pairs callbacks with actions by index. The Main list
        /// in MainActions.Hook must therefore follow the same order as the Add and AddAction calls
        /// here, 28 actions from Button00 to Key_4. The UI list must likewise run Submit, then
        /// Cancel.
        /// </summary>
        public @InputSystemActions()
        {
            // The asset is made at runtime rather than loaded from the project, so it exists once
            // per instance and must be destroyed through Dispose.
            asset = ScriptableObject.CreateInstance<InputActionAsset>();
            asset.name = "InputSystemActions";
            var main = asset.AddActionMap("Main");
            Add(main, "Button00", "<Gamepad>/buttonEast", "<Keyboard>/escape");
            Add(main, "Button01", "<Gamepad>/buttonSouth", "<Keyboard>/space");
            Add(main, "Button02", "<Gamepad>/buttonNorth", "<Keyboard>/c");
            Add(main, "Button03", "<Gamepad>/buttonWest", "<Keyboard>/v");
            Add(main, "Button04", "<Gamepad>/leftShoulder", "<Keyboard>/q");
            Add(main, "Button05", "<Gamepad>/rightShoulder", "<Keyboard>/e");
            Add(main, "Button06", "<Gamepad>/leftTrigger", "<Keyboard>/1");
            Add(main, "Button07", "<Gamepad>/rightTrigger", "<Keyboard>/3");
            Add(main, "Button08", "<Gamepad>/leftStickPress", "<Keyboard>/f");
            Add(main, "Button09", "<Gamepad>/rightStickPress", "<Keyboard>/g");
            // With a null pad path, AddAction gets no binding, so Button10 is bound only to the
            // tab key.
            Add(main, "Button10", null, "<Keyboard>/tab");
            Add(main, "System00", "<Gamepad>/select", "<Keyboard>/backspace");
            Add(main, "System01", "<Gamepad>/start", "<Keyboard>/enter");
            // Down and Left give -1, so the digital pad axis they share with Up and Right is signed.
            Add(main, "DigitalPadUp", "<Gamepad>/dpad/up", "<Keyboard>/upArrow");
            Add(main, "DigitalPadDown", "<Gamepad>/dpad/down", "<Keyboard>/downArrow", "invert");
            Add(main, "DigitalPadLeft", "<Gamepad>/dpad/left", "<Keyboard>/leftArrow", "invert");
            Add(main, "DigitalPadRight", "<Gamepad>/dpad/right", "<Keyboard>/rightArrow");
            // These axis actions are Value type with gamepad bindings only, so no keyboard key
            // drives them.
            main.AddAction("LeftAxisX", InputActionType.Value, "<Gamepad>/leftStick/x", groups: GamePadGroup);
            main.AddAction("LeftAxisY", InputActionType.Value, "<Gamepad>/leftStick/y", groups: GamePadGroup);
            main.AddAction("RightAxisX", InputActionType.Value, "<Gamepad>/rightStick/x", groups: GamePadGroup);
            main.AddAction("RightAxisY", InputActionType.Value, "<Gamepad>/rightStick/y", groups: GamePadGroup);
            // Bound to the whole stick rather than one axis, this action reads both stick axes
            // together as a two-component value.
            main.AddAction("RightAxisXY", InputActionType.Value, "<Gamepad>/rightStick", groups: GamePadGroup);
            // With a null key path, Add adds no keyboard binding; these two directions exist only
            // on the gamepad.
            Add(main, "AxisRightYPlus", "<Gamepad>/rightStick/up", null);
            Add(main, "AxisRightYMinus", "<Gamepad>/rightStick/down", null);
            // Keys 1 and 3 are also bound to Button06 and Button07 above, so pressing either key
            // fires both actions.
            Add(main, "Key_1", null, "<Keyboard>/1");
            Add(main, "Key_2", null, "<Keyboard>/2");
            Add(main, "Key_3", null, "<Keyboard>/3");
            Add(main, "Key_4", null, "<Keyboard>/4");
            var ui = asset.AddActionMap("UI");
            // The groups string lists both groups separated by ';', so the pad binding stays when
            // a mask names either the gamepad group or OKCancel.
            Add(ui, "Submit", "<Gamepad>/buttonSouth", "<Keyboard>/enter", padGroups: GamePadGroup + ";" + OKCancelGroup);
            Add(ui, "Cancel", "<Gamepad>/buttonEast", "<Keyboard>/escape", padGroups: GamePadGroup + ";" + OKCancelGroup);

            // The maps were added just above, so these lookups resolve; throwIfNotFound makes a
            // renamed map fail here at construction rather than later as a null.
            m_Main = asset.FindActionMap("Main", throwIfNotFound: true);
            m_UI = asset.FindActionMap("UI", throwIfNotFound: true);
        }

        /// <summary>
        /// These strings must match the binding group names that rebinding masks by; a binding
        /// whose group is misspelt is dropped by any mask on the correct name.
        /// </summary>
        const string GamePadGroup = "PcMacWithoutKeyboard", KeyboardMouseGroup = "PCMac", OKCancelGroup = "OKCancel";

        /// <summary>
        /// Makes a Button action whose binding is the pad path in padGroups, with any processors.
        /// It then adds the key path, when given, as a second binding in the keyboard and mouse
        /// group. padGroups defaults to the gamepad group alone.
        /// </summary>
        static void Add(InputActionMap map, string name, string padPath, string keyPath, string processors = null, string padGroups = GamePadGroup)
        {
            var action = map.AddAction(name, InputActionType.Button, padPath, processors: processors, groups: padGroups);
            if (keyPath != null) action.AddBinding(keyPath, groups: KeyboardMouseGroup);
        }

        /// <summary>
        /// After this the asset is gone, and the wrappers and actions from this instance can no
        /// longer be used.
        /// </summary>
        public void Dispose() { UnityEngine.Object.Destroy(asset); }
        public bool Contains(InputAction action) => asset.Contains(action);
        public IEnumerator<InputAction> GetEnumerator() => asset.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Enable() { asset.Enable(); }
        public void Disable() { asset.Disable(); }
        /// <summary>
        /// With the default throwIfNotFound of false, an unknown name gives null instead of an
        /// exception.
        /// </summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false) => asset.FindAction(actionNameOrId, throwIfNotFound);

        // Hooks callbacks[i] to the map's i-th action, for started, performed and canceled.
        static void Hook(InputActionMap map, bool add, params Action<InputAction.CallbackContext>[] callbacks)
        {
            for (int i = 0; i < callbacks.Length; ++i)
            {
                var action = map.actions[i];
                // Removal relies on delegate equality: a method group from the same object and
                // method equals the one added earlier, so the -= branch detaches what the +=
                // branch attached.
                if (add) { action.started += callbacks[i]; action.performed += callbacks[i]; action.canceled += callbacks[i]; }
                else { action.started -= callbacks[i]; action.performed -= callbacks[i]; action.canceled -= callbacks[i]; }
            }
        }

        // Main
        private readonly InputActionMap m_Main;
        /// <summary>
        /// This field lives on the wrapper, not in the struct, so every MainActions copy sees which
        /// callback object is hooked to Main.
        /// </summary>
        private IMainActions m_MainActionsCallbackInterface;
        public struct MainActions
        {
            private @InputSystemActions m_Wrapper;
            public MainActions(@InputSystemActions wrapper) { m_Wrapper = wrapper; }
            /// <summary>
            /// Each property read looks the action up by name in the map, so a name here must match
            /// the name given to Add in the constructor.
            /// </summary>
            public InputAction @Button00 => Get().FindAction("Button00");
            public InputAction @Button01 => Get().FindAction("Button01");
            public InputAction @Button02 => Get().FindAction("Button02");
            public InputAction @Button03 => Get().FindAction("Button03");
            public InputAction @Button04 => Get().FindAction("Button04");
            public InputAction @Button05 => Get().FindAction("Button05");
            public InputAction @Button06 => Get().FindAction("Button06");
            public InputAction @Button07 => Get().FindAction("Button07");
            public InputAction @Button08 => Get().FindAction("Button08");
            public InputAction @Button09 => Get().FindAction("Button09");
            public InputAction @Button10 => Get().FindAction("Button10");
            public InputAction @System00 => Get().FindAction("System00");
            public InputAction @System01 => Get().FindAction("System01");
            public InputAction @DigitalPadUp => Get().FindAction("DigitalPadUp");
            public InputAction @DigitalPadDown => Get().FindAction("DigitalPadDown");
            public InputAction @DigitalPadLeft => Get().FindAction("DigitalPadLeft");
            public InputAction @DigitalPadRight => Get().FindAction("DigitalPadRight");
            public InputAction @LeftAxisX => Get().FindAction("LeftAxisX");
            public InputAction @LeftAxisY => Get().FindAction("LeftAxisY");
            public InputAction @RightAxisX => Get().FindAction("RightAxisX");
            public InputAction @RightAxisY => Get().FindAction("RightAxisY");
            public InputAction @RightAxisXY => Get().FindAction("RightAxisXY");
            public InputAction @AxisRightYPlus => Get().FindAction("AxisRightYPlus");
            public InputAction @AxisRightYMinus => Get().FindAction("AxisRightYMinus");
            public InputAction @Key_1 => Get().FindAction("Key_1");
            public InputAction @Key_2 => Get().FindAction("Key_2");
            public InputAction @Key_3 => Get().FindAction("Key_3");
            public InputAction @Key_4 => Get().FindAction("Key_4");
            public InputActionMap Get() { return m_Wrapper.m_Main; }
            public void Enable() { Get().Enable(); }
            public void Disable() { Get().Disable(); }
            public bool enabled => Get().enabled;
            /// <summary>
            /// This lets a MainActions be passed wherever an InputActionMap is expected, resolving
            /// to the wrapper's Main map.
            /// </summary>
            public static implicit operator InputActionMap(MainActions set) { return set.Get(); }
            /// <summary>
            /// Unhooks the current instance before storing and hooking the new one, so a second
            /// call replaces the first rather than doubling callbacks; passing null only unhooks.
            /// For example, SetCallbacks(a) then SetCallbacks(b) leaves only b attached.
            /// </summary>
            public void SetCallbacks(IMainActions instance)
            {
                if (m_Wrapper.m_MainActionsCallbackInterface != null) Hook(Get(), m_Wrapper.m_MainActionsCallbackInterface, false);
                m_Wrapper.m_MainActionsCallbackInterface = instance;
                if (instance != null) Hook(Get(), instance, true);
            }
            /// <summary>
            /// The 28 method groups are listed in the constructor's action order, so OnButton00
            /// reaches Button00 and OnKey_4 reaches Key_4; inserting an action in one list and not
            /// the other shifts every later callback onto the wrong action.
            /// </summary>
            static void Hook(InputActionMap map, IMainActions i, bool add) => @InputSystemActions.Hook(map, add,
                i.OnButton00, i.OnButton01, i.OnButton02, i.OnButton03, i.OnButton04, i.OnButton05, i.OnButton06, i.OnButton07,
                i.OnButton08, i.OnButton09, i.OnButton10, i.OnSystem00, i.OnSystem01, i.OnDigitalPadUp, i.OnDigitalPadDown,
                i.OnDigitalPadLeft, i.OnDigitalPadRight, i.OnLeftAxisX, i.OnLeftAxisY, i.OnRightAxisX, i.OnRightAxisY, i.OnRightAxisXY,
                i.OnAxisRightYPlus, i.OnAxisRightYMinus, i.OnKey_1, i.OnKey_2, i.OnKey_3, i.OnKey_4);
        }
        public MainActions @Main => new MainActions(this);

        // UI
        private readonly InputActionMap m_UI;
        /// <summary>
        /// Holds the callback object hooked to UI, shared by every UIActions copy like the Main
        /// field.
        /// </summary>
        private IUIActions m_UIActionsCallbackInterface;
        public struct UIActions
        {
            private @InputSystemActions m_Wrapper;
            public UIActions(@InputSystemActions wrapper) { m_Wrapper = wrapper; }
            public InputAction @Submit => Get().FindAction("Submit");
            public InputAction @Cancel => Get().FindAction("Cancel");
            public InputActionMap Get() { return m_Wrapper.m_UI; }
            public void Enable() { Get().Enable(); }
            public void Disable() { Get().Disable(); }
            public bool enabled => Get().enabled;
            public static implicit operator InputActionMap(UIActions set) { return set.Get(); }
            /// <summary>
            /// Works like the Main version: the previous instance is unhooked, then the new one is
            /// stored and hooked, and null leaves the map with no callbacks.
            /// </summary>
            public void SetCallbacks(IUIActions instance)
            {
                if (m_Wrapper.m_UIActionsCallbackInterface != null) Hook(Get(), m_Wrapper.m_UIActionsCallbackInterface, false);
                m_Wrapper.m_UIActionsCallbackInterface = instance;
                if (instance != null) Hook(Get(), instance, true);
            }
            /// <summary>
            /// OnSubmit and OnCancel follow the UI map's action order, Submit first, then Cancel.
            /// </summary>
            static void Hook(InputActionMap map, IUIActions i, bool add) => @InputSystemActions.Hook(map, add, i.OnSubmit, i.OnCancel);
        }
        public UIActions @UI => new UIActions(this);

        /// <summary>
        /// Each method receives the started, performed and canceled callbacks of its action, since
        /// Hook attaches it to all three.
        /// </summary>
        public interface IMainActions
        {
            void OnButton00(InputAction.CallbackContext context);
            void OnButton01(InputAction.CallbackContext context);
            void OnButton02(InputAction.CallbackContext context);
            void OnButton03(InputAction.CallbackContext context);
            void OnButton04(InputAction.CallbackContext context);
            void OnButton05(InputAction.CallbackContext context);
            void OnButton06(InputAction.CallbackContext context);
            void OnButton07(InputAction.CallbackContext context);
            void OnButton08(InputAction.CallbackContext context);
            void OnButton09(InputAction.CallbackContext context);
            void OnButton10(InputAction.CallbackContext context);
            void OnSystem00(InputAction.CallbackContext context);
            void OnSystem01(InputAction.CallbackContext context);
            void OnDigitalPadUp(InputAction.CallbackContext context);
            void OnDigitalPadDown(InputAction.CallbackContext context);
            void OnDigitalPadLeft(InputAction.CallbackContext context);
            void OnDigitalPadRight(InputAction.CallbackContext context);
            void OnLeftAxisX(InputAction.CallbackContext context);
            void OnLeftAxisY(InputAction.CallbackContext context);
            void OnRightAxisX(InputAction.CallbackContext context);
            void OnRightAxisY(InputAction.CallbackContext context);
            void OnRightAxisXY(InputAction.CallbackContext context);
            void OnAxisRightYPlus(InputAction.CallbackContext context);
            void OnAxisRightYMinus(InputAction.CallbackContext context);
            void OnKey_1(InputAction.CallbackContext context);
            void OnKey_2(InputAction.CallbackContext context);
            void OnKey_3(InputAction.CallbackContext context);
            void OnKey_4(InputAction.CallbackContext context);
        }
        public interface IUIActions
        {
            void OnSubmit(InputAction.CallbackContext context);
            void OnCancel(InputAction.CallbackContext context);
        }
    }
}
