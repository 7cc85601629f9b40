/*
 * Drives the screen side of a cut-in. Play swaps the main camera for the cut-in camera and moves
 * the CRI audio listener to it. It also backs up the first Bloom found on the scene's root
 * volumes, looks up the camera animator's parameter hashes and starts a fade whose color is
 * sampled from that animator. While the tracker is playing, stopping or stopped, Update copies
 * animated focal length and bloom values onto the camera and the Bloom. When the director raises
 * stopped, the original camera, listener and bloom values are restored and the fade is forced to
 * finish.
 */
namespace App.SpSkillCutIn
{
	using System;
	using System.Reflection;
	using UnityEngine;
	using UnityEngine.SceneManagement;
	using UnityEngine.Rendering;
	using UnityEngine.Rendering.Universal;
	using CutinUtils;

	using Rensaren.GameFrame;
	using Rensaren.GameFrame.Cartridge;

	using Rensaren.Core;
	using CriWare;

	public class SpSkillCutInScreenController : MonoBehaviour
	{
		/// <summary>
		/// Found on this same object in Play, so the binder and tracker components must be there
		/// before Play is called.
		/// </summary>
		private SpSkillCutInDirectorBinder m_binder;
		private SpSkillCutInAnimationTracker m_animTracker;
		private Camera m_orgCamera;

		private Bloom m_orgBloom;
		private BackupParams m_backupParams;
		private SpSkillFadeExecuter m_fadeExecuter;

		/// <summary>
		/// Parameter names expected on the camera animator; a missing name yields hash 0, and the
		/// current value is kept.
		/// </summary>
		private static readonly string	param_key_screen_fade = "camera_screen_fade";
		private static readonly string	param_key_focal_length = "camera_focal_length";
		private static readonly string	param_key_bloom_intensity = "camera_bloom_intensity";
		private static readonly string	param_key_bloom_threshold = "camera_bloom_threshold";
		/// <summary>
		/// The hashes are static, so all instances share them, and each StartDirectionCamera
		/// overwrites them.
		/// </summary>
		private static int	param_hash_screen_fade = 0;
		private static int	param_hash_focal_length = 0;
		private static int	param_hash_bloom_intensity = 0;
		private static int	param_hash_bloom_threshold = 0;

		/// <summary>
		/// Bloom values saved before the cut-in writes into the shared profile, restored in
		/// FinishDirectionCamera.
		/// </summary>
		struct BackupParams
		{
			public float	bloom_threshold;
			public float	bloom_intensity;
		};

		// Start is called before the first frame update
		void Start()
		{
		}

		// Update is called once per frame
		void Update()
		{
			// Before Play, the tracker is null and nothing is updated.
			if (this.m_animTracker == null) { return; }
			switch (this.m_animTracker.CurrPlaySate)
			{
				case SpSkillCutInAnimationTracker.PlayState.Playing:
				case SpSkillCutInAnimationTracker.PlayState.Stopping:
				case SpSkillCutInAnimationTracker.PlayState.Stopped:
					UpdateFocalLength();
					UpdateBloom();
					break;
			}
		}
		private void OnDestroy()
		{
			this.m_fadeExecuter = null;
		}

		public void Play()
		{
			// Both components are taken from this same GameObject.
			this.m_binder = this.GetComponent<SpSkillCutInDirectorBinder>();
			this.m_animTracker = this.GetComponent<SpSkillCutInAnimationTracker>();
			this.StartDirectionCamera();
			this.StartScreenFade();

			// The handler unsubscribes itself, so each Play handles exactly one director stop.
			m_binder.Director.stopped += _evStopped;
		}
		void _evStopped(UnityEngine.Playables.PlayableDirector d)
		{
			this.FinishDirectionCamera();
			this.FinishScreenFade();
			d.stopped -= _evStopped;
		}

		public void Stop()
		{
			// Only a Playing tracker is told to stop; calls in any other state do nothing.
			if (this.m_animTracker != null && this.m_animTracker.CurrPlaySate == SpSkillCutInAnimationTracker.PlayState.Playing)
			{
				this.m_animTracker.Stop();
			}
		}

