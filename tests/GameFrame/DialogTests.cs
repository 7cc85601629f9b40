/*
 * Checks how the Dialog component answers, using a dialog built by hand whose buttons are then
 * clicked. The object is created inactive, so the private button fields set by reflection are in
 * place before the component's Awake and OnEnable run on activation. The answer is read from the
 * private m_result field, which reads WAIT until a click is taken and then OK or CANCEL. The first
 * test also expects the dialog to be inactive a few frames after OK.
 */
using System.Reflection;
using Rensaren.GameFrame.UI;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Rensaren.Tests.GameFrame
{
	public class DialogTests
	{
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

		// A dialog as its prefab makes it: an Animation, OK and Cancel buttons wired to the callbacks.
		static (Dialog, Button ok, Button cancel) Show()
		{
			Engine.Reset();
			var go = new GameObject("Dialog", typeof(Animation));
			go.SetActive(false);
			var dialog = go.AddComponent<Dialog>();
			var ok = new GameObject("OK").AddComponent<Button>();
			var cancel = new GameObject("Cancel").AddComponent<Button>();
			ok.onClick.AddListener(dialog.buttonCallbackOK);
			cancel.onClick.AddListener(dialog.buttonCallbackCancel);
			typeof(Dialog).GetField("buttonOK", Private).SetValue(dialog, ok);
			typeof(Dialog).GetField("buttonCancel", Private).SetValue(dialog, cancel);
			go.SetActive(true);
			return (dialog, ok, cancel);
		}

		static void Click(Button b) => ExecuteEvents.Execute(b.gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler);

		static object Result(Dialog d) => typeof(Dialog).GetField("m_result", Private).GetValue(d);

		[Fact]
		public void AnswersOkOrCancelAndCloses()
		{
			var (dialog, ok, cancel) = Show();
			// Two frames let the dialog finish showing before the click; the next test sends a
			// click too early.
			Engine.Frames(2);
			Click(ok);
			Engine.Frames(3);
			Assert.Equal(Dialog.Result.OK, Result(dialog));
			Assert.False(dialog.gameObject.activeSelf);

			(dialog, ok, cancel) = Show();
			Engine.Frames(2);
			Click(cancel);
			Engine.Frames(3);
			Assert.Equal(Dialog.Result.CANCEL, Result(dialog));
		}

		[Fact]
		public void ButtonsAnswerOnlyOnceAndOnlyWhenShown()
		{
			var (dialog, ok, cancel) = Show();
			Click(ok);
			Engine.Frames(3);
			// A click sent before any frame has run is ignored: the result stays WAIT and the
			// dialog stays open.
			Assert.Equal(Dialog.Result.WAIT, Result(dialog));
			Assert.True(dialog.gameObject.activeSelf);
			Click(cancel);
			// Only the first answer counts, so Cancel wins and the OK after it is dropped.
			Click(ok);
			Engine.Frames(3);
			Assert.Equal(Dialog.Result.CANCEL, Result(dialog));
		}
	}
}
