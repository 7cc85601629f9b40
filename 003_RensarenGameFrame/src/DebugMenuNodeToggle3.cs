/*
 * Three-choice variant of the debug-menu toggle row. The node is registered, its saved index is
 * read back under uniqkey, and three toggles are labelled and wired. Turning a toggle on reports
 * its index to the callback and stores it; turning one off is ignored, so only the newly chosen
 * toggle counts.
 */
using Rensaren.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Rensaren.GameFrame
{
	//! 3択のトグル
	public class DebugMenuNodeToggle3 : DebugMenuNodeBase
	{
		UnityAction<int> m_call_back;
		DebugMenu        m_dbgmenu;

		public DebugMenuNodeToggle3(DebugMenu dbgmenu, DebugMenuNodeBase _parent, string _title, string _t0, string _t1, string _t2, UnityAction<int> callback, int initial_value)
		{
			gameObject = dbgmenu.InstantiateMenuGameObject(DebugMenu.MENU_TYPE.Toggle3);
			name = _title;
			gameObject.ExFindChild("title").GetComponent<TMP_Text>().text = _title;
			m_call_back = callback;
			m_dbgmenu = dbgmenu;

			string[] toggleNames = { "toggle_0", "toggle_1", "toggle_2" };
			string[] labels = { _t0, _t1, _t2 };
			UnityAction<bool>[] listeners = { value_change00, value_change01, value_change02 };

			dbgmenu.RegisterNode(_parent, this);
			GenerateUniqKey();
			initial_value = dbgmenu.saveData.Int(uniqkey, initial_value);

			for(int i = 0;i < toggleNames.Length;++i) {
				GameObject toggleObject = gameObject.ExFindChild(toggleNames[i]);
				toggleObject.ExFindChild("text").GetComponent<TMP_Text>().text = labels[i];
				Toggle toggle = toggleObject.GetComponent<Toggle>();
				toggle.onValueChanged.AddListener(listeners[i]);
				toggle.isOn = initial_value == i;
				// The listener is also called directly, so the restored index reaches the callback
				// and save data at start-up; an index outside 0 to 2 leaves every toggle off and
				// reports nothing.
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

		void value_change02(bool b)
		{
			if(!b)
				return;
			value_change(2);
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