		// 指定オブジェクトのコンポーネントの同フィールドの値をコピーする
		static void CopyCompomentField<T>(GameObject targetObject, GameObject srcObject, string[] ignoreKeys = null)
		{
			// Copies every non-public instance field of the component type from the source object
			// to the target by reflection, skipping field names listed in ignoreKeys.
			T	a = targetObject.GetComponent<T>();
			T	b = srcObject.GetComponent<T>();

			var fields = a.GetType().GetFields( BindingFlags.Instance | BindingFlags.NonPublic);
			for (int i = 0; i < fields.Length; i++)
			{
				var field = fields[i];
				if (ignoreKeys != null)
				{
					if (Array.FindIndex(ignoreKeys, key => key == field.Name) != -1) { continue; } // 無視キーリストにある場合はスキップ
				}
				field.SetValue(a, field.GetValue(b));
			}
		}

		private void StartDirectionCamera()
		{
			// The current main camera is remembered so FinishDirectionCamera can switch back to
			// it.
			m_orgCamera = Camera.main;

			// カメラのコンポーネントを演出用カメラにコピーして、演出用カメラのコンポーネント類の有効化。
			var cutinCamera = this.m_binder.CameraAnimator.GetComponentInChildren<Camera>(true);
			// The cut-in camera takes the original's camera settings and URP data, then is reset
			// to its parent's origin with unit scale, turned 180 degrees about Y.
			cutinCamera.CopyFrom(this.m_orgCamera);
			CopyCompomentField<UniversalAdditionalCameraData>(cutinCamera.gameObject, m_orgCamera.gameObject);
			cutinCamera.transform.rotation = Quaternion.identity;
			cutinCamera.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
			cutinCamera.transform.localScale = Vector3.one;
			cutinCamera.transform.position = Vector3.zero;
			cutinCamera.transform.localPosition = Vector3.zero;

			var cutinListener = cutinCamera.gameObject.GetComponent<CriAtomListener>();
			var orgListener = m_orgCamera.gameObject.GetComponent<CriAtomListener>();
			cutinCamera.enabled = true;
			// Audio listening moves to the cut-in camera together with the view; a missing
			// original listener is tolerated.
			cutinListener.enabled = true;
			if (orgListener != null) { orgListener.enabled = false; }
			// カメラ切り替え
			this.m_orgCamera.enabled = false;
			this.m_orgCamera.gameObject.SetActive(false);

			// ボリュームプロファイルの参照を取得
			var scene = SceneManager.GetActiveScene();
			GameObject[] rootGameObjects = scene.GetRootGameObjects();
			// Volumeを探してbloomがあるかチェック
			foreach (var gameObject in rootGameObjects)
			{
				// Only Volume components on root objects are searched, and the first profile
				// holding a Bloom wins; the inner break leaves the volume loop and the outer check
				// leaves the object loop.
				var volumes = gameObject.GetComponents<Volume>();
				foreach (var volume in volumes)
				{
					// ボリュームプロファイルからBloom参照を取得
					if (volume.profile.TryGet(out m_orgBloom))
					{
						break;
					}
				}
				if (m_orgBloom != null) { break; }
			}
			if (m_orgBloom != null)
			{
				// UpdateBloom writes straight into the profile, so these saved values are needed
				// to undo it.
				m_backupParams.bloom_intensity = m_orgBloom.intensity.value;
				m_backupParams.bloom_threshold = m_orgBloom.threshold.value;
			}

			// Lookups run against the cut-in camera's animator, and any name it lacks gives 0.
			param_hash_screen_fade = this.m_binder.CameraAnimator.parameters.GetParameterHash(param_key_screen_fade);
			param_hash_focal_length = this.m_binder.CameraAnimator.parameters.GetParameterHash(param_key_focal_length);
			param_hash_bloom_intensity = this.m_binder.CameraAnimator.parameters.GetParameterHash(param_key_bloom_intensity);
			param_hash_bloom_threshold = this.m_binder.CameraAnimator.parameters.GetParameterHash(param_key_bloom_threshold);
		}

		private void StartScreenFade()
		{
			// The executer is created once and reused by later plays.
			if (this.m_fadeExecuter == null)
			{
				// Fadeここから
				this.m_fadeExecuter = new SpSkillFadeExecuter(() => this._fadeColorFunc());
			}
			
			CartridgeBase<Fader>.Instance.FadeFromExecuter(this.m_fadeExecuter, null);
		}

