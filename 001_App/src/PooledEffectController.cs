/*
 * Drives one pooled effect instance that holds particle systems, VFX Graph effects and trail
 * renderers. Create stores the effect ID and master pool, and OnCreate then gathers every child
 * effect component, records each one's authored speed, applies the table's static speed and
 * prepares the configured fade methods. Each OnEnable, as a checkout, resets trails, speed,
 * emission and alpha. RequestFadeOut and RequestFadeOutException either stop emission and wait for
 * particles and trails to die out, or run a timed alpha fade. Both routes end in
 * RequestReturnToPoolInstant, which recalls this GameObject to the master pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VFX;
using App;
using Unity.Mathematics;
using Random = UnityEngine.Random;



public class PooledEffectController : UXFormattedComponent
{
	// -----------------------------------------------
	// Nested Classes and Types
	
	
	private abstract class EffectMetadata
	{
		/* It makes curve sampling more intuitive if the curve editor has a reference point of 1, relative to the actual playback
		 * speed, which tends to be very slow compared to what is actually desired. Also at times it is desirable to mimic unity
		 * inspector's live sliders, which also use a reference of 1 */
		
		protected EffectMetadata(float _playbackSpeedBasis)
		{
			m_playbackSpeedBasis = _playbackSpeedBasis;
		}

		public float PlaybackSpeedBasis { get { return m_playbackSpeedBasis; } }
        
		private float m_playbackSpeedBasis = 1.0f;
	}

	private class ParticleSystemMetadata : EffectMetadata
	{
		/// <summary>
		/// Captures the authored simulation speed as the basis; this must happen before the first
		/// ReflectPlaybackSpeed changes it.
		/// </summary>
		public ParticleSystemMetadata(ParticleSystem _ps) : base(_ps.main.simulationSpeed)
		{
			
		}
	}
	private class VisualEffectMetadata : EffectMetadata
	{
		/// <summary>
		/// Captures the authored play rate as the basis in the same way.
		/// </summary>
		public VisualEffectMetadata(VisualEffect _ve) : base(_ve.playRate)
		{
			
		}
	}
	
	// -----------------------------------------------
	// PoolTimedAutoRecall
	
	private class PooledEffectTimedAutoRecallController : PoolTimedAutoRecall<GameObject> {}
	
	// -----------------------------------------------
	// Public Properties
	
	public BaseCachedObject<GameObject> MasterPool
	{
		// The cast throws if the pool passed in is any BaseCachedObject other than a
		// CachedObjectList.
		set { m_masterPool = (CachedObjectList<GameObject>)value; }
	}
	
    /// <remarks>
    /// For non-statistical modifications like InGame boosts, or events that
    /// can be directly controlled by the player like time stop
    /// </remarks>
    public float DynamicPlaybackSpeed
    {
	    get {return m_dynamicPlaybackSpeed;}
	    // Setting the current value does nothing; any other value is pushed to every effect
	    // component at once.
	    set
	    {
		    if (m_dynamicPlaybackSpeed == value)
		    {
			    return;
		    }
				
		    m_dynamicPlaybackSpeed = value;
		    ReflectPlaybackSpeed();
	    }
    }
    /// <summary>
    /// Table speed times runtime speed; for example, a static 2 with a dynamic 0.5 gives 1.
    /// </summary>
    private float EffectivePlaybackSpeed { get { return m_staticPlaybackSpeed * m_dynamicPlaybackSpeed; } }

    /// <summary>
    /// True unless the primary fade method is NONE, in which case RequestFadeOut returns the object
    /// at once.
    /// </summary>
    public bool CanFadeOutAnalog { get { return App.DataTableEffectFadeMethod.ID.NONE != m_eFadeMethodID;} }
	
	
	// -----------------------------------------------
	// Private Fields
	
	private CachedObjectList<GameObject> m_masterPool;
	/// <summary>
	/// Filled in OnCreate with one entry per particle system and VFX component, keyed by the
	/// component itself.
	/// </summary>
	private Dictionary<Component, EffectMetadata> m_effectMetadataDictionary;
	private ParticleSystem[] m_particleSystemArray;
	private VisualEffect[] m_visualEffectArray;
	private bool m_bUsesVFXGraph;
	private TrailRenderer[] m_trailRendererArray;
	private bool m_bUsesTrailRenderer;
	private PooledEffectTimedAutoRecallController m_autoRecallController;
    const float c_fDefaultPlaybackSpeed = 1.0f;
    
    /// <summary>
    /// Set by Create; OnCreate reads this ID's table row, and the alpha warnings print it.
    /// </summary>
    private App.DataTableEffect.ID m_eEffectID = App.DataTableEffect.ID.NONE;
	
	/// <summary>
	/// The dictionary indexer throws for a component that OnCreate did not register.
	/// </summary>
	private EffectMetadata FindEffectMetadata(Component _effectComponent)
	{
		return m_effectMetadataDictionary[_effectComponent];
	}
	
	// -----------------------------------------------
	// StopEmission
	
	public const string VFXSpecialCasePlaybackSpeedPropertyName = "PlaybackSpeed";

	private float m_staticPlaybackSpeed = c_fDefaultPlaybackSpeed;
	
	private float m_dynamicPlaybackSpeed = c_fDefaultPlaybackSpeed;
	
	/// <summary>
	/// Each component gets the effective speed times its own basis. For example, static 2, dynamic
	/// 0.5 and an authored simulation speed of 0.25 give 1 × 0.25 = 0.25.
	/// </summary>
	private void ReflectPlaybackSpeed()
	{
		float fReflectionSpeed = EffectivePlaybackSpeed;
		EffectMetadata metadata;
		
        float fPSSpecificSpeed;
        ParticleSystem.MainModule mainModule;
		foreach (ParticleSystem ps in m_particleSystemArray)
		{
			metadata = FindEffectMetadata(ps);
			fPSSpecificSpeed = null != metadata ? fReflectionSpeed * metadata.PlaybackSpeedBasis : fReflectionSpeed;
			mainModule = ps.main;
			mainModule.simulationSpeed = fPSSpecificSpeed;
		}
		
		float fVESpecificPlayRate;
		foreach (VisualEffect ve in m_visualEffectArray)
		{
			metadata = FindEffectMetadata(ve);
			fVESpecificPlayRate = null != metadata ? fReflectionSpeed * metadata.PlaybackSpeedBasis : fReflectionSpeed;
			ve.playRate = fVESpecificPlayRate;
			// VFX graphs that expose a float named PlaybackSpeed also receive the same rate, so
			// the graph logic can use it.
			if (ve.HasFloat(VFXSpecialCasePlaybackSpeedPropertyName))
			{
				/* This doesn't actually uses a shader property, but it's a good enough arbitrary stand-in.
				 * Use this as needed by a given effect in VFX Graph. */
				ve.SetFloat(VFXSpecialCasePlaybackSpeedPropertyName, fVESpecificPlayRate);
			}
		}
	}

	/// <summary>
	/// Updated on every poll of the stop-emission condition.
	/// </summary>
	private int m_remainingParticleCount;
	private AwaitConditionTask m_awaitParticleCountZeroTask;
	
	private bool InitializedForStopEmission { get { return null != m_awaitParticleCountZeroTask; } }
	private void InitializeForStopEmission()
	{
		// The wait ends when no particles are alive and every trail's longest point-to-point gap
		// is under 0.01.
		m_awaitParticleCountZeroTask = new AwaitConditionTask(() =>
		{
			m_remainingParticleCount = CalcRemainingParticleCount();
			float fLongestTrailDistance = GetLongestTrailDistance();
			return 0 == m_remainingParticleCount && fLongestTrailDistance < 0.01f;
		});
		// Completion returns the object to the pool.
		m_awaitParticleCountZeroTask.OnCompleteEvent.AddListener(OnStopEmissionComplete);
		// Pushes the current emission flag to every component when stop-emission is first set up.
		ReflectEnableEmission();
	}

	/// <summary>
	/// Can be called repeatedly: the wait restarts, and the emission setter ignores the repeated
	/// false.
	/// </summary>
	private void StartStopEmission()
	{
		if (!InitializedForStopEmission)
		{
			InitializeForStopEmission();
		}
		m_awaitParticleCountZeroTask.RestartExec();
		
		EmissionEnabled = false;
	}
	
	/// <summary>
	/// Both fade routes end here or in OnAlphaFadeComplete with the same recall.
	/// </summary>
	private void OnStopEmissionComplete()
	{
		RequestReturnToPoolInstant();
	}

	private bool EmissionEnabled
	{
		set
		{
			// Unchanged values skip the push, so VFX Play and Stop are not called again.
			if (m_emissionEnabled == value)
			{
				return;
			}
			
			m_emissionEnabled = value;
			ReflectEnableEmission();
		}
	}

	private bool m_emissionEnabled = true;
	private void ReflectEnableEmission()
	{
		ParticleSystem.EmissionModule emissionModule;
		foreach (ParticleSystem ps in m_particleSystemArray)
		{
			emissionModule = ps.emission;
			emissionModule.enabled = m_emissionEnabled;
		}
        
		// VFX Graph has no emission module, so Play and Stop stand in for toggling emission.
		foreach (VisualEffect ve in m_visualEffectArray)
		{
			if (m_emissionEnabled)
			{
				ve.Play();
			}
			else
			{
				ve.Stop();
			}
		}
	}

	private int CalcRemainingParticleCount()
	{
		int nRemainingParticleCount = 0;
		foreach (ParticleSystem ps in m_particleSystemArray)
		{
			nRemainingParticleCount += ps.particleCount;
		}
		foreach (VisualEffect ve in m_visualEffectArray)
		{
			nRemainingParticleCount += ve.aliveParticleCount;
		}

		return nRemainingParticleCount;
	}

	/// <summary>
	/// Measures the largest gap between consecutive points of any trail, not a trail's total
	/// length; it returns 0 when no trails exist.
	/// </summary>
	private float GetLongestTrailDistance()
	{
		if (null == m_trailRendererArray)
		{
			return 0.0f;
		}
		float fLongestTrailDistance = 0.0f;
		float fT;
		foreach (TrailRenderer tr in m_trailRendererArray)
		{
			// Starts at 1 to compare each point with the one before it; a trail with fewer than
			// two points adds nothing.
			for (int n = 1; n < tr.positionCount; ++n)
			{
				fT = math.abs((tr.GetPosition(n - 1) - tr.GetPosition(n)).magnitude);
				if (fLongestTrailDistance < fT)
				{
					fLongestTrailDistance = fT;
				}
			}
		}

		return fLongestTrailDistance;
	}
	
	// -----------------------------------------------
	// AlphaFade

	private const float c_fDefaultAlphaFadeDuration = 0.16666666666666666666666666666667f;
	/// <summary>
	/// Particle renderers fade through the alpha channel of this colour property.
	/// </summary>
	const string c_sShurikenWriteAlphaShaderPropertyName = "_BaseColor";
	const string c_sShaderGraphColorPropertyName = "Color_4862FB2E";
	/// <summary>
	/// VFX graphs fade through this exposed float.
	/// </summary>
	const string c_sVFXGraphWriteAlphaShaderPropertyName = "FadeAlpha";
	
	private TimedTask m_alphaFadeTimedTask;
	
	private float m_targetAlpha = 1.0f;

	private App.DataTableEffectFadeMethod.ID m_eFadeMethodID = App.DataTableEffectFadeMethod.ID.NONE;
	private App.DataTableEffectFadeMethod.ID m_eExceptioalFadeMethodID = App.DataTableEffectFadeMethod.ID.NONE;

	private bool InitializedForAlphaFade { get { return null != m_alphaFadeTimedTask; } }
	
	private void InitializeForAlphaFade()
	{
		// Created with the default duration; StartAlphaFade restarts it with the duration the
		// caller passes.
		m_alphaFadeTimedTask = new TimedTask(c_fDefaultAlphaFadeDuration, false);
		m_alphaFadeTimedTask.OnRefreshTimerProgressEvent.AddListener(RefreshOnAlphaFadeTimerProgress);
		m_alphaFadeTimedTask.OnCompleteEvent.AddListener(OnAlphaFadeComplete);
		ValidateAlphaFade();
		// Writes the current alpha, 1 on a fresh object, right away.
		ReflectTargetAlpha(); // Verify setup on prefab's reflection update
	}

	private void ValidateAlphaFade()
	{
		/* Materials should use a nomenclature compatible with robust property reflection, but may stil be mismatched, and exiting
		 * with an exception because of this, while it would otherwise be valid to execute, would be needlessly crippling */
		foreach (ParticleSystem ps in m_particleSystemArray)
		{
			Renderer rend = ps.GetComponent<Renderer>();
			if (null == rend)
			{
				
				continue;
			}

			// A missing property only logs a warning; ReflectTargetAlpha then skips that renderer.
			if (!rend.material.HasProperty(c_sShurikenWriteAlphaShaderPropertyName))
			{
				Debug.LogWarning($"Effect with ID {m_eEffectID} initialized for"+
				                 $" AlphaFade but ParticleSystem {ps.gameObject.name} lacks shader property "+
				                 $"{c_sShurikenWriteAlphaShaderPropertyName}!");
			}
		}
		foreach (VisualEffect ve in m_visualEffectArray)
		{
			if (!ve.HasFloat(c_sVFXGraphWriteAlphaShaderPropertyName))
			{
				Debug.LogWarning($"Effect with ID {m_eEffectID} initialized for"+
				                 $" AlphaFade but VisualEffect {ve.gameObject.name} lacks property "+
				                 $"{c_sVFXGraphWriteAlphaShaderPropertyName}!");
			}
		}
	}
	
	private void StartAlphaFade(float _fAlphaFadeDuration = c_fDefaultAlphaFadeDuration)
	{
		if (!InitializedForAlphaFade)
		{
			InitializeForAlphaFade();
		}

		// A repeated call restarts the fade from the beginning with the given duration.
		m_alphaFadeTimedTask.RestartExec(_fAlphaFadeDuration);
	}
	private void RefreshOnAlphaFadeTimerProgress(float _fT)
	{
		// Timer progress is eased with SmootherStep and passed through InvertInTSpace before being
		// written as alpha.
		TargetAlpha = MathUtils.InvertInTSpace(MathUtils.SmootherStep(_fT));
	}
	private void OnAlphaFadeComplete()
	{
		RequestReturnToPoolInstant();
	}
	/// <remarks>
	/// Final progress result of whatever easing is intended
	/// </remarks>
	private float TargetAlpha
	{
		get { return m_targetAlpha; }
		set
		{
			// Repeated equal values skip rewriting every material.
			if (m_targetAlpha == value)
			{
				return;
			}

			m_targetAlpha = value;
			ReflectTargetAlpha();
		}
	}

	private void ReflectTargetAlpha()
	{
		Renderer rend;
		int nWriteAlphaShaderPropertyID;
		Color c;
		foreach (ParticleSystem ps in m_particleSystemArray)
		{
			rend = ps.GetComponent<Renderer>();
			if (null == rend)
			{
				
				continue;
			}

			// Zero marks that this renderer's material lacks the colour property, so it is left
			// alone.
			nWriteAlphaShaderPropertyID = 0;
			
			if (rend.material.HasProperty(c_sShurikenWriteAlphaShaderPropertyName))
			{
				nWriteAlphaShaderPropertyID = Shader.PropertyToID(c_sShurikenWriteAlphaShaderPropertyName);
			}
			
			if (0 != nWriteAlphaShaderPropertyID)
			{ 
				// Only the alpha of the existing colour is replaced. Renderer.material is the
				// renderer's own instance, so other renderers that share the asset keep their
				// alpha.
				c = rend.material.GetColor(nWriteAlphaShaderPropertyID);
				c.a = m_targetAlpha;
				rend.material.SetColor(nWriteAlphaShaderPropertyID, c);
			}
		}
		
		foreach (VisualEffect ve in m_visualEffectArray)
		{
			if (ve.HasFloat(c_sVFXGraphWriteAlphaShaderPropertyName))
			{
				ve.SetFloat(c_sVFXGraphWriteAlphaShaderPropertyName, m_targetAlpha);
			}
		}
	}
	
	// -----------------------------------------------
	// Fade Method Auto-Detection
	
	
	/// <remarks>
	/// Must be done after all the other visual effect components are intialized!
	/// </remarks>
	private void InitializeForFadeMethod(App.DataTableEffectFadeMethod.ID _eFadeMethodID)
	{
		m_eFadeMethodID = _eFadeMethodID;

		// Only StopEmission and AlphaFade set anything up; NONE or any other value leaves the
		// later fade request to fall through to an instant return.
		switch (m_eFadeMethodID)
		{
			case App.DataTableEffectFadeMethod.ID.StopEmission:
				InitializeForStopEmission();
				break;
			case App.DataTableEffectFadeMethod.ID.AlphaFade:
				InitializeForAlphaFade();
				break;
		}
	}
	private void InitializeForExceptionalFadeMethod(App.DataTableEffectFadeMethod.ID _eFadeMethodID)
	{
		// Tracked apart from the primary method, so the exceptional fade route can use a different
		// method; both may set up the same task once.
		m_eExceptioalFadeMethodID = _eFadeMethodID;

		switch (m_eExceptioalFadeMethodID)
		{
			case App.DataTableEffectFadeMethod.ID.StopEmission:
				InitializeForStopEmission();
				break;
			case App.DataTableEffectFadeMethod.ID.AlphaFade:
				InitializeForAlphaFade();
				break;
		}
	}
	// -----------------------------------------------
	// Public Methods
	
	
	public void RequestFadeOut(float _fAlphaFadeDuration = c_fDefaultAlphaFadeDuration) // Must be able to be called multiple times, as in wave end event
	{
		// For example, a table entry with AlphaFade starts the timed fade, while one with NONE
		// recalls the object immediately.
		switch (m_eFadeMethodID)
		{
			case App.DataTableEffectFadeMethod.ID.StopEmission:
				StartStopEmission();
				break;
			case App.DataTableEffectFadeMethod.ID.AlphaFade:
				StartAlphaFade(_fAlphaFadeDuration);
				break;
			default:
				RequestReturnToPoolInstant();
				break;
		}
	}	
	public void RequestFadeOutException(float _fAlphaFadeDuration = c_fDefaultAlphaFadeDuration) // Must be able to be called multiple times, as in wave end event
	{
		// Same dispatch as RequestFadeOut, but driven by the exceptional fade method.
		switch (m_eExceptioalFadeMethodID)
		{
			case App.DataTableEffectFadeMethod.ID.StopEmission:
				StartStopEmission();
				break;
			case App.DataTableEffectFadeMethod.ID.AlphaFade:
				StartAlphaFade(_fAlphaFadeDuration);
				break;
			default:
				RequestReturnToPoolInstant();
				break;
		}
	}
	
	/// <summary>
	/// Return the object to its owning pool as soon as possible.
	/// </summary>
	public void RequestReturnToPoolInstant()
	{
		// Recalls through the master pool. If Create never stored a pool, or DoDispose cleared it,
		// there is no pool to recall into.
		m_masterPool.RequestRecallTarget(gameObject);
	}
	
	
	// -----------------------------------------------
	// Private Methods
	
	private void ResetOnCheckOut()
	{
		// Trails are cleared so a reused object does not draw a streak from its previous position.
		if (m_bUsesTrailRenderer)
		{
			foreach (TrailRenderer tr in m_trailRendererArray)
			{
				tr.Clear();
			}
		}

		if (m_bUsesVFXGraph)
		{
			// The direct field write and explicit reflect reapply speeds even when the dynamic
			// speed is already 1, which the property setter would skip.
			m_dynamicPlaybackSpeed = c_fDefaultPlaybackSpeed;
			ReflectPlaybackSpeed();
		}
		else
		{
			DynamicPlaybackSpeed = c_fDefaultPlaybackSpeed;
		}
		
		

		// Stopping the tasks matters because a wait or fade left over from the last use would
		// otherwise complete and recall this fresh checkout; emission and alpha are then restored.
		if (InitializedForStopEmission)
		{
			m_awaitParticleCountZeroTask.StopExec();
			EmissionEnabled = true; 
		}

		if (InitializedForAlphaFade)
		{
			m_alphaFadeTimedTask.StopExec();
			TargetAlpha = 1.0f;
		}
	}

	// -----------------------------------------------
	// Initialization and Destruction
	
	public void Create(BaseCachedObject<GameObject> _masterPool, App.DataTableEffect.ID _eEffectID)
	{
		App.Core.DataTable dataTable = DataTableExtensions.GetDataTable();
		if (null == dataTable)
		{
			Debug.LogError("Called before DataTable is usable!");
			return;
		}

		if (App.DataTableEffect.ID.NONE == _eEffectID)
		{
			Debug.LogError("Called with ID.NONE!");
			return;
		}
		// OnCreate reads this ID and the master pool, so both are stored before the base Create()
		// call.
		m_eEffectID = _eEffectID;

		if (null == _masterPool)
		{
			Debug.LogError("Called with null _masterPool!");
			return;
		}

		MasterPool = _masterPool;
		Create();
	}

	protected override void OnCreate()
	{
		base.OnCreate();
		
		App.DataTableEffect effectTable = DataTableExtensions.GetDataTable().GetTable<App.DataTableEffect>();
		App.DataTableEffect.DataPack dataPack = effectTable.Data(m_eEffectID);
		GameObject masterGameObject = gameObject;
        
		// Passing true also collects components on inactive children.
		m_particleSystemArray = masterGameObject.GetComponentsInChildren<ParticleSystem>(true);
		
		m_visualEffectArray = masterGameObject.GetComponentsInChildren<VisualEffect>(true);
		m_bUsesVFXGraph = null != m_visualEffectArray && m_visualEffectArray.Length != 0;

		m_trailRendererArray = masterGameObject.GetComponentsInChildren<TrailRenderer>(true);
		m_bUsesTrailRenderer = null != m_trailRendererArray && m_trailRendererArray.Length != 0;
		
		// Sized for one entry per particle system and VFX component; trail renderers have no
		// metadata.
		m_effectMetadataDictionary = new Dictionary<Component, EffectMetadata>(m_particleSystemArray.Length + m_visualEffectArray.Length);
		foreach (ParticleSystem ps in m_particleSystemArray)
		{
			m_effectMetadataDictionary.Add(ps, new ParticleSystemMetadata(ps));
		}
		foreach (VisualEffect ve in m_visualEffectArray)
		{
			m_effectMetadataDictionary.Add(ve, new VisualEffectMetadata(ve));
		}
		
		float fPoolAutoRecallDuration = dataPack.poolAutoRecallDuration;
		// Auto-recall is attached only when the table gives a duration that is not approximately
		// zero.
		if (!Mathf.Approximately(fPoolAutoRecallDuration, 0.0f))
		{
			m_autoRecallController = gameObject.SafeGetComponent<PooledEffectTimedAutoRecallController>();
			m_autoRecallController.Create(m_masterPool, gameObject, fPoolAutoRecallDuration);
		}

		// The static speed is applied only after the metadata holds the authored bases. Fade setup
		// comes after every component array is filled, because both fade set-ups walk those
		// arrays.
		m_staticPlaybackSpeed = dataPack.staticPlaybackSpeed;
		ReflectPlaybackSpeed();
		InitializeForFadeMethod((App.DataTableEffectFadeMethod.ID)dataPack.fadeMethod);
		InitializeForExceptionalFadeMethod((App.DataTableEffectFadeMethod.ID)dataPack.exceptionalFade);
	}
	
	private void OnEnable()
	{
		// OnEnable is treated as a checkout; before Create it only logs an error.
		if (!IsCreated)
		{
			Debug.LogError($"Enabled before Created!");
			return;
		}
		
		ResetOnCheckOut();
	}
	

	protected override void DoDispose()
	{
		// Drops component references and disposes the auto-recall controller and both fade tasks,
		// so the fade properties report uninitialized afterwards.
		base.DoDispose();
		
		m_masterPool = null;

		if (null != m_effectMetadataDictionary)
		{
			m_effectMetadataDictionary.Clear();
			m_effectMetadataDictionary = null;
		}

		if (null != m_particleSystemArray)
		{
			for (int n = 0; n < m_particleSystemArray.Length; ++n)
			{
				m_particleSystemArray[n] = null;
			}

			m_particleSystemArray = null;
		}
		
		if (null != m_visualEffectArray)
		{
			for (int n = 0; n < m_visualEffectArray.Length; ++n)
			{
				m_visualEffectArray[n] = null;
			}

			m_visualEffectArray = null;
		}
		
		if (null != m_trailRendererArray)
		{
			for (int n = 0; n < m_trailRendererArray.Length; ++n)
			{
				m_trailRendererArray[n] = null;
			}

			m_trailRendererArray = null;
		}

		if (null != m_autoRecallController)
		{
			m_autoRecallController.Dispose();
			m_autoRecallController = null;
		}

		if (null != m_awaitParticleCountZeroTask)
		{
			m_awaitParticleCountZeroTask.Dispose();
			m_awaitParticleCountZeroTask = null;
		}

		if (null != m_alphaFadeTimedTask)
		{
			m_alphaFadeTimedTask.Dispose();
			m_alphaFadeTimedTask = null;
		}
	}
}
