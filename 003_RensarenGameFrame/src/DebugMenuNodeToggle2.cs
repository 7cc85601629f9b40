/*
 * Shows a two-choice debug-menu row whose selected index persists in the debug menu's save data
 * under the node's unique key. The constructor registers the node, restores the saved index, then
 * wires each toggle. A toggle's listener acts only when it turns on: it passes its index to the
 * callback and writes it back to save data.
 */
using Rensaren.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Rensaren.GameFrame
{
	//! 2択のトグル
	public class DebugMenuNodeToggle2 : DebugMenuNodeBase
	{
		UnityAction<int> m_call_back;
		DebugMenu        m_dbgmenu;

		public DebugMenuNodeToggle2(DebugMenu dbgmenu, DebugMenuNodeBase _parent, string _title, string _t0, string _t1, UnityAction<int> callback, int initial_value = 0)
		{
			gameObject = dbgmenu.InstantiateMenuGameObject(DebugMenu.MENU_TYPE.Toggle2);
			name = _title;
			gameObject.ExFindChild("title").GetComponent<TMP_Text>().text = _title;
			m_call_back = callback;
			m_dbgmenu = dbgmenu;

			string[] toggleNames = { "toggle_0", "toggle_1" };
			string[] labels = { _t0, _t1 };
			UnityAction<bool>[] listeners = { value_change00, value_change01 };

			dbgmenu.RegisterNode(_parent, this);
			GenerateUniqKey();
			// uniqkey must exist before this read; the saved index replaces the argument, which
			// serves only as the default.
			initial_value = dbgmenu.saveData.Int(uniqkey, initial_value);

			for(int i = 0;i < toggleNames.Length;++i) {
				GameObject toggleObject = gameObject.ExFindChild(toggleNames[i]);
				toggleObject.ExFindChild("text").GetComponent<TMP_Text>().text = labels[i];
				Toggle toggle = toggleObject.GetComponent<Toggle>();
				toggle.onValueChanged.AddListener(listeners[i]);
				toggle.isOn = initial_value == i;
				listeners[i](initial_value == i);
			}
		}

		void value_change00(bool b)
		{
			if(!b)
				return;
			value_change(0);
		}

		void value_change01(bool b)
		{
			if(!b)
				return;
			value_change(1);
		}

		void value_change(int index)
		{
			if(m_call_back != null) {
				m_call_back(index);
			}
			if(uniqkey != null) {
				m_dbgmenu.saveData.WriteInt(uniqkey, index);
			}
		}
	}
}
