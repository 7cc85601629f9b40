using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using Cysharp.Threading.Tasks;

/// <summary>
/// Drives the left and right pivot animation of the language switch. A new pivot may start only
/// from the Default state.
/// </summary>
public sealed class UXTLanguageSelectorAnimator : UXFormattedAnimator {
    // States must match in order to ASM, sadly.
    private static class ASMState
    {
        /// <summary>
        /// These values are indices into the hash array built in OnCreate, so they must follow the
        /// same order as the state names there.
        /// </summary>
        public const int Default = 0;
        public const int Right = 1;
        public const int Left = 2;

        public const int Count = 3;
    }

    private static class AnimParam
    {
        public static string SwitchDirection = "SwitchDirection";
    }

    private int[] m_asmStateFullPathHashArray;

    // START 0
    private int m_eCurrentASMState;

    // INTERNAL ANIMATION EVENTS (CALLBACKS)
    private void OnAnimEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // An unknown hash gives the IndexOf result for a missing item, which is not Default, so
        // pivots stay blocked until Default is entered again.
        m_eCurrentASMState = m_asmStateFullPathHashArray.IndexOf( stateInfo.fullPathHash );

        // IMPORTANT: Must Return 0, otherwise Left transition -> Right
        // Flow will not reset back to 0
        if( m_eCurrentASMState == ASMState.Default )
        {
            Animator.SetInteger( AnimParam.SwitchDirection, 0 );
        }
    }

    // EXTERNAL PRIVATE INTERFACE
    private bool CanStartPivotAnimation { get { return ( m_eCurrentASMState == ASMState.Default ); } }

    // EXTERNAL INTERFACE
    public void StartPivotAnimation( bool _bIsPositive )
    {
        if( !CanStartPivotAnimation ) { return; }

        Animator.SetInteger( AnimParam.SwitchDirection, ( ( _bIsPositive ) ? 1 : -1 ) );
        // The state is set at once, without waiting for the enter callback, so a second call
        // before the transition is ignored.
        m_eCurrentASMState = ( ( _bIsPositive ) ? ASMState.Right : ASMState.Left );
    }

    // OnEnable override with necessary change to ensure references are not stale after
    // Transition after OnLocalized global call (language changed)
    private void OnEnable()
    {
        // Creation doesn't run on Awake, so an enable before OnCreate has no hash array or
        // animator to work with.
        if( !IsCreated ) { return; }

        if( null == Animator )
        {
            // The animator is cached again when missing, so the animator used after a language
            // change isn't stale.
            CacheReferences();
        }

        AnimatorStateMachineBehaviourUtils.RegisterOnEnterEventAll( Animator, OnAnimEnter );

        // Note: Works as-is, reset just in case...
        m_eCurrentASMState = ASMState.Default;
    }

    protected override bool RunCreateOnAwake { get { return false; } }

    protected override void OnCreate()
    {
        base.OnCreate();

        m_asmStateFullPathHashArray = AnimatorStateMachineBehaviourUtils.GenerateAnimStateFullPathHashArray(
            new string[] { "Default", "Right", "Left" },
            true,
            "Base Layer"
            );
    }

    protected override void DoDispose()
    {
        m_asmStateFullPathHashArray = null;

        base.DoDispose();
    }
}
