/*
 * Extension helpers for an Animator: subscribe listeners on each AnimatorStateMachineBehaviour the
 * animator returns, set the shared bool parameter, check for a parameter by name and precompute
 * full-path state hashes. The Register methods only add listeners and never remove them, so
 * registering twice on the same animator runs each callback twice per transition.
 */
using UnityEngine;
using UnityEngine.Events;
public static class AnimatorStateMachineBehaviourUtils
{
	public const string DefaultBoolName = "Play";
	public const bool DefaultBoolValue = false;
	public const string DefaultIntName = "State";
	public const int DefaultIntValue = 0;

	public static void RegisterAllSingularEvents(this Animator _animator, UnityAction<Animator, AnimatorStateInfo, int> _enterCall, UnityAction<Animator, AnimatorStateInfo, int> _exitCall)
	{
		// Each behaviour instance gets both listeners, so one call wires enter and exit together.
		var behaviourArray = _animator.GetBehaviours<AnimatorStateMachineBehaviour>();
		for (int index = 0; index < behaviourArray.Length; index++)
		{
			behaviourArray[index].AsmOnStateEnterEvent.AddListener(_enterCall);
			behaviourArray[index].AsmOnStateExitEvent.AddListener(_exitCall);
		}
	}

	public static void RegisterOnEnterEventAll(this Animator _animator, UnityAction<Animator, AnimatorStateInfo, int> _call)
	{
		foreach (AnimatorStateMachineBehaviour animatorStateMachineBehaviour in _animator.GetBehaviours<AnimatorStateMachineBehaviour>())
		{
			animatorStateMachineBehaviour.AsmOnStateEnterEvent.AddListener(_call);
		}
	}

	public static void RegisterOnExitEventAll(this Animator _animator, UnityAction<Animator, AnimatorStateInfo, int> _call)
	{
		foreach (AnimatorStateMachineBehaviour animatorStateMachineBehaviour in _animator.GetBehaviours<AnimatorStateMachineBehaviour>())
		{
			animatorStateMachineBehaviour.AsmOnStateExitEvent.AddListener(_call);
		}
	}

	public static void SetDefaultBoolValue(this Animator _animator, bool _bValue)
	{
		// Does nothing when _animator.IsActive() is false; otherwise it writes the bool parameter
		// named by DefaultBoolName.
		if (!_animator.IsActive())
		{
			return;
		}
		_animator.SetBool(AnimatorStateMachineBehaviourUtils.DefaultBoolName, _bValue);
	}

	/// <summary>
	/// Builds full-path names before hashing: with the defaults, "Idle" becomes "Base Layer.Idle".
	/// Pass false for names that already include their layer. The result has one hash per input
	/// name, in input order, and is empty for an empty array.
	/// </summary>
	public static int[] GenerateAnimStateFullPathHashArray(string[] _animStateName, bool _autoAppendLayerName = true, string _sAppendLayerName = "Base Layer")
	{
		int stateCount = _animStateName.Length;
		int[] hashArray = new int[stateCount];
		for (int index = 0; index < stateCount; index++)
		{
			string name;
			if (_autoAppendLayerName)
			{
				name = _sAppendLayerName + "." + _animStateName[index];
			}
			else
			{
				name = _animStateName[index];
			}
			hashArray[index] = Animator.StringToHash(name);
		}
		return hashArray;
	}

	public static bool ContainsParam(this Animator _animator, string _sParamName)
	{
		// Linear scan of the parameter list with an exact, case-sensitive name match; an animator
		// without parameters yields false.
		foreach (AnimatorControllerParameter p in _animator.parameters)
		{
			if (p.name == _sParamName)
			{
				return true;
			}
		}
		return false;
	}
}
