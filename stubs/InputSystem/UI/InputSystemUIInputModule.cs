// Stand-in for Unity's Input System package (UI): the input module the GameFrame prefab holds. Each frame it sends
// the selected object a move event when the move action leans past half way (again after 0.5 s, then every 0.1 s
// while held) and a submit event when the submit action is pressed. Actions not given are the package's defaults
// (gamepad stick and d-pad; south button or Enter; east button or Escape).
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem.UI
{
	public class InputSystemUIInputModule : BaseInputModule
	{
		const float MoveDeadzone = 0.6f, RepeatDelay = 0.5f, RepeatRate = 0.1f;

		InputActionReference m_Move, m_Submit, m_Cancel;
		bool m_SubmitWasPressed;
		MoveDirection m_LastMove = MoveDirection.None;
		float m_NextMoveTime;
		int m_ConsecutiveMoves;

		public InputActionReference move { get => m_Move; set => Swap(ref m_Move, value); }
		public InputActionReference submit { get => m_Submit; set => Swap(ref m_Submit, value); }
		public InputActionReference cancel { get => m_Cancel; set => Swap(ref m_Cancel, value); }

		void Swap(ref InputActionReference slot, InputActionReference value)
		{
			slot = value;
			if (isActiveAndEnabled) slot?.action?.Enable();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_Move == null) m_Move = Default("Navigate", InputActionType.Value, "<Gamepad>/leftStick", "<Gamepad>/dpad");
			if (m_Submit == null) m_Submit = Default("Submit", InputActionType.Button, "<Gamepad>/buttonSouth", "<Keyboard>/enter");
			if (m_Cancel == null) m_Cancel = Default("Cancel", InputActionType.Button, "<Gamepad>/buttonEast", "<Keyboard>/escape");
			m_Move.action.Enable(); m_Submit.action.Enable(); m_Cancel.action.Enable();
		}

		static InputActionReference Default(string name, InputActionType type, string binding, string second)
		{
			var action = new InputAction(name, type, binding);
			action.AddBinding(second);
			return InputActionReference.Create(action);
		}

		public override void Process()
		{
			var es = eventSystem;
			var selected = es != null ? es.currentSelectedGameObject : null;

			var submitAction = m_Submit?.action;
			bool submitPressed = submitAction != null && submitAction.enabled && submitAction.ReadValue<float>() >= Controls.ButtonControl.PressPoint;
			if (submitPressed && !m_SubmitWasPressed && selected != null)
				ExecuteEvents.Execute(selected, new BaseEventData(es), ExecuteEvents.submitHandler);
			m_SubmitWasPressed = submitPressed;

			var moveAction = m_Move?.action;
			var vector = moveAction != null && moveAction.enabled ? moveAction.ReadValue<Vector2>() : Vector2.zero;
			var dir = vector.sqrMagnitude < MoveDeadzone * MoveDeadzone ? MoveDirection.None
				: Mathf.Abs(vector.x) > Mathf.Abs(vector.y) ? (vector.x > 0f ? MoveDirection.Right : MoveDirection.Left)
				: (vector.y > 0f ? MoveDirection.Up : MoveDirection.Down);
			if (dir == MoveDirection.None) { m_LastMove = dir; m_ConsecutiveMoves = 0; return; }
			float now = Time.unscaledTime;
			if (dir == m_LastMove && now < m_NextMoveTime) return;
			m_ConsecutiveMoves = dir == m_LastMove ? m_ConsecutiveMoves + 1 : 0;
			m_LastMove = dir;
			m_NextMoveTime = now + (m_ConsecutiveMoves == 0 ? RepeatDelay : RepeatRate);
			if (selected != null)
				ExecuteEvents.Execute(selected, new AxisEventData(es) { moveDir = dir, moveVector = vector }, ExecuteEvents.moveHandler);
		}
	}
}
