/*
 * Defines the debug menu tree: an abstract base that holds the parent, children, name, GameObject
 * and key, plus button, directory, slider, text and toggle nodes. Each constructor asks DebugMenu
 * for a prefab instance of its MENU_TYPE, puts the title on the child named text, wires the Unity
 * UI event and passes itself and its parent to RegisterNode. The slider and toggle then build a
 * key from their ancestor names, read their starting value from dbgmenu.saveData with that key and
 * write each later change back under the same key.
 */
using System;
using System.Collections.Generic;

using Rensaren.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace Rensaren.GameFrame
{
    /**
     * @brief	ボタン
     */
    public class DebugMenuNodeButton : DebugMenuNodeBase
    {
        private UnityAction<object> m_callback;
        private object m_callback_arg;

        /// <summary>
        /// The argument is stored once and passed unchanged to the callback on every click.
        /// </summary>
        public	DebugMenuNodeButton (DebugMenu dbgmenu, DebugMenuNodeBase _parent, string _title, UnityAction<object> _callback = null, object _callback_arg = null)
        {
            gameObject = dbgmenu.InstantiateMenuGameObject (DebugMenu.MENU_TYPE.Button);
            name = _title;
            m_callback = _callback;
            m_callback_arg = _callback_arg;
            var o = gameObject;
            {
                o.GetComponent<Button> ().onClick.AddListener (callback);
                o.ExFindChild ("text").GetComponent<TMP_Text> ().text = _title;
            }
            dbgmenu.RegisterNode(_parent, this);
        }

        /// <summary>
        /// A null callback turns the click into a no-op.
        /// </summary>
        void callback ()
        {
            if (m_callback != null)
                m_callback(m_callback_arg);
        }
    }

    /**
     * ディレクトリ
     */
    public class DebugMenuNodeDirectory : DebugMenuNodeBase
    {
        private DebugMenu	m_dbgmenu;

        /// <summary>
        /// bRoot skips RegisterNode and leaves the root without a parent, so key building stops
        /// there.
        /// </summary>
        internal DebugMenuNodeDirectory(DebugMenu dbgmenu, DebugMenuNodeBase _parent, string _title, bool bRoot = false)
        {
            gameObject = dbgmenu.InstantiateMenuGameObject(DebugMenu.MENU_TYPE.Directory);
            name = _title;
            m_dbgmenu = dbgmenu;
            var o = gameObject;
            {
                o.GetComponent<Button> ().onClick.AddListener (onClick);
                o.ExFindChild ("text").GetComponent<TMP_Text> ().text = _title;
            }
            if (!bRoot)
            {
                dbgmenu.RegisterNode(_parent, this);
            }
        }

        void onClick ()
        {
            m_dbgmenu.SetActiveNode(this);
        }
    }
    /**
     * @brief	スライダー
     */
    public class DebugMenuNodeSlider : DebugMenuNodeBase
    {
        private DebugMenu m_dbgmenu;

        UnityAction<float> m_callback;
        TMP_Text m_value_text;

        public	DebugMenuNodeSlider (DebugMenu dbgmenu, DebugMenuNodeBase _parent, string _title, float range_min, float range_max, float initial_value, bool wholeNumbers, UnityAction<float> callback)
        {
            gameObject = dbgmenu.InstantiateMenuGameObject (DebugMenu.MENU_TYPE.Slider);
            name = _title;
            m_callback = callback;
            m_dbgmenu = dbgmenu;

            var o = gameObject;
            o.ExFindChild("text").GetComponent<TMP_Text>().text = _title;
            m_value_text = o.ExFindChild("valuetext").GetComponent<TMP_Text>();
            Slider s = o.ExFindChild("sliderbar").GetComponent<Slider>();
            // Range and wholeNumbers are set before the value, so the starting value is clamped to
            // [range_min, range_max] and rounded when wholeNumbers is true.
            s.minValue = range_min;
            s.maxValue = range_max;
            s.wholeNumbers = wholeNumbers;
            // The listener is attached before s.value is assigned below, so that assignment raises
            // value_change when the saved value differs from the prefab's slider value; that also
            // writes the value back to saveData.
            s.onValueChanged.AddListener(value_change);
            dbgmenu.RegisterNode(_parent, this);
            // The key reads the parent chain, so it is built only after RegisterNode has received
            // the parent.
            GenerateUniqKey();
            // A saved value for this key replaces initial_value; on the first run, initial_value
            // is stored instead.
            initial_value = dbgmenu.saveData.Float(uniqkey, initial_value);
            m_value_text.text = initial_value.ToString();
            s.value = initial_value;

            // Called directly so the owner receives the starting value even when the slider
            // assignment raised no change.
            if (callback != null)
                callback(initial_value);
        }

        /// <summary>
        /// Each change runs the callback, refreshes the label and saves the value under uniqkey.
        /// </summary>
        void value_change (float value)
        {
            if (m_callback != null)
                m_callback.Invoke(value);
            m_value_text.text = value.ToString();
            m_dbgmenu.saveData.WriteFloat(uniqkey, value);
        }
    }
    /**
     * @brief	テキスト
     */
    public class DebugMenuNodeText : DebugMenuNodeBase
    {
        /**
         * 毎フレームコールバック呼び出し
         */
        class DebugMenuNodeTextCallback : MonoBehaviour
        {
            public TMP_Text m_ui_text;
            public Action<TMP_Text> m_callback;
            /// <summary>
            /// Runs every frame while the component is enabled and passes the text to the updater.
            /// </summary>
            void Update()
            {
                m_callback (m_ui_text);
            }
        }

        internal DebugMenuNodeText (DebugMenu dbgmenu, DebugMenuNodeBase _parent, string _text, int _fontsize = -1, Action<TMP_Text> _updater = null, int _heightSize = 100)
        {
            gameObject = dbgmenu.InstantiateMenuGameObject (DebugMenu.MENU_TYPE.Text);
            name = _text;

            var o = gameObject;
            // The width is fixed at 296; only the height comes from the caller, 100 by default.
            var sizeDelta = new Vector2( 296, _heightSize);
            gameObject.GetComponent<RectTransform>().sizeDelta = sizeDelta;
            {
                var go_text = o.ExFindChild("text");
                var te = go_text.GetComponent<TMP_Text> ();
                te.text = _text;

                // -1 keeps the prefab's font settings; any other size is applied, and auto sizing
                // of the text container is turned off.
                if (_fontsize != -1) {
                    te.fontSize = _fontsize;
                    te.autoSizeTextContainer = false;
                }
                if (_updater != null) {
                    // The per-frame component goes on the child text object and gets its fields
                    // right after AddComponent.
                    DebugMenuNodeTextCallback sc = go_text.AddComponent<DebugMenuNodeTextCallback> ();
                    sc.m_ui_text = te;
                    sc.m_callback = _updater;
                }
            }

            dbgmenu.RegisterNode (_parent, this);
        }
    }
    /**
     * @brief	格ノードのベースクラス		ツリー状に構成される
     */
    public abstract class DebugMenuNodeBase
    {
        public	void	AddChild(DebugMenuNodeBase _node)
        {
            m_children.AddLast(_node);
        }
        private LinkedList<DebugMenuNodeBase> m_children = new LinkedList<DebugMenuNodeBase>();
        protected DebugMenuNodeBase	m_parent;
        /**
         * @brief	GameObject化されたもの
         */
        private GameObject m_gameObject;
        protected string m_name = "none";
        protected string m_uniqkey;
        /// <summary>
        /// Joins the node name with each ancestor name, nearest first, using underscores: a node
        /// Speed under Camera under Root gets Speed_Camera_Root. Two nodes with the same title and
        /// the same ancestor names get one key and share one saved value.
        /// </summary>
        public	void	GenerateUniqKey()
        {
            m_uniqkey = name;
            for (DebugMenuNodeBase r = parent; r != null; r = r.parent)
                m_uniqkey = m_uniqkey + "_" + r.name;
        }
        public	DebugMenuNodeBase parent
        {
            get { return m_parent; }
            set { m_parent = value; }
        }
        public	LinkedList<DebugMenuNodeBase> children
        {
            get { return m_children; }
        }
        public GameObject gameObject
        {
            get { return m_gameObject; }
            set { m_gameObject = value; }
        }
        public	string	name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        public	string	uniqkey
        {
            get { return m_uniqkey; }
        }
    }


    public class DebugMenuNodeToggle : DebugMenuNodeBase
    {
        DebugMenu						m_dbgmenu;
        UnityAction<bool>				m_call_back;
        string m_uniq_key;
        public	DebugMenuNodeToggle(DebugMenu dbgmenu, DebugMenuNodeBase _parent, string _title, UnityAction<bool> callback, bool initial_value = false)
        {
            gameObject = dbgmenu.InstantiateMenuGameObject (DebugMenu.MENU_TYPE.Toggle);
            name = _title;
            m_call_back = callback;
            m_dbgmenu = dbgmenu;
            var o = gameObject;
            o.ExFindChild("text").GetComponent<TMP_Text>().text = _title;
            Toggle tg = o.GetComponent<Toggle>();
            dbgmenu.RegisterNode(_parent, this);
            GenerateUniqKey();
            // As in the slider, the listener is attached before isOn is set from the saved state,
            // so a change from the prefab state calls the callback and saves the value; the
            // callback is then called once more with the final state.
            tg.onValueChanged.AddListener(value_change00);
            tg.isOn = dbgmenu.saveData.Bool(uniqkey, initial_value);
            if (callback != null)
                callback(tg.isOn);
        }

        void value_change00(bool b)
        {
            if (m_call_back != null)
                m_call_back(b);
            // Skips saving while no key has been generated.
            if (uniqkey != null)
                m_dbgmenu.saveData.WriteBool(uniqkey, b);
        }
    }
}
