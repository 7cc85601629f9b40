/*
 * Drives a UI panel's show, hide, back and pop transitions through an Animator whose states are
 * picked by configurable names, through two arrays of scriptable tween players for the in and out
 * directions, or through both. Play starts the Animator state and the matching tween group. Tween
 * completions are tracked in a shared reference count, and the last one to finish runs the in or
 * out completion handler; Animator completion is detected each frame in _lateUpdate. Input stays
 * off from the start of a transition until one of those completion paths turns it back on and
 * selects the first selectable. Enabling the panel turns global sound-effect requests off;
 * in-tween completion, Animator completion, ShowWithoutAnim and a one-shot delayed task for panels
 * without an Animator turn them back on. Tween players and the tab field are created in OnCreate
 * and released in DoDispose.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using Cysharp.Threading.Tasks;

public class UXPanel : UXPanelBase
   ,IUXMuteHandler
   {
   /// <summary>
   /// Guards the one-time capture of the local position in ShowStart, so later shows don't
   /// overwrite the position that Pop and out-tween completion restore.
   /// </summary>
   bool m_bCachedDefaultLocalPosition = false;
   [SerializeField]
   [InspectorReadOnly]
   Vector3 m_defaultLocalPosition = Vector3.zero;

   /// <summary>
   /// Returns this panel by default; being virtual, a subclass can point master transitions at
   /// another panel.
   /// </summary>
   virtual public UXPanel PanelForMasterTransitions
      {
      get { return this; }
      }

   virtual protected void TransitionDisableInteractions()
      {
      AllowInput = false;
      }

   virtual protected void TransitionEnableInteractions()
      {
      AllowInput = true;
      }

   /// <summary>
   /// True while a tween, an Animator delay or an Animator state is in progress, or while input is
   /// hijacked; either condition alone is enough.
   /// </summary>
   protected bool IgnoreUpdate
      {
      get
         {
         if( true == IsAnimating )
            {
            return true;
            }
         if( true == InputHijacked )
            {
            return true;
            }
         return false;
         }
      }

   #region Mute
   bool m_bIsMute = false;

   /// <summary>
   /// Does nothing while IsMute is set; otherwise plays the cancel sound through UXSEPlayer.
   /// </summary>
   virtual protected void PlayCancelledSE()
      {
      if( IsMute == true )
         return;

      UXSEPlayer.Play( UXSEPlayer.eSE.Cancel );
      }

   public bool IsMute
      {
      set { m_bIsMute = value; }
      get { return m_bIsMute; }
      }
   #endregion Mute

   #region Animation
   #region Name
   /// <summary>
   /// Transition kinds passed to Play; Count only gives the number of kinds for c_nAnimCount.
   /// </summary>
   public enum Anim
   {
   None = 0,
   Show,
   Hide,
   Back,
   Pop,
   Count
   }

   const string s_defaultNoneAnimName = "None";
   const string s_defaultShowAnimName = "Show";
   const string s_defaultHideAnimName = "Hide";
   const string s_defaultBackAnimName = "Back";
   const string s_defaultPopAnimName = "Pop";

   /// <summary>
   /// Animator state names played for each Anim value, editable per panel in the Inspector and
   /// defaulting to the enum names.
   /// </summary>
   [SerializeField]
   string m_noneAnimName = "None";
   [SerializeField]
   string m_showAnimName = "Show";
   [SerializeField]
   string m_hideAnimName = "Hide";
   [SerializeField]
   string m_backAnimName = "Back";
   [SerializeField]
   string m_popAnimName = "Pop";
   #endregion Name

   #region Animator
   [SerializeField]
   protected Animator m_animator = default( Animator );

   const int c_nAnimCount = (int)Anim.Count;

   bool HasAnimator
      {
      get { return null != m_animator; }
      }

   /// <summary>
   /// Maps a transition to its configured state name; None, Count and any other value fall back to
   /// m_noneAnimName.
   /// </summary>
   string GetAnimName( Anim _eAnim )
      {
      switch( _eAnim )
         {
         case Anim.Show:
            {
            return m_showAnimName;
            }
         case Anim.Hide:
            {
            return m_hideAnimName;
            }
         case Anim.Back:
            {
            return m_backAnimName;
            }
         case Anim.Pop:
            {
            return m_popAnimName;
            }
         default:
            {
            return m_noneAnimName;
            }
         }
      }
   #endregion Animator

   /// <summary>
   /// Set by Play only when an Animator exists, and cleared by _lateUpdate once the state's
   /// normalized time passes 1; m_currentAnim records which transition it was, so _lateUpdate can
   /// single out Hide.
   /// </summary>
   [InspectorReadOnly]
   [SerializeField]
   protected bool m_inAnimation = false;
   [InspectorReadOnly]
   [SerializeField]
   protected Anim m_currentAnim = Anim.None;
   /// <summary>
   /// Seconds left before a delayed Animator transition may advance. While this is positive, Play
   /// has frozen the Animator at speed 0; _lateUpdate counts it down and restores speed 1 when it
   /// reaches zero.
   /// </summary>
   float m_fRemainingAnimationDelayDuration = 0;

   /// <summary>
   /// Checked in order. Active tweens come first, so a panel without an Animator still reports
   /// animating while its tween group runs. With an Animator, a pending delay or a normalized time
   /// below 1 on layer 0 also counts. Close, DeltaTick and an unforced Back refuse to act while
   /// this is true.
   /// </summary>
   virtual public bool IsAnimating
      {
      get
         {
         if( true == Tweening )
            {
            return true;
            }
         else if( false == HasAnimator )
            {
            return false;
            }
         else if( 0f < m_fRemainingAnimationDelayDuration )
            {
            return true;
            }
         else
            {
            return ( 1f > m_animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime );
            }
         }
      }

   /// <summary>
   /// Starts a transition on both mechanisms: the named Animator state if there is an Animator,
   /// then the in group for Show and Pop or the out group for Hide and Back. Without an Animator,
   /// an active panel instead starts the delayed sound-effect task, which waits until IsAnimating
   /// turns false. None, and any other value, starts no tweens.
   /// </summary>
   void Play( Anim _eAnim , float _fDelay )
      {
      if( true == HasAnimator )
         {
         m_animator.Play( GetAnimName( _eAnim ) );
         // Update(0) applies the new state at once, before any delay freezes the Animator.
         m_animator.Update( 0f ); // refresh now to ensure exactly 1 frame of on-animation

         // With a delay of 0.25, the Animator is frozen here, and _lateUpdate subtracts each
         // frame's time until about 0.25 seconds have passed, then releases it.
         m_fRemainingAnimationDelayDuration = _fDelay;
         if( 0f < m_fRemainingAnimationDelayDuration )
            {
            m_animator.speed = 0f;
            }

         m_inAnimation = true;
         m_currentAnim = _eAnim;

         // Input stays off until _lateUpdate sees the state finish or the tween group completes.
         AllowInput = false; // <SE>
         }
      else if( true == isActiveAndEnabled )
         {
         PrepareDelayedEnableSEPlayerTask();
         m_delayedEnableSEPlayerTask.StartExecIfNotRunning();
         }

      switch( _eAnim )
         {
         case Anim.Show:
         case Anim.Pop:
            {
            if( Anim.Pop == _eAnim )
               {
               // Pop snaps the panel back to the position cached on first show before its in
               // tweens run.
               transform.localPosition = m_defaultLocalPosition;
               }

            PlayInTweenGroup( _fDelay );
            break;
            }
         case Anim.Hide:
         case Anim.Back:
            {
            PlayOutTweenGroup( _fDelay );
            break;
            }
         default:
            {
            break;
            }
         }
      }
   #endregion Animation

   #region Tween

   #region Name
   public enum TweenType
   {
   In = 0,
   Out,
   Count
   }

   const int c_nTweenTypeCount = (int)TweenType.Count;
   #endregion Name

   #region Tween Group
   /// <summary>
   /// These tween players run together on show or pop (in) and on hide or back (out). Either array
   /// may be null or empty, and then that direction has no tweens.
   /// </summary>
   [SerializeField]
   protected UXScriptableTweenPlayer[] m_inTweenGroup = null;
   [SerializeField]
   protected UXScriptableTweenPlayer[] m_outTweenGroup = null;

   public UXScriptableTweenPlayer[] InTweenGroup
      {
      get { return m_inTweenGroup; }
      }

   bool HasInTweenGroup
      {
      get { return ( m_inTweenGroup != null && 0 < m_inTweenGroup.Length ); }
      }

   public UXScriptableTweenPlayer[] OutTweenGroup
      {
      get { return m_outTweenGroup; }
      }

   bool HasOutTweenGroup
      {
      get { return ( m_outTweenGroup != null && 0 < m_outTweenGroup.Length ); }
      }

   /// <summary>
   /// Number of completions still outstanding for the current group: one per started tween, plus
   /// one for a custom condition. Each sub-complete callback decrements it, and the call that
   /// reaches zero fires the group's completion handler. Tweening, and so IsAnimating, stay true
   /// while it is above zero.
   /// </summary>
   protected int m_activeTweenReferenceCount = 0;
   protected bool Tweening
      {
      get { return ( 0 < m_activeTweenReferenceCount ); }
      }
   /// <summary>
   /// When set, Show plays its transition even on a panel that was already active.
   /// </summary>
   protected bool m_playTweensWithoutVisibilityChange = false;

   /// <summary>
   /// Waits on a subclass's custom completion condition; it is replaced on every PlayTweenGroup
   /// call that gets past the empty-group check, and stopped in DoDispose.
   /// </summary>
   CancellableTask m_customTweenCompleteConditionTask = null;

   /// <summary>
   /// Invoked with this panel and true when the in group completes, and with false when the out
   /// group completes.
   /// </summary>
   UXMutableValueEvents.PanelActiveChangedEvent m_inOutTweenCompleteEvent = new UXMutableValueEvents.PanelActiveChangedEvent();
   public UXMutableValueEvents.PanelActiveChangedEvent InOutTweenCompleteEvent
      {
      get { return m_inOutTweenCompleteEvent; }
      }
   #endregion Tween Group

   #region Control
   /// <summary>
   /// Kills any running tween in either group without completing it, so DOTween skips their
   /// complete callbacks and they can't decrement the count that PlayTweenGroup is about to reset.
   /// Returns whether anything was killed.
   /// </summary>
   protected bool CancelInProgressTweens()
      {
      bool bTweenCancelled = false;
      // Each loop skips a group that is null. Any caller that reached here through PlayTweenGroup
      // passed a non-empty group, but the other array may still be null.
      for( int i = 0; HasInTweenGroup && i < m_inTweenGroup.Length; ++i )
         {
         m_inTweenGroup[i].Create();
         Tweener activeTween = m_inTweenGroup[i].ActiveTween;
         if( null != activeTween && true == activeTween.active )
            {
            bTweenCancelled = true;
            activeTween.Kill( false );
            }
         }
      for( int i = 0; HasOutTweenGroup && i < m_outTweenGroup.Length; ++i )
         {
         m_outTweenGroup[i].Create();
         Tweener activeTween = m_outTweenGroup[i].ActiveTween;
         if( null != activeTween && true == activeTween.active )
            {
            bTweenCancelled = true;
            activeTween.Kill( false );
            }
         }
      return bTweenCancelled;
      }

   /// <summary>
   /// Jumps each running tween in both groups to its end. Unlike cancelling, DOTween's Complete
   /// runs their complete callbacks, so the count drains and the group's completion handler can
   /// fire right away. Returns whether any tween was completed.
   /// </summary>
   public bool CompleteInProgressTweens()
      {
      bool bTweenCompleted = false;
      for( int i = 0; HasInTweenGroup && i < m_inTweenGroup.Length; ++i )
         {
         Tweener activeTween = m_inTweenGroup[i].ActiveTween;
         if( null != activeTween && true == activeTween.active )
            {
            bTweenCompleted = true;
            activeTween.Complete();
            }
         }
      for( int i = 0; HasOutTweenGroup && i < m_outTweenGroup.Length; ++i )
         {
         Tweener activeTween = m_outTweenGroup[i].ActiveTween;
         if( null != activeTween && true == activeTween.active )
            {
            bTweenCompleted = true;
            activeTween.Complete();
            }
         }
      return bTweenCompleted;
      }

   /// <summary>
   /// Subclasses can return a predicate that must also turn true before the in group (or, through
   /// the property below, the out group) counts as complete; null adds no extra wait.
   /// </summary>
   virtual protected Func<bool> CustomInTweenCompleteCondition
      {
      get { return null; }
      }
   protected void PlayInTweenGroup( float _fDelay )
      {
      PlayTweenGroup( TweenType.In , m_inTweenGroup , _fDelay , CustomInTweenCompleteCondition );
      }

   virtual protected Func<bool> CustomOutTweenCompleteCondition
      {
      get { return null; }
      }
   protected void PlayOutTweenGroup( float _fDelay )
      {
      PlayTweenGroup( TweenType.Out , m_outTweenGroup , _fDelay , CustomOutTweenCompleteCondition );
      }

   /// <summary>
   /// Returns at once for a null or empty group, leaving input, callbacks and the count untouched.
   /// </summary>
   protected void PlayTweenGroup( TweenType _eTweenType , UXScriptableTweenPlayer[] _tweenGroup , float _fDelay , Func<bool> _customCompleteCondition )
      {
      if( null == _tweenGroup )
         {
         return;
         }

      if( 0 == _tweenGroup.Length )
         {
         return;
         }

      // Both groups are cancelled, not just this one, so a hide started mid-show also stops the
      // show's tweens. The negated result goes to each player's PlayTween as its second argument.
      bool bTweenCancelled = CancelInProgressTweens();

      TweenCallback onPlayCallback;
      TweenCallback onCompleteCallback;
      switch( _eTweenType )
         {
         case TweenType.In:
            {
            onPlayCallback = OnInTweenStart;
            onCompleteCallback = OnInTweenGroupSubComplete;
            break;
            }
         case TweenType.Out:
            {
            onPlayCallback = OnOutTweenStart;
            onCompleteCallback = OnOutTweenGroupSubComplete;
            break;
            }
         default:
            {
            // here to satisfy compiler warnings
            onPlayCallback = null;
            onCompleteCallback = null;
            break;
            }
         }

      // The count restarts at zero for this group; disabled players are snapped to their base
      // state and add nothing.
      m_activeTweenReferenceCount = 0;
      for( int i = 0; i < _tweenGroup.Length; ++i )
         {
         UXScriptableTweenPlayer tweenPlayer = _tweenGroup[i];
         if( false == tweenPlayer.IsEnabled )
            {
            tweenPlayer.ReturnToBaseStateInstant();
            continue;
            }
         tweenPlayer.PlayTween( _fDelay , !bTweenCancelled );
         Tweener activeTween = tweenPlayer.ActiveTween;
         if( null != activeTween ) // allow a step merely as a delay
            {
            // Only the first player gets the start callback, so it is attached at most once per
            // group. If that first player is disabled or has no tween, no start callback is
            // attached here.
            if( 0 == i )
               {
               activeTween.onPlay += onPlayCallback;
               }
            activeTween.onComplete += onCompleteCallback;
            ++m_activeTweenReferenceCount;
            }
         }

      // Any earlier condition wait is stopped and discarded first, so a stale wait can't fire a
      // completion into the new count.
      if( null != m_customTweenCompleteConditionTask )
         {
         m_customTweenCompleteConditionTask.StopExec();
         m_customTweenCompleteConditionTask.Dispose();
         m_customTweenCompleteConditionTask = null;
         }
      if( null != _customCompleteCondition )
         {
         // The condition holds one extra reference. For example, two running tweens plus a
         // condition give a count of 3, and completion fires only after both tweens finish and the
         // condition turns true, in any order.
         ++m_activeTweenReferenceCount;
         // A new task each time, so the wait reads this group's condition and callback.
         m_customTweenCompleteConditionTask = new CancellableTask( async _ctoken =>
            {
            await UniTask.WaitUntil( () => _customCompleteCondition( ) , PlayerLoopTiming.Update , _ctoken );
            onCompleteCallback( );
            } );
         m_customTweenCompleteConditionTask.RestartExec();
         }

      // Input goes off for the whole transition; the in completion handler turns it back on.
      TransitionDisableInteractions();
      // Nothing to wait for (every player disabled or tweenless, and no condition). The start
      // callback runs and the count is set to 1, so the sub-complete callback takes it to 0 and
      // the completion handler runs before this method returns.
      if( 0 == m_activeTweenReferenceCount )
         {
         onPlayCallback( );
         m_activeTweenReferenceCount = 1;
         onCompleteCallback( );
         }
      }
   #endregion Control

   #region Tween Complete Callbacks
   virtual protected void OnInTweenStart() { }
   /// <summary>
   /// Final step of an in transition: re-enables input, runs the end hook, raises the event with
   /// true, selects the first selectable and lets sound-effect requests through again.
   /// </summary>
   protected void OnInTweenComplete()
      {
      TransitionEnableInteractions();
      OnEndAnim();
      m_inOutTweenCompleteEvent.Invoke( this , true );
      SelectFirstSelectable();

      App.Core.SoundPlayerGF.EnableSERequests = true; // <SE>
      }
   /// <summary>
   /// Called once per finished tween or satisfied condition; only the call that brings the count to
   /// 0 completes the group.
   /// </summary>
   protected void OnInTweenGroupSubComplete()
      {
      --m_activeTweenReferenceCount;
      if( 0 == m_activeTweenReferenceCount )
         {
         OnInTweenComplete();
         }
      }

   /// <summary>
   /// Keeps input off when the out group's first tween starts playing.
   /// </summary>
   virtual protected void OnOutTweenStart()
      {
      TransitionDisableInteractions();
      }
   /// <summary>
   /// When true, finishing an out transition, an Animator Hide, or a skipped hide deactivates the
   /// panel.
   /// </summary>
   virtual protected bool HideGameObjectOnOutComplete
      {
      get { return true; }
      }
   /// <summary>
   /// Restores the cached position and reports the out group done. With an Animator, _lateUpdate
   /// reports close completion after a Hide instead, so OnCloseCompleted is called here only for
   /// panels without one.
   /// </summary>
   virtual protected void OnOutTweenComplete()
      {
      transform.localPosition = m_defaultLocalPosition;
      if( true == HideGameObjectOnOutComplete )
         {
         IsActive = false;
         }
      m_inOutTweenCompleteEvent.Invoke( this , false );

      if( false == HasAnimator )
         {
         OnCloseCompleted();
         }
      }
   /// <summary>
   /// Same counting rule as the in group: only the call that reaches 0 runs the out completion
   /// handler.
   /// </summary>
   protected void OnOutTweenGroupSubComplete()
      {
      --m_activeTweenReferenceCount;
      if( 0 == m_activeTweenReferenceCount )
         {
         OnOutTweenComplete();
         }
      }
   #endregion Tween Complete Callbacks

   #endregion Tween

   #region Selection
   #region Flow
   /// <summary>
   /// Filled from m_defaultFirstSelectable by SelectFirstSelectable while still null, and kept from
   /// then on.
   /// </summary>
   [SerializeField]
   [InspectorReadOnly]
   protected Selectable m_firstSelectable = null;
   public virtual Selectable FirstSelectable
      {
      get { return m_firstSelectable; }
      }

   public virtual Selectable FallbackTargetSelectable
      {
      get { return FirstSelectable; }
      }

   [SerializeField]
   protected Selectable m_topSelectable = null;
   public Selectable TopSelectable
      {
      get { return m_topSelectable; }
      }

   [SerializeField]
   protected Selectable m_bottomSelectable = null;
   public Selectable BottomSelectable
      {
      get { return m_bottomSelectable; }
      }

   /// <summary>
   /// Selected by SelectCancelButton when set.
   /// </summary>
   [SerializeField]
   protected Selectable m_cancelSelectable = null;
   #endregion Flow

   #region Tab Field
   [SerializeField]
   UXTabField m_internalTabField = null;
   protected UXTabField InternalTabField
      {
      get { return m_internalTabField; }
      }
   public bool HasInternalTabField
      {
      get { return ( null != m_internalTabField ); }
      }

   /// <summary>
   /// Tab field's enabled state, saved when input is hijacked and restored when the hijack ends.
   /// </summary>
   bool m_bBackupInternalTabFieldEnabledOnInputHijacked = true;
   protected bool BackupInternalTabFieldEnabledOnInputHijacked
      {
      set { m_bBackupInternalTabFieldEnabledOnInputHijacked = value; }
      get { return m_bBackupInternalTabFieldEnabledOnInputHijacked; }
      }
   #endregion Tab Field

   #region Persistent memory
   [SerializeField]
   [InspectorReadOnly]
   IUXMutableValue m_lastSelectedMutableValue = null;
   public IUXMutableValue LastSelectedMutableValue
      {
      set { m_lastSelectedMutableValue = value; }
      get { return m_lastSelectedMutableValue; }
      }
   #endregion Persistent memory

   virtual public bool HasFocus
      {
      get { return true; }
      }

   /// <summary>
   /// While input is hijacked, the internal tab field is disabled after its previous state is
   /// saved. When the hijack is released, it goes back to that saved state rather than being forced
   /// on.
   /// </summary>
   protected override void OnInputHijackStatusChanged()
      {
      base.OnInputHijackStatusChanged();

      if( true == m_bInputHijacked )
         {
         if( true == HasInternalTabField )
            {
            BackupInternalTabFieldEnabledOnInputHijacked = m_internalTabField.enabled;
            m_internalTabField.enabled = false;
            }
         return;
         }
      if( true == HasInternalTabField )
         {
         m_internalTabField.enabled = BackupInternalTabFieldEnabledOnInputHijacked;
         }
      }

   public void BackupLastSelected( IUXMutableValue mutable , bool select )
      {
      m_lastSelectedMutableValue = mutable;
      }

   public bool LockoutControl
      {
      set { m_bLockoutControl = value; }
      get { return m_bLockoutControl; }
      }
   bool m_bLockoutControl = false;

   /// <summary>
   /// Mirrors the flag onto the internal tab field's enabled state before the base setter raises
   /// the change event, so listeners see the tab field already updated.
   /// </summary>
   public override bool AllowInput
      {
      set
         {
         if( null != m_internalTabField )
            {
            m_internalTabField.enabled = value;
            }
         base.AllowInput = value;
         }
      get
         {
         return base.AllowInput;
         }
      }
   #endregion Selection

   #region Help Bar
   [SerializeField]
   private App.DataTableHelpBarProfile.ID m_baseHelpBarProfileID = App.DataTableHelpBarProfile.ID.NONE;
   protected virtual App.DataTableHelpBarProfile.ID BaseHelpBarProfileID
      {
      get { return m_baseHelpBarProfileID; }
      }

   private App.DataTableHelpBarProfile.ID m_dynamicHelpBarProfileID = App.DataTableHelpBarProfile.ID.NONE;
   public App.DataTableHelpBarProfile.ID DynamicHelpBarProfileID
      {
      set { m_dynamicHelpBarProfileID = value; }
      get { return m_dynamicHelpBarProfileID; }
      }
   /// <summary>
   /// A non-NONE dynamic ID overrides the base ID. For example, a dynamic NONE with base X gives X,
   /// and a dynamic Y gives Y.
   /// </summary>
   public App.DataTableHelpBarProfile.ID HelpBarProfileID
      {
      get
         {
         if( App.DataTableHelpBarProfile.ID.NONE != m_dynamicHelpBarProfileID )
            {
            return m_dynamicHelpBarProfileID;
            }

         return BaseHelpBarProfileID;
         }
      }

   public bool HasHelpBarProfileID
      {
      get { return ( App.DataTableHelpBarProfile.ID.NONE != HelpBarProfileID ); }
      }

   /// <summary>
   /// Calls ShowHelpBar only when some profile ID resolves; with none, nothing is called.
   /// </summary>
   virtual public void RefreshHelpBarProfile()
      {
      if( true == HasHelpBarProfileID )
         {
         App.Core.PersistentUIControllerGF.ObjectInstance.ShowHelpBar( HelpBarProfileID );
         }
      }
   #endregion Help Bar


   protected void SelectCancelButton()
      {
      if( m_cancelSelectable != null )
         {
         m_cancelSelectable.Select();
         }
      }

   #region Show
   /// <summary>
   /// ShowStart reports whether the panel was already active. An active panel replays its show
   /// transition only when m_playTweensWithoutVisibilityChange is set, but ShowEnd always runs.
   /// </summary>
   virtual public void Show( float _fDelay = 0f )
      {
      bool bWasAlreadyActive = ShowStart();
      if( false == bWasAlreadyActive ||
       true == m_playTweensWithoutVisibilityChange )
         {
         Play( Anim.Show , _fDelay );
         }
      ShowEnd( bWasAlreadyActive );
      }

   /// <summary>
   /// Skips animation entirely. Input is forced on only when requested, and then the first
   /// selectable, if the panel has one, is selected; otherwise input stays off as ShowStart set it.
   /// </summary>
   public void ShowWithoutAnim( bool _bForceAllowInput = false )
      {
      // Captured before ShowStart activates the panel, so ShowEnd is told whether the panel was
      // already visible.
      bool isActive = IsActive;
      ShowStart();
      ShowEnd( isActive );
      if( true == _bForceAllowInput )
         {
         AllowInput = true;
         // A panel with no first selectable keeps the selection its show made.
         if( null != FirstSelectable || null != m_defaultFirstSelectable )
            {
            SelectFirstSelectable();
            }
         }

      // The end hook and the sound re-enable run here because no transition will run them.
      OnEndAnim();

      App.Core.SoundPlayerGF.EnableSERequests = true; // <SE>
      }

   /// <summary>
   /// Runs before any transition. It caches the position on first show, refreshes the tab field's
   /// key sprites, turns input off, activates the panel and calls the subclass hook. Returns the
   /// active state from before activation.
   /// </summary>
   private bool ShowStart()
      {
      bool bWasAlreadyActive = IsActive;

      if( false == m_bCachedDefaultLocalPosition )
         {
         m_defaultLocalPosition = transform.localPosition;
         m_bCachedDefaultLocalPosition = true;
         }

      if( true == HasInternalTabField )
         {
         InternalTabField.RequestKeySpriteRefresh();
         }
      AllowInput = false;

      IsActive = true;

      DoOnShowStart();

      return bWasAlreadyActive;
      }
      virtual protected void DoOnShowStart() { }

   /// <summary>
   /// Selection happens here only if something since ShowStart turned input back on, such as an in
   /// group that completed immediately or a DoOnShow override.
   /// </summary>
   private void ShowEnd( bool _bWasVisible )
      {
      DoOnShow( _bWasVisible );
      if( true == AllowInput )
         {
         SelectFirstSelectable();
         }
      }

   virtual protected bool SelectFirstSelectableOnPop
      {
      get { return false; }
      }

   virtual public void DoOnShow( bool _bWasVisible ) { }

   [SerializeField]
   protected Selectable m_defaultFirstSelectable = null;

   /// <summary>
   /// The default is adopted only while m_firstSelectable is still null, and stays from then on.
   /// The selection acts on whatever FirstSelectable returns and is wrapped in Mute(true) and
   /// Mute(false) on that selectable.
   /// </summary>
   virtual public void SelectFirstSelectable()
      {
      if( null != m_defaultFirstSelectable &&  // the default is the SAME as null
       null == m_firstSelectable )            // which means it will be considered default
         {
         m_firstSelectable = m_defaultFirstSelectable;
         }

      Selectable selectable = FirstSelectable;

      selectable.Mute( true );
      UXUtils.TryForceSelectSelectable( selectable );
      selectable.Mute( false );
      }

   /// <summary>
   /// Ignores the mutable and forwards the callback and skip flag.
   /// </summary>
   virtual public void ShowMutable( IUXMutableValue mutable , Action<int> onClose = null , bool _bForceSkipAnims = false ) // DEPRECATED
      {
      ShowMutable( onClose , _bForceSkipAnims );
      }

   virtual public void ShowMutableOnCallbackComplete( Action<int> _onClose = null ) { }

   /// <summary>
   /// A panel with neither an Animator nor an in group goes straight to ShowWithoutAnim with input
   /// forced on. A forced skip on an animated panel also skips the transition but passes false, so
   /// input stays off and no selection is made.
   /// </summary>
   public void ShowMutable( Action<int> _onClose = null , bool _bForceSkipAnims = false ) // BE CAREFUL - onClose status index: 0=auto 1=confirm 2=cancel
      {
      OnClose = _onClose;

      bool noAnimation = ( !HasAnimator && !HasInTweenGroup );
      if( ( true == _bForceSkipAnims ) || ( true == noAnimation ) )
         {
         ShowWithoutAnim( noAnimation );
         }
      else
         {
         Show();
         }

      if( true == _bForceSkipAnims )
         {
         DoOnForceSkipAnims();
         }
      }
   virtual protected void DoOnForceSkipAnims() { }

   /// <summary>
   /// Makes up from the given selectable lead to BottomSelectable and down lead to TopSelectable.
   /// Navigation is a struct, so it is copied, edited and assigned back. A null selectable is
   /// ignored.
   /// </summary>
   public void MapSelectable( Selectable _selectable )
      {
      if( null == _selectable )
         {
         return;
         }

      Navigation nav = _selectable.navigation;
      nav.selectOnUp = BottomSelectable;
      nav.selectOnDown = TopSelectable;
      _selectable.navigation = nav;
      }

   /// <summary>
   /// Invoked with 0 by DoClose before hiding; each ShowMutable call replaces it, null included.
   /// </summary>
   Action<int> m_onClose;
   public Action<int> OnClose
      {
      set { m_onClose = value; }
      get { return m_onClose; }
      }
   #endregion Show

   #region Close
   /// <summary>
   /// Ignored while any transition is running; ForceClose skips that check.
   /// </summary>
   virtual public void Close()
      {
      if( true == IsAnimating )
         {
         return;
         }

      DoClose();
      }

   public void ForceClose()
      {
      DoClose();
      }

   /// <summary>
   /// The close callback runs before the hide starts, so it sees the panel still active.
   /// </summary>
   void DoClose()
      {
      if( null != m_onClose )
         {
         m_onClose( 0 );
         }

      Hide();
      }

   virtual protected void OnCloseCompleted() { }
   #endregion Close

   #region Hide
   /// <summary>
   /// Runs the subclass hooks around the Hide transition. A forced skip, or a panel with neither an
   /// Animator nor an out group, deactivates at once when configured and reports close completion
   /// before returning. Otherwise completion comes later from _lateUpdate or OnOutTweenComplete.
   /// </summary>
   public void Hide(
      float _fDelay = 0f ,
      bool _bForceSkipAnims = false )
      {
      DoBeforeHide();

      if( false == _bForceSkipAnims )
         {
         Play( Anim.Hide , _fDelay );
         }

      DoOnHide();

      if( true == _bForceSkipAnims || ( false == HasAnimator && false == HasOutTweenGroup ) )
         {
         if( true == HideGameObjectOnOutComplete )
            {
            IsActive = false;
            }
         OnCloseCompleted();
         }
      }
   virtual protected void DoBeforeHide() { }
   virtual protected void DoOnHide() { }
   #endregion Hide

   #region Back
   virtual protected bool ForceSelectFirstSelectableOnBack
      {
      get { return true; }
      }

   /// <summary>
   /// Refused while animating unless _bForceSkipAnims is set. That flag only bypasses this check;
   /// the Back transition still plays.
   /// </summary>
   public void Back( float _fDelay = 0f , bool _bForceSkipAnims = false )
      {
      if( false == _bForceSkipAnims && true == IsAnimating )
         {
         return;
         }

      DoOnBackEarly();

      // The first selectable is selected, muted, before the transition starts.
      if( true == ForceSelectFirstSelectableOnBack )
         {
         Selectable selectable = FirstSelectable;

         selectable.Mute( true );
         UXUtils.TryForceSelectSelectable( selectable );
         selectable.Mute( false );
         }

      Play( Anim.Back , _fDelay );

      DoOnBack();
      }
      virtual protected void DoOnBackEarly() { }
      virtual public void DoOnBack() { }
   #endregion Back

   #region Pop
   /// <summary>
   /// Activates the panel if needed, then replays the in group from the cached position. Selection
   /// follows only when a subclass opts in through SelectFirstSelectableOnPop.
   /// </summary>
   public void Pop( float _fDelay = 0f )
      {
      if( false == IsActive )
         {
         IsActive = true;
         }
      Play( Anim.Pop , _fDelay );
      DoOnPop();

      if( true == SelectFirstSelectableOnPop )
         {
         SelectFirstSelectable();
         }
      }
      virtual public void DoOnPop() { }
   #endregion Pop

   #region Update
   virtual protected void OnEndAnim() { }
   #endregion Update

   #region Timure

   /// <summary>
   /// Forwards per-tick work to subclasses, but not while a transition runs.
   /// </summary>
   public void DeltaTick( float _fDeltaTick )
      {
      if( true == IsAnimating )
         {
         return;
         }

      OnDeltaTick( _fDeltaTick );
      }

   virtual protected void OnDeltaTick( float _fDeltaTick ) { }


   /// <summary>
   /// Created once and reused; StartExecIfNotRunning in Play keeps repeated transitions from
   /// starting a second wait.
   /// </summary>
   private CancellableTask m_delayedEnableSEPlayerTask ;
   private void PrepareDelayedEnableSEPlayerTask()
      {
      if( null == m_delayedEnableSEPlayerTask )
         {
         m_delayedEnableSEPlayerTask = new CancellableTask( ExecDelayedEnableSEPlayerTask );
         }
      }
   /// <summary>
   /// Waits one frame, then waits until IsAnimating is false, and only then lets sound-effect
   /// requests through.
   /// </summary>
   private async UniTask ExecDelayedEnableSEPlayerTask( CancellationToken _ctoken )
      {
      await UniTask.DelayFrame( 1 , PlayerLoopTiming.Update ); // so Animator component can gets to update UXPanel's transition state
      await UniTask.WaitUntil( ( ) => false == IsAnimating , PlayerLoopTiming.Update ); // so custom UXPanel transition callbacks are given a chance to update their own state before potential "newbie" SE plays

      App.Core.SoundPlayerGF.EnableSERequests = true; // <SE>
      }

   /// <summary>
   /// When set, OnCreate sets IsIndependentUpdate on every in and out tween player.
   /// </summary>
   [SerializeField]
   bool m_ignoreTimescale = false;

   /// <summary>
   /// Each enable turns input off. Except on UXDelayedSlavePanel, it also turns off global
   /// sound-effect requests until a completion path, ShowWithoutAnim or the delayed task turns them
   /// on.
   /// </summary>
   protected virtual void OnEnable()
      {
      AllowInput = false;

      // WE SHOULD ONLY BE USING "SELECTSE" FOR SOUNDS WHEN THE PANEL IS IN
      // OUTGAME MENU EVENTS!!

      if( this is UXDelayedSlavePanel )
         {
         return;
         }

      App.Core.SoundPlayerGF.EnableSERequests = false;
      }

   protected virtual void OnDisable()
      {
      AllowInput = false;
      }

   /// <summary>
   /// Creates the in and out tween players, applying the timescale setting, prepares the sound task
   /// ahead of Play, and creates the tab field.
   /// </summary>
   protected override void OnCreate()
      {
      base.OnCreate();

      if( true == HasInTweenGroup )
         {
         for( int i = 0; i < m_inTweenGroup.Length; i++ )
            {
            m_inTweenGroup[i].Create();
            if( true == m_ignoreTimescale )
               {
               m_inTweenGroup[i].IsIndependentUpdate = true;
               }
            }
         }

      if( true == HasOutTweenGroup )
         {
         for( int i = 0; i < m_outTweenGroup.Length; i++ )
            {
            m_outTweenGroup[i].Create();
            if( true == m_ignoreTimescale )
               {
               m_outTweenGroup[i].IsIndependentUpdate = true;
               }
            }
         }

      PrepareDelayedEnableSEPlayerTask();

      if( true == HasInternalTabField )
         {
         m_internalTabField.Create();
         }
      }

   protected override Action<float> LateUpdateAction => _lateUpdate;
   /// <summary>
   /// Does nothing until the panel has been created.
   /// </summary>
   protected virtual void _lateUpdate( float _fDeltaTime )
      {
      if( false == IsCreated )
         {
         return;
         }

      // animation delay
      if( 0f < m_fRemainingAnimationDelayDuration )
         {
         // Frame time is subtracted until the delay runs out; for example, 0.1 seconds at 0.02 per
         // frame releases the Animator at about the fifth frame.
         m_fRemainingAnimationDelayDuration -= UnityEngine.Time.deltaTime;
         if( m_fRemainingAnimationDelayDuration <= 0f && null != m_animator )
            {
            m_animator.speed = 1f;
            }
         }

      // Completion needs a normalized time strictly above 1. It then deactivates the panel after a
      // Hide when configured, restores input only if the panel is still in the hierarchy, runs the
      // end hook, lets sounds through, selects the first selectable, and reports close completion
      // for a Hide.
      if( true == m_inAnimation )
         {
         if( 1f < m_animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime )
            {
            if( Anim.Hide == m_currentAnim && true == HideGameObjectOnOutComplete )
               {
               IsActive = false;
               }

            m_inAnimation = false;
            TransitionEnableInteractions();
            if( gameObject.activeInHierarchy )
               {
               AllowInput = true; // <SE>
               }

            OnEndAnim();

            App.Core.SoundPlayerGF.EnableSERequests = true; // <SE>

            SelectFirstSelectable();

            if( Anim.Hide == m_currentAnim )
               {
               OnCloseCompleted();
               }
            }
         }
      }

   /// <summary>
   /// Stops the condition wait before disposing the tween players it counts, then releases the
   /// players, the sound task and the tab field. Each is nulled, so a second dispose skips them.
   /// </summary>
   protected override void DoDispose()
      {
      base.DoDispose();

      if( m_customTweenCompleteConditionTask != null )
         {
         m_customTweenCompleteConditionTask.StopExec( );
         m_customTweenCompleteConditionTask.Dispose( );
         m_customTweenCompleteConditionTask = null;
         }

      // Destroy tween
      if( true == HasInTweenGroup )
         {
         for( int i = 0; i < m_inTweenGroup.Length; i++ )
            {
            if( null != m_inTweenGroup[i] )
               {
               m_inTweenGroup[i].Dispose();
               m_inTweenGroup[i] = null;
               }
            }

         m_inTweenGroup = null;
         }
      if( true == HasOutTweenGroup )
         {
         for( int i = 0; i < m_outTweenGroup.Length; i++ )
            {
            if( null != m_outTweenGroup[i] )
               {
               m_outTweenGroup[i].Dispose();
               m_outTweenGroup[i] = null;
               }
            }

         m_outTweenGroup = null;
         }
      
      if( m_delayedEnableSEPlayerTask != null )
         {
         m_delayedEnableSEPlayerTask.Dispose();
         m_delayedEnableSEPlayerTask = null;
         }
      
      if( null != m_internalTabField )
         {
         m_internalTabField.Dispose();
         m_internalTabField = null;
         }
      }
   #endregion Timure
   }
