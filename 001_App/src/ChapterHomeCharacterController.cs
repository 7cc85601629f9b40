/*
 * Drives the chapter-home character by parenting it under a single or camp holder, choosing acts
 * for each layout, hiding it by moving it far away, and turning it from right-stick input.
 * ChapterHomeInit must supply the master and both holders before a layout change, input check or
 * per-frame update uses them. DoAdditionalAsyncInit creates a stature pivot transform, and
 * DoAdditionalAsyncCharacterSetup then parents the model under it and centres it vertically.
 * DeltaUpdate is fed the frame delta from outside and applies yaw only while input is allowed.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;

using UnityEngine;

using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;

using App;
using App.Core;




public sealed class ChapterHomeCharacterController : MenuSceneCharacterController
{
	private bool m_bCanUseInput = true;
    /// <summary>
    /// legacy comment
    /// ===============
    /// ストーリー閲覧時はfalse,通常は操作可能true
    /// </summary>
	public bool CanUseInput
	{ 
		private get
		{ 
			// Input counts as usable only when the local flag and the master's block flag both
			// allow it; the getter is private, so outside code can change only the local part.
			return m_bCanUseInput && !ChapterHomeMaster.BlockCharacterCameraInput; 
		}
		set
		{
			m_bCanUseInput = value; 
		}
	}

	private ChapterHome m_chapterHomeMaster;
	private ChapterHome ChapterHomeMaster
	{
		get { return m_chapterHomeMaster; }
	}

	/// <summary>
	/// ゲームオブジェクトの回転で制御するので個別回転は不要　すぐに作戦室へ行くので
	/// </summary>
	public Vector3 EulerAngles
	{
		set { CharacterModelTransform.eulerAngles = value; }
		get { return CharacterModelTransform.eulerAngles; }
	}

	private Transform m_singleHolder;
    private Transform m_campHolder;

    public enum CharacterLayoutMode
	{
		None,
		Single,
		Camp,
	}
    
    /// <summary>
    /// Starts as None, so a first request for None returns early, while a first request for Single
    /// still re-parents to the single holder.
    /// </summary>
    private CharacterLayoutMode m_eCharacterLayoutMode;
    /// <summary>
    /// legacy comments
    /// ===============
    /// シングルモードからロビー行動モードに以降するときは、呼吸アニメーションの基準にしているキャラクターの親オブジェクトを
    /// キャンプの座標系に懲りつめ中ないと、キャンプ中での腰の高さ位置がリアルタイム　見た目的にズレるので
    /// 情熱行動切り替えのコントローラースクリプトから毎フレーム設定してもらえる様にフラグ展開する
    /// </summary>
    public void RequestChangeCharacterLayoutMode(CharacterLayoutMode _eNewCharacterLayoutMode)
    {
        // Requesting the current mode does nothing, so re-parenting and the act reset run only on
        // a real change.
        if (m_eCharacterLayoutMode == _eNewCharacterLayoutMode)
        {
            return;
        }

        switch (_eNewCharacterLayoutMode)
        {
            case CharacterLayoutMode.None:
            case CharacterLayoutMode.Single:
            {
                SetParent(m_singleHolder);
                break;
            }
            
            case CharacterLayoutMode.Camp:
            {
                SetParent(m_campHolder);
                break;
            }
        }

        // The mode is stored before the reset, because CharacterModelInitialEulerAngles reads it
        // and must return the new holder's angles.
        m_eCharacterLayoutMode = _eNewCharacterLayoutMode;

        ResetToInitialSettings();
        RefreshCurrentActForMode();
    }

    /// <summary>
    /// Only Single counts here, so None takes the camp choices in DefaultActID and
    /// SetActVoicedStatementActForMode.
    /// </summary>
    private bool IsInSingleMode => CharacterLayoutMode.Single == m_eCharacterLayoutMode;

	private GFCInput m_input;

	public void RequestReset()
	{
		// Does nothing until a model is loaded.
		if (!IsCharacterModelLoaded)
		{
            return;
        }

		ResetToInitialSettings();
	}
	
	private Transform m_statureRotationTransform;

    protected override bool ShouldHideNonIntrinsicWeaponForRealtimeReload => true;

	private const float c_fSafeCharacterRebuildDelayForLipSyncSecs = 0.5f;

    protected override void DoAfterCreateCharacter(bool _bRebuiltExistingContent)
	{
		base.DoAfterCreateCharacter(_bRebuiltExistingContent);

		// Rebuilt content is hidden until the async setup below finishes placing it.
		if (_bRebuiltExistingContent)
		{
			IsInShowingPosition = false;
        }
	}
	
	protected override async UniTask DoAdditionalAsyncCharacterSetup(bool _bRebuiltExistingContent, CancellationToken _cancellationToken)
	{
		await base.DoAdditionalAsyncCharacterSetup(_bRebuiltExistingContent, _cancellationToken);

		if (_bRebuiltExistingContent)
		{
			// Rebuilt content waits half a second before it is re-parented and positioned.
			await UniTask.Delay
			(
				TimeSpan.FromSeconds(c_fSafeCharacterRebuildDelayForLipSyncSecs)
			);
		}

        m_statureRotationTransform.localPosition = Vector3.zero;
		CharacterModelTransform.SetParent(m_statureRotationTransform, false);
		
		// Example: with Stature 1.6 the pivot sits at y 0.8 and the model at local y -0.8, so the
		// model's base stays at the holder origin while turning the pivot rotates it about
		// mid-height.
		float fStatureRemainderHalfValue = 0.5f * CharacterSecondaryAnimation.Stature;
        m_statureRotationTransform.SetLocalPositionY(fStatureRemainderHalfValue);
		
		float fModelOffsetYWithOwnRotation = -fStatureRemainderHalfValue;
		CharacterModelTransform.SetLocalPositionY(fModelOffsetYWithOwnRotation);
		// Recorded so that resets through CharacterModelInitialLocalPosition restore this centred
		// offset rather than zero.
		m_v3CharacterModelInitialLocalPosition = fModelOffsetYWithOwnRotation * Vector3.up;
        
        if (_bRebuiltExistingContent)
		{
            // 避けておきたい再出現ブリンクが発生しないようにここでやっとく。
            IsInShowingPosition = true;
			ReflectIsInShowingPosition();
        }
	}

    /// <summary>
    /// Hiding moves the holder far off-screen instead of deactivating it.
    /// </summary>
    private static readonly Vector3 s_v3HiddenPosition = -10000f * Vector3.one;
    
	private bool m_bIsInShowingPosition = true;
    public bool IsInShowingPosition
    {
		get => m_bIsInShowingPosition;
		set
		{
			// Setting the same value skips reflection, so only a real change moves the holder.
			if (value == m_bIsInShowingPosition)
			{
				return;
			}
			
			m_bIsInShowingPosition = value;
			
			ReflectIsInShowingPosition();
		}
	}

    /// <summary>
    /// 特に物理的角度においてはResetToInitialSettings()時点ではまだ確定してないので
    /// </summary>
	private void ReflectIsInShowingPosition()
	{
		// Moves this controller's own transform, not the model, so the model's local pose is kept
		// while hidden.
		Transform.localPosition = m_bIsInShowingPosition ? Vector3.zero : s_v3HiddenPosition;
		
		if (!m_bIsInShowingPosition && !IsSpeaking)
		{
			// 座標にしか関与する要素はないので。
			// 逆にReflectIsInShowingPosition()内でそちらを呼ぶと無限ループにはまります。
			// よって、ここで。
			// m_bIsInShowingPositionの直接の参照元が一つにできれば一番いいのだろうけど。
			RequestResetActAndExpressionState();
        }
	}

	protected override void OnAfterResetPosition()
	{
		base.OnAfterResetPosition();
		
		// Re-applied after every base position reset so a hidden character stays hidden.
		ReflectIsInShowingPosition();
	}
	
	protected override bool TsumugiHasInvertedCurseOnLoad => CartridgeBase<SaveDataOrganizer>.Instance.saveData.HasReceivedInvertedCurse;

    private Vector3 m_v3CharacterModelInitialLocalPosition = Vector3.zero;
    protected override Vector3 CharacterModelInitialLocalPosition => m_v3CharacterModelInitialLocalPosition;

    protected override Vector3 CharacterModelInitialEulerAngles
    {
        get
        {
            // The initial angles follow the world rotation of the holder for the current mode; any
            // unlisted value falls back to the single holder.
            switch (m_eCharacterLayoutMode)
            {
                case CharacterLayoutMode.None:
                case CharacterLayoutMode.Single:
                default:
                {
                    return m_singleHolder.eulerAngles;
                }
                
                case CharacterLayoutMode.Camp:
                {
		            return m_campHolder.eulerAngles;
                }
            }
        }
    }

    protected override void ResetToInitialSettings()
	{
        // The stature pivot's rotation is cleared before the base reset, so only the holder and
        // model angles remain.
        m_statureRotationTransform.eulerAngles = Vector3.zero;
		
		base.ResetToInitialSettings();
	}

	protected override DataTableAct.ID DefaultActID => IsInSingleMode
		? base.DefaultActID
		: DataTableAct.ID.CAMP_IDLE;

	/// <summary>
	/// Maps each looping act to its start variant; any other ID is returned unchanged, and an error
	/// is logged only when the caller asks for it.
	/// </summary>
	protected override DataTableAct.ID CustomActInstantReplacement(DataTableAct.ID _eBaseActID, bool _bErrorOnUnsupported = false)
	{
		switch (_eBaseActID)
		{
			case DataTableAct.ID.CAMP_IDLE:
			{
				return DataTableAct.ID.CAMP_IDLE_START;
			}
			
			case DataTableAct.ID.CAMP_TALK01:
			{
				return DataTableAct.ID.CAMP_TALK01_START;
			}

			case DataTableAct.ID.ADV_POSE01:
			{
				return DataTableAct.ID.ADV_POSE01_START;
			}
			
			case DataTableAct.ID.ADV_POSE02:
			{
				return DataTableAct.ID.ADV_POSE02_START;
			}
			
			case DataTableAct.ID.ADV_POSE03:
			{
				return DataTableAct.ID.ADV_POSE03_START;
			}
			
			case DataTableAct.ID.ADV_POSE04:
			{
				return DataTableAct.ID.ADV_POSE04_START;
			}
			
			case DataTableAct.ID.ADV_POSE05:
			{
				return DataTableAct.ID.ADV_POSE05_START;
			}
			
			case DataTableAct.ID.ADV_POSE06:
			{
				return DataTableAct.ID.ADV_POSE06_START;
			}
			
			case DataTableAct.ID.ADV_POSE07:
			{
				return DataTableAct.ID.ADV_POSE07_START;
			}
			
			case DataTableAct.ID.ADV_POSE08:
			{
				return DataTableAct.ID.ADV_POSE08_START;
			}
		}

		if (_bErrorOnUnsupported)
		{
			Debug.LogError($"Unsupported _eBaseActID: {_eBaseActID} !");
		}
		return _eBaseActID;
	}
	
	/// <summary>
	/// Act and expression may be reset together only while hidden and while the master is not in
	/// camp top.
	/// </summary>
	protected override bool AllowResetActAlongWithExpressionState => !IsInShowingPosition && !ChapterHomeMaster.IsInCampTop;
	
    protected override void ApplyStatementPoseActID(DataTableAct.ID _ePoseActID)
    {
        // The pose is kept only for single mode; camp mode always speaks with CAMP_TALK01 whatever
        // pose is given.
        m_eCachedSingleModeVoicedStatementAct = _ePoseActID;
		
        // Passes no instant replacement here, while RefreshCurrentActForMode passes true after a
        // mode change.
        SetActVoicedStatementActForMode(_bDoCustomActInstantReplacement: false);
    }

    private DataTableAct.ID m_eCachedSingleModeVoicedStatementAct = DataTableAct.ID.ADV_POSE08;
    private void SetActVoicedStatementActForMode(bool _bDoCustomActInstantReplacement)
    {
	    const DataTableAct.ID c_eCampModeVoicedStatementFixedActID = DataTableAct.ID.CAMP_TALK01;
	    
        DataTableAct.ID eActID = IsInSingleMode
	    ? m_eCachedSingleModeVoicedStatementAct
        : c_eCampModeVoicedStatementFixedActID;

	    RequestSetAct(eActID, false, _bDoCustomActInstantReplacement);
    }

    private const DataTableAct.ID c_eCampModeDefaultActID = DataTableAct.ID.CAMP_IDLE;
    private void RefreshCurrentActForMode()
    {
        // While speaking, the voiced act for the new mode is applied; otherwise expression and act
        // go back to the default for the mode.
        if (IsSpeaking)
        {
            SetActVoicedStatementActForMode(_bDoCustomActInstantReplacement: true);
        }
        else
        {
            ResetExpressionState();
			ResetActToDefault(true);
        }
    }
    

    public Transform HelpCellFollowTransform
    {
	    get
	    {
		    // Returns null until a model is loaded, so callers must handle null.
		    if (!IsCharacterModelLoaded)
		    {
			    return null;
		    }
		    return CharacterSecondaryAnimation.transform;
	    }
    }

	public void ChapterHomeInit(ChapterHome _chapterHomeMaster, Transform _singleHolder, Transform _campHolder)
	{
		// Must be called before any layout change, input check or DeltaUpdate, since those read
		// these fields.
		m_chapterHomeMaster = _chapterHomeMaster;
		m_singleHolder = _singleHolder;
        m_campHolder = _campHolder;
    }
   
	protected override async UniTask DoAdditionalAsyncInit(CancellationToken _cancellationToken)
	{
        await base.DoAdditionalAsyncInit(_cancellationToken);
		
		m_input = GameFrame.GetCartridge<GFCInput>();
		
		var rotationConsidererParent = new GameObject
		{
			name = "StatureRotationParent"
		};
		m_statureRotationTransform = rotationConsidererParent.transform;
		
		// Parented under this controller without keeping world position, so the pivot starts at
		// the holder's local origin.
		m_statureRotationTransform.SetParent(transform, false);
	}
	
	protected override void DoDispose()
	{
		// References are cleared before the base dispose runs.
		m_statureRotationTransform = null;
		m_input = null;
		m_singleHolder = null;
        m_campHolder = null;
        m_chapterHomeMaster = null;
		
		base.DoDispose();
	}

	/// <summary>
	/// legacy comments
	/// ===============
	/// ChapterHomeからの呼び出し専用
	/// </summary>
	public void DeltaUpdate(float _fDeltaTime)
	{
		// 普通の操作

		if (!IsCreated)
		{
			// Nothing happens before the character is created.
			return;
		}
		
		if (CanUseInput && IsCharacterModelLoaded)
		{
			Vector2 vAxis = m_input.Axis(GFCInput.AxisType.RightAxis);
			
			float fRemapDeltaHorizonalValue = vAxis.x;

			// Only the stick's x is used. Example: x 1, delta 0.02 and speed 90 turn the model's
			// local Y by -1.8 degrees that frame.
			TransformExtensions.DeltaLocalEulerAnglesY(CharacterModelTransform, fRemapDeltaHorizonalValue * _fDeltaTime * ChapterHomeMaster.CharacterHolderController.CharacterRotationSpeed * -1.0f);
		}
    }
}