		private Color _fadeColorFunc()
		{
			if (this.m_animTracker.IsAnimationPlaying)
			{
				// The animated value's sign picks the color and its size sets alpha. For example,
				// -0.4 gives black at alpha 0.4, and 2 gives white scaled by 2 at alpha 1.
				var s = this.m_binder.CameraAnimator.GetFloat(SpSkillCutInScreenController.param_hash_screen_fade);
				var a = Mathf.Abs(s);
				// Mathf.Max keeps the RGB scale at 1 or more, and Clamp01 then bounds alpha to
				// 0..1.
				var result = ((s < 0) ? Color.black : Color.white) * Mathf.Max(a, 1f);
				result.a = Mathf.Clamp01(a);
				return result;
			}
			// When the animation is not playing, the fader keeps its current filler color.
			return CartridgeBase<Fader>.Instance.FillerColor;
		}
		private void UpdateFocalLength()
		{
			// カメラパラメータは現在の設定を退避と復元するような事はしなくていい
			var c = this.m_binder.CameraAnimator.GetComponentInChildren<Camera>(true);
			// The focal length falls back to the current field of view when the parameter is
			// missing and is held at 1 or more before the aspect-ratio adjustment.
			var l = Mathf.Max( ((Extensions.GetFloat(this.m_binder.CameraAnimator ,SpSkillCutInScreenController.param_hash_focal_length, c.fieldOfView))), 1);
			c.fieldOfView = PersistentUIController.CalcAspectRatioAdjustedVerticalFov(l);
		}

		private void UpdateBloom()
		{
			if (this.m_orgBloom != null)
			{
				// A missing parameter keeps the Bloom's current value, so the profile is left
				// unchanged.
				this.m_orgBloom.intensity.value = Extensions.GetFloat(this.m_binder.CameraAnimator,  param_hash_bloom_intensity, this.m_orgBloom.intensity.value);
				this.m_orgBloom.threshold.value = Extensions.GetFloat(this.m_binder.CameraAnimator, param_hash_bloom_threshold, this.m_orgBloom.threshold.value);
			}
		}

		private void FinishDirectionCamera()
		{
			// Clearing m_orgCamera at the end makes a second call do nothing.
			if (this.m_orgCamera != null)
			{
				var cutinCamera = this.m_binder.CameraAnimator.GetComponentInChildren<Camera>(true);
				var cutinListener = cutinCamera.gameObject.GetComponent<CriAtomListener>();
				var orgListener = m_orgCamera.gameObject.GetComponent<CriAtomListener>();
				// The original camera is reactivated before the cut-in camera and listener are
				// turned off.
				this.m_orgCamera.gameObject.SetActive(true);
				this.m_orgCamera.enabled = true;
				if (orgListener != null) { orgListener.enabled = true; }
				cutinCamera.enabled = false;
				cutinListener.enabled = false;
				if (this.m_orgBloom != null)
				{
					// The values backed up in StartDirectionCamera undo what UpdateBloom wrote.
					this.m_orgBloom.intensity.value = this.m_backupParams.bloom_intensity;
					this.m_orgBloom.threshold.value = this.m_backupParams.bloom_threshold;
				}

				this.m_orgBloom = null;
				this.m_orgCamera = null;
			}
		}

		/// <summary>
		/// Ends the fade at once, whatever the camera animator's state.
		/// </summary>
		private void FinishScreenFade()
		{
			// フェード終了。
			CartridgeBase<Fader>.Instance.FadeForceFinish();
		}

		/// <summary>
		/// Fade step that asks the color function for a color each frame and shows the filler only
		/// while alpha exceeds Mathf.Epsilon.
		/// </summary>
		private class SpSkillFadeExecuter : Fader.FadeExecuterFixedFilterBase
		{
			private System.Func<Color> _fnColor;

			public SpSkillFadeExecuter(System.Func<Color> _colorFunc) : base(1f, null, false)
			{
				this._fnColor = _colorFunc;
			}

			protected override void startInitialize()
			{
				this.FillerActive = true;
			}

			protected override bool update(float t)
			{
				// update returns true only when no color function is set; otherwise it returns
				// false every frame.
				if (this._fnColor == null ) { return true; }
				var c = this._fnColor();
				if (c.a < Mathf.Epsilon)
				{
					// A near-zero alpha hides the filler and clears its color, leaving the screen
					// unfaded.
					this.FillerActive = false;
					this.FillerColor = Color.clear;
				}
				else
				{
					this.FillerActive = true;
					this.FillerColor = c;
				}

				return false;
			}

			protected override void finish()
			{
				// The filler is hidden when the fade finishes, including a forced finish.
				this.FillerActive = false;
			}
		}

	}

}
