/*
 * Links a photo-mode editing panel to a URP post-process Volume so that sliders and selectors
 * change Bloom, Channel Mixer, Chromatic Aberration, Color Adjustments, Depth of Field and
 * Vignette settings. m_editElementData describes each control and m_contentTypeData groups the
 * controls into tabs. OnCreate loads the photo-frame table and creates the sub-panes.
 * SetupPostProcessVolume then binds each control to a volume parameter, fills the two selectors
 * and opens the default tab. SetPostProcessingSupportActive later switches the components and
 * controls on or off together, and turning them off restores the values captured at setup.
 */
using App;
using App.Core;
using App.UI;
using Cysharp.Text;
using Rensaren.GameFrame;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;


public sealed class UXBPhotoModeEditPanel : UXJKSEditElementMultiContentListPanel<UXBPhotoModeEditPanel.ContentType, UXBPhotoModeEditPanel.EditElement>, IUXKeySpriteRefreshable
{
	/// <summary>
	/// Tabs of the panel. Count is a sentinel, so ContentTypeCount returns 4 to match the entries
	/// before it.
	/// </summary>
	public enum ContentType
	{
		Lens,
		Color,
		Filter,
		Frame,
		Count
	}

	/// <summary>
	/// One value per editable control. Count is a sentinel, and EditElementCount (12) matches the
	/// entries before it.
	/// </summary>
	public enum EditElement
	{
		DepthOfFieldFocusDistance,
		DepthOfFieldFocalLength,
		DepthOfFieldAperture,
		ColorMode,
		ColorGradingHueShift,
		ColorGradingSaturation,
		ColorGradingContrast,
		BloomThreshold,
		BloomIntensity,
		VignetteIntensity,
		ChromaticAberrationIntensity,
		Frame,
		Count
	}

	/// <summary>
	/// Lets a single dictionary hold components of different types so they can be toggled in one
	/// loop.
	/// </summary>
	private interface IVolumeComponentDatum
	{
		VolumeComponent VolumeComponent
		{
			get;
		}

		void SetActive(bool _bIsActive);
	}

	/// <summary>
	/// Wraps one component of type T taken from the profile and remembers whether it was active in
	/// the profile.
	/// </summary>
	private class VolumeComponentDatum<T> : IVolumeComponentDatum where T : VolumeComponent
	{
		private T m_volumeComponent;
		private bool m_bActiveByDefault;
		private bool m_requiresActiveStateChange;

		public T Component
		{
			get
			{
				return m_volumeComponent;
			}
		}

		public VolumeComponent VolumeComponent
		{
			get
			{
				return m_volumeComponent;
			}
		}

		/// <summary>
		/// Only components that were inactive in the profile are switched. For example, a Vignette
		/// that starts inactive becomes active on true and goes back to inactive on false, while a
		/// Bloom that starts active is never touched.
		/// </summary>
		public void SetActive(bool _bIsActive)
		{
			if (!m_requiresActiveStateChange)
			{
				return;
			}
			if (_bIsActive)
			{
				m_volumeComponent.active = true;
			}
			else
			{
				m_volumeComponent.active = m_bActiveByDefault;
			}
		}

		public VolumeComponentDatum(VolumeProfile _volumeProfile)
		{
			// Requires the profile to contain a T, because the result of TryGet is not checked
			// before active is read.
			_volumeProfile.TryGet<T>(out m_volumeComponent);
			m_bActiveByDefault = m_volumeComponent.active;
			m_requiresActiveStateChange = !m_bActiveByDefault;
		}
	}

	private enum TargetVolumeComponent
	{
		Bloom,
		ChannelMixer,
		ChromaticAberration,
		ColorAdjustments,
		DepthOfField,
		Vignette,
		Count
	}

	private enum ColorMode
	{
		Normal,
		Monotone
	}

	/// <summary>
	/// A 3x3 channel-mixer matrix in percent, one row per output channel, plus the text ID of its
	/// label.
	/// </summary>
	private class ColorModeDatum : UXTextDatum
	{
		private float m_fRedOutRedIn;
		private float m_fRedOutGreenIn;
		private float m_fRedOutBlueIn;
		private float m_fGreenOutRedIn;
		private float m_fGreenOutGreenIn;
		private float m_fGreenOutBlueIn;
		private float m_fBlueOutRedIn;
		private float m_fBlueOutGreenIn;
		private float m_fBlueOutBlueIn;

		public float RedOutRedIn
		{
			get
			{
				return m_fRedOutRedIn;
			}
		}

		public float RedOutGreenIn
		{
			get
			{
				return m_fRedOutGreenIn;
			}
		}

		public float RedOutBlueIn
		{
			get
			{
				return m_fRedOutBlueIn;
			}
		}

		public float GreenOutRedIn
		{
			get
			{
				return m_fGreenOutRedIn;
			}
		}

		public float GreenOutGreenIn
		{
			get
			{
				return m_fGreenOutGreenIn;
			}
		}

		public float GreenOutBlueIn
		{
			get
			{
				return m_fGreenOutBlueIn;
			}
		}

		public float BlueOutRedIn
		{
			get
			{
				return m_fBlueOutRedIn;
			}
		}

		public float BlueOutGreenIn
		{
			get
			{
				return m_fBlueOutGreenIn;
			}
		}

		public float BlueOutBlueIn
		{
			get
			{
				return m_fBlueOutBlueIn;
			}
		}

		public ColorModeDatum(DataTableText.ID _eTextID, float _fRedOutRedIn, float _fRedOutGreenIn, float _fRedOutBlueIn, float _fGreenOutRedIn, float _fGreenOutGreenIn, float _fGreenOutBlueIn, float _fBlueOutRedIn, float _fBlueOutGreenIn, float _fBlueOutBlueIn)
			: base(_eTextID)
		{
			m_fRedOutRedIn = _fRedOutRedIn;
			m_fRedOutGreenIn = _fRedOutGreenIn;
			m_fRedOutBlueIn = _fRedOutBlueIn;
			m_fGreenOutRedIn = _fGreenOutRedIn;
			m_fGreenOutGreenIn = _fGreenOutGreenIn;
			m_fGreenOutBlueIn = _fGreenOutBlueIn;
			m_fBlueOutRedIn = _fBlueOutRedIn;
			m_fBlueOutGreenIn = _fBlueOutGreenIn;
			m_fBlueOutBlueIn = _fBlueOutBlueIn;
		}
	}

	/// <summary>
	/// A slider whose value goes into a volume FloatParameter. The parameter is looked up through
	/// m_mapAction on every access instead of being stored, so it always comes from the component
	/// currently held in the dictionary.
	/// </summary>
	private abstract class VolumeSliderElementDatum<T> : SliderElementDatum where T : FloatParameter
	{
		/// <summary>
		/// These three values are captured in VolumeInit and restored when the element is
		/// deactivated.
		/// </summary>
		private bool m_requiresOverrideStateChange;
		private bool m_inactiveOverrideStateValue;
		private float m_fInactiveValue;
		private Func<T> m_mapAction;

		public VolumeSliderElementDatum(DataTableText.ID _eTextID, float _fRangeMin, float _fRangeMax, int _nStepCount, float _fDefaultValue)
			: base(_eTextID, _fRangeMin, _fRangeMax, _nStepCount, _fDefaultValue, 1f, "{0:0.##}", c_fMaximizeSpaceUsageNameTextXOffset)
		{
		}

		/// <summary>
		/// When activated, the parameter is overridden and reset to DefaultValue. When deactivated,
		/// the override state and value captured at VolumeInit come back. For example, an aperture
		/// that started with no override and value X gets override on and value 5, then override
		/// off and value X again.
		/// </summary>
		protected override void OnSetActive(bool _bIsActive)
		{
			base.OnSetActive(_bIsActive);
			if (m_requiresOverrideStateChange)
			{
				ParamValue.overrideState = _bIsActive ? true : m_inactiveOverrideStateValue;
			}
			if (_bIsActive)
			{
				ParamValue.value = DefaultValue;
				BackupValue = DefaultValue;
			}
			else
			{
				ParamValue.value = m_fInactiveValue;
			}
		}

		/// <summary>
		/// Before VolumeInit this logs an error and returns null.
		/// </summary>
		protected T ParamValue
		{
			get
			{
				if (m_mapAction == null)
				{
					Debug.LogError("Not initialized!");
					return null;
				}
				return m_mapAction();
			}
		}

		public override bool IsInit
		{
			get
			{
				return m_mapAction != null;
			}
		}

		/// <summary>
		/// m_mapAction has to be assigned first because the next lines read ParamValue. The
		/// override state and value read here are treated as the inactive state, so this must run
		/// while the profile still holds its original values. It also must run after the component
		/// dictionary is filled.
		/// </summary>
		public void VolumeInit(Func<T> _mapAction)
		{
			m_mapAction = _mapAction;
			SliderOnRawValueChangedAction = OnSliderRawValueChanged;
			m_inactiveOverrideStateValue = ParamValue.overrideState;
			m_requiresOverrideStateChange = !m_inactiveOverrideStateValue;
			m_fInactiveValue = ParamValue.value;
		}

		protected override void DoDispose()
		{
			m_mapAction = null;
			base.DoDispose();
		}

		/// <summary>
		/// Each raw slider value goes straight into the volume parameter and into BackupValue.
		/// </summary>
		private void OnSliderRawValueChanged(float _fRawValue)
		{
			ParamValue.value = _fRawValue;
			BackupValue = _fRawValue;
		}
	}

	/// <summary>
	/// Used for controls bound to MinFloatParameter fields: focus distance, bloom threshold and
	/// bloom intensity. The casts in SetupPostProcessVolume depend on this type matching the table
	/// entry.
	/// </summary>
	private sealed class SliderMinParamDatum : VolumeSliderElementDatum<MinFloatParameter>
	{
		public SliderMinParamDatum(DataTableText.ID _eTextID, float _fRangeMin, float _fRangeMax, int _nStepCount, float _fDefaultValue)
			: base(_eTextID, _fRangeMin, _fRangeMax, _nStepCount, _fDefaultValue)
		{
		}
	}

	/// <summary>
	/// Used for controls bound to ClampedFloatParameter fields.
	/// </summary>
	private sealed class SliderClampedParamDatum : VolumeSliderElementDatum<ClampedFloatParameter>
	{
		public SliderClampedParamDatum(DataTableText.ID _eTextID, float _fRangeMin, float _fRangeMax, int _nStepCount, float _fDefaultValue)
			: base(_eTextID, _fRangeMin, _fRangeMax, _nStepCount, _fDefaultValue)
		{
		}
	}

	/// <summary>
	/// Loaded in OnCreate. The frame selector built in SetupPostProcessVolume reads it, so OnCreate
	/// must come first.
	/// </summary>
	private DataTablePhotoFrame m_photoFrameTable;

	[SerializeField]
	private GameObject m_parent;

	[SerializeField]
	private UXBPhotoModeFramePane m_framePane;

	[SerializeField]
	private UXBPhotoModeCameraHelpPane m_cameraHelpPane;

	/// <summary>
	/// Matches the six TargetVolumeComponent entries and the dictionary capacity used in setup.
	/// </summary>
	private const int TargetVolumeComponentCount = 6;

	/// <summary>
	/// Set once by SetupPostProcessVolume. Being non-null is what IsVolumeInitialized reports.
	/// </summary>
	private Volume m_postProcessVolume;

	private Dictionary<TargetVolumeComponent, IVolumeComponentDatum> m_volumeComponentDictionary;

	private const float c_fMixerOwnColorDefault = 100f;

	private const float c_fMixerOtherColorDefault = 0f;

	/// <summary>
	/// Normal is the identity matrix, with 100 on the diagonal. In Monotone every row is a multiple
	/// of the red row: green is about 0.69 times it and blue about 0.40 times it. All three outputs
	/// therefore follow the same weighted mix of the inputs, which gives a single-tint image.
	/// </summary>
	private readonly Dictionary<ColorMode, ColorModeDatum> m_colorModeData = new Dictionary<ColorMode, ColorModeDatum>
	{
		{
			ColorMode.Normal,
			new ColorModeDatum(DataTableText.ID.BattlePhotoMode_ColorModeNormal, 100f, 0f, 0f, 0f, 100f, 0f, 0f, 0f, 100f)
		},
		{
			ColorMode.Monotone,
			new ColorModeDatum(DataTableText.ID.BattlePhotoMode_ColorModeMonotone, 29.9f, 58.7f, 11.4f, 20.678501f, 40.596262f, 7.884112f, 12.01589f, 23.589718f, 4.581308f)
		}
	};

	private const int EditElementCount = 12;

	/// <summary>
	/// Passed to every slider's base constructor. The two selectors pass the same -28 as a literal.
	/// </summary>
	private const float c_fMaximizeSpaceUsageNameTextXOffset = -28f;

	/// <summary>
	/// Slider entries are text ID, minimum, maximum, step count and default value. The concrete
	/// class of each entry must match the cast applied to it in SetupPostProcessVolume.
	/// </summary>
	private readonly Dictionary<EditElement, EditElementDatum> m_editElementData = new Dictionary<EditElement, EditElementDatum>
	{
		{
			EditElement.DepthOfFieldFocusDistance,
			new SliderMinParamDatum(DataTableText.ID.BattlePhotoMode_FocusDistance, 0f, 100f, 100, 5f)
		},
		{
			EditElement.DepthOfFieldFocalLength,
			new SliderClampedParamDatum(DataTableText.ID.BattlePhotoMode_FocalLength, 1f, 300f, 26, 12.5f)
		},
		{
			EditElement.DepthOfFieldAperture,
			new SliderClampedParamDatum(DataTableText.ID.BattlePhotoMode_Aperture, 1f, 32f, 31, 5f)
		},
		{
			EditElement.ColorMode,
			new SelectorElementDatum<ColorMode>(DataTableText.ID.BattlePhotoMode_ColorMode, -28f)
		},
		{
			EditElement.ColorGradingHueShift,
			new SliderClampedParamDatum(DataTableText.ID.BattlePhotoMode_HueShift, -180f, 180f, 36, 0f)
		},
		{
			EditElement.ColorGradingSaturation,
			new SliderClampedParamDatum(DataTableText.ID.BattlePhotoMode_Saturation, -100f, 100f, 20, 0f)
		},
		{
			EditElement.ColorGradingContrast,
			new SliderClampedParamDatum(DataTableText.ID.BattlePhotoMode_Contrast, -100f, 100f, 20, 0f)
		},
		{
			EditElement.BloomThreshold,
			new SliderMinParamDatum(DataTableText.ID.BattlePhotoMode_BloomThreshold, 0f, 2.5f, 20, 1.25f)
		},
		{
			EditElement.BloomIntensity,
			new SliderMinParamDatum(DataTableText.ID.BattlePhotoMode_BloomIntensity, 0f, 100f, 100, 1f)
		},
		{
			EditElement.VignetteIntensity,
			new SliderClampedParamDatum(DataTableText.ID.BattlePhotoMode_Vignette, 0f, 1f, 10, 0.2f)
		},
		{
			EditElement.ChromaticAberrationIntensity,
			new SliderClampedParamDatum(DataTableText.ID.BattlePhotoMode_ChromaticAberration, 0f, 1f, 10, 0f)
		},
		{
			EditElement.Frame,
			new SelectorElementDatum<DataTablePhotoFrame.ID>(DataTableText.ID.BattlePhotoMode_Frame, -28f)
		}
	};

	/// <summary>
	/// Each EditElement except Count appears in exactly one tab: 3 + 4 + 4 + 1 = 12.
	/// </summary>
	private readonly Dictionary<ContentType, ContentTypeEditElementListDatum> m_contentTypeData = new Dictionary<ContentType, ContentTypeEditElementListDatum>
	{
		{
			ContentType.Lens,
			new ContentTypeEditElementListDatum(DataTableText.ID.BattlePhotoMode_Lens, new List<EditElement>
			{
				EditElement.DepthOfFieldFocusDistance,
				EditElement.DepthOfFieldFocalLength,
				EditElement.DepthOfFieldAperture
			})
		},
		{
			ContentType.Color,
			new ContentTypeEditElementListDatum(DataTableText.ID.BattlePhotoMode_Color, new List<EditElement>
			{
				EditElement.ColorMode,
				EditElement.ColorGradingHueShift,
				EditElement.ColorGradingSaturation,
				EditElement.ColorGradingContrast
			})
		},
		{
			ContentType.Filter,
			new ContentTypeEditElementListDatum(DataTableText.ID.BattlePhotoMode_Filter, new List<EditElement>
			{
				EditElement.BloomThreshold,
				EditElement.BloomIntensity,
				EditElement.VignetteIntensity,
				EditElement.ChromaticAberrationIntensity
			})
		},
		{
			ContentType.Frame,
			new ContentTypeEditElementListDatum(DataTableText.ID.BattlePhotoMode_Frame, new List<EditElement>
			{
				EditElement.Frame
			})
		}
	};

	[SerializeField]
	private UXDataTableText m_titleText;

	/// <summary>
	/// Shows or hides the parent GameObject directly.
	/// </summary>
	public bool IsParentActive
	{
		get
		{
			return m_parent.activeSelf;
		}
		set
		{
			m_parent.SetActive(value);
		}
	}

	public UXBPhotoModeCameraHelpPane CameraHelpPane
	{
		get
		{
			return m_cameraHelpPane;
		}
	}

	/// <summary>
	/// Reports true while this panel or the camera help pane is animating. The frame pane is not
	/// checked.
	/// </summary>
	public bool IsAnySubPanelAnimating
	{
		get
		{
			if (IsAnimating)
			{
				return true;
			}
			if (CameraHelpPane.IsAnimating)
			{
				return true;
			}
			return false;
		}
	}

	public bool IsVolumeInitialized
	{
		get
		{
			return null != m_postProcessVolume;
		}
	}

	/// <summary>
	/// This accessor and the five after it are valid only after SetupPostProcessVolume has filled
	/// the dictionary.
	/// </summary>
	private Bloom VolumeBloom
	{
		get
		{
			return (Bloom)m_volumeComponentDictionary[TargetVolumeComponent.Bloom].VolumeComponent;
		}
	}

	private ChannelMixer VolumeChannelMixer
	{
		get
		{
			return (ChannelMixer)m_volumeComponentDictionary[TargetVolumeComponent.ChannelMixer].VolumeComponent;
		}
	}

	private ChromaticAberration VolumeChromaticAberration
	{
		get
		{
			return (ChromaticAberration)m_volumeComponentDictionary[TargetVolumeComponent.ChromaticAberration].VolumeComponent;
		}
	}

	private ColorAdjustments VolumeColorAdjustments
	{
		get
		{
			return (ColorAdjustments)m_volumeComponentDictionary[TargetVolumeComponent.ColorAdjustments].VolumeComponent;
		}
	}

	private DepthOfField VolumeDepthOfField
	{
		get
		{
			return (DepthOfField)m_volumeComponentDictionary[TargetVolumeComponent.DepthOfField].VolumeComponent;
		}
	}

	private Vignette VolumeVignette
	{
		get
		{
			return (Vignette)m_volumeComponentDictionary[TargetVolumeComponent.Vignette].VolumeComponent;
		}
	}

	/// <summary>
	/// Runs only once. A second call with the same volume returns quietly, and a call with a
	/// different volume logs an error and is ignored, so the first binding stays.
	/// </summary>
	public void SetupPostProcessVolume(Volume _postProcessVolume)
	{
		if (null == _postProcessVolume)
		{
			Debug.LogError("null _postProcessVolume!");
			return;
		}
		if (IsVolumeInitialized)
		{
			if (_postProcessVolume != m_postProcessVolume)
			{
				Debug.LogError("Has already been initialized with another Volume!");
			}
			return;
		}
		m_postProcessVolume = _postProcessVolume;
		VolumeProfile profile = m_postProcessVolume.profile;
		// Each wrapper records the component's active flag in the profile before anything below
		// changes it.
		m_volumeComponentDictionary = new Dictionary<TargetVolumeComponent, IVolumeComponentDatum>(6);
		m_volumeComponentDictionary[TargetVolumeComponent.Bloom] = new VolumeComponentDatum<Bloom>(profile);
		m_volumeComponentDictionary[TargetVolumeComponent.ChannelMixer] = new VolumeComponentDatum<ChannelMixer>(profile);
		m_volumeComponentDictionary[TargetVolumeComponent.ChromaticAberration] = new VolumeComponentDatum<ChromaticAberration>(profile);
		m_volumeComponentDictionary[TargetVolumeComponent.ColorAdjustments] = new VolumeComponentDatum<ColorAdjustments>(profile);
		m_volumeComponentDictionary[TargetVolumeComponent.DepthOfField] = new VolumeComponentDatum<DepthOfField>(profile);
		m_volumeComponentDictionary[TargetVolumeComponent.Vignette] = new VolumeComponentDatum<Vignette>(profile);
		((SliderMinParamDatum)m_editElementData[EditElement.DepthOfFieldFocusDistance]).VolumeInit(() => VolumeDepthOfField.focusDistance);
		((SliderClampedParamDatum)m_editElementData[EditElement.DepthOfFieldFocalLength]).VolumeInit(() => VolumeDepthOfField.focalLength);
		((SliderClampedParamDatum)m_editElementData[EditElement.DepthOfFieldAperture]).VolumeInit(() => VolumeDepthOfField.aperture);
		((SelectorElementDatum<ColorMode>)m_editElementData[EditElement.ColorMode]).Init(EnumUtils.GetValues<ColorMode>().ToList(), (ColorMode eColorMode) => m_colorModeData[eColorMode].TextID.GetLocalizedText(), delegate(ColorMode eColorMode)
		{
			// Copies the chosen mode's nine matrix values into the channel mixer. They take effect
			// through the overrides switched on further down.
			ChannelMixer volumeChannelMixer = VolumeChannelMixer;
			ColorModeDatum colorModeDatum = m_colorModeData[eColorMode];
			volumeChannelMixer.redOutRedIn.value = colorModeDatum.RedOutRedIn;
			volumeChannelMixer.redOutGreenIn.value = colorModeDatum.RedOutGreenIn;
			volumeChannelMixer.redOutBlueIn.value = colorModeDatum.RedOutBlueIn;
			volumeChannelMixer.greenOutRedIn.value = colorModeDatum.GreenOutRedIn;
			volumeChannelMixer.greenOutGreenIn.value = colorModeDatum.GreenOutGreenIn;
			volumeChannelMixer.greenOutBlueIn.value = colorModeDatum.GreenOutBlueIn;
			volumeChannelMixer.blueOutRedIn.value = colorModeDatum.BlueOutRedIn;
			volumeChannelMixer.blueOutGreenIn.value = colorModeDatum.BlueOutGreenIn;
			volumeChannelMixer.blueOutBlueIn.value = colorModeDatum.BlueOutBlueIn;
		});
		((SliderClampedParamDatum)m_editElementData[EditElement.ColorGradingHueShift]).VolumeInit(() => VolumeColorAdjustments.hueShift);
		((SliderClampedParamDatum)m_editElementData[EditElement.ColorGradingSaturation]).VolumeInit(() => VolumeColorAdjustments.saturation);
		((SliderClampedParamDatum)m_editElementData[EditElement.ColorGradingContrast]).VolumeInit(() => VolumeColorAdjustments.contrast);
		((SliderMinParamDatum)m_editElementData[EditElement.BloomThreshold]).VolumeInit(() => VolumeBloom.threshold);
		((SliderMinParamDatum)m_editElementData[EditElement.BloomIntensity]).VolumeInit(() => VolumeBloom.intensity);
		((SliderClampedParamDatum)m_editElementData[EditElement.VignetteIntensity]).VolumeInit(() => VolumeVignette.intensity);
		((SliderClampedParamDatum)m_editElementData[EditElement.ChromaticAberrationIntensity]).VolumeInit(() => VolumeChromaticAberration.intensity);
		// The frame list below keeps only frames whose unlocking DLC entitlement the platform
		// reports as owned, sorts them by the table's index column, and labels them with their
		// localized names.
		PlatformSpecificManager platformManager = CartridgeBase<PlatformSpecificGF>.Instance.GenericManager;
		((SelectorElementDatum<DataTablePhotoFrame.ID>)m_editElementData[EditElement.Frame]).Init((from ePhotoFrameID in EnumUtils.GetValues<DataTablePhotoFrame.ID>()
		where platformManager.HasDLCEntitlement(EnumUtils.IntCast<DataTableDLCEntitlement.ID>(m_photoFrameTable.Data(ePhotoFrameID).unlockDLCEntitlementID))
		orderby m_photoFrameTable.Data(ePhotoFrameID).index
		select ePhotoFrameID).ToList(), (DataTablePhotoFrame.ID ePhotoFrameID) => ((DataTableText.ID)m_photoFrameTable.Data(ePhotoFrameID).nameTextID).GetLocalizedText(), delegate(DataTablePhotoFrame.ID ePhotoFrameID)
		{
			// The pane's previous active state is read before it changes and passed on to
			// LoadFrameSprite. NONE only hides the pane and loads no sprite.
			bool isActive = m_framePane.IsActive;
			bool isNoFrame = DataTablePhotoFrame.ID.NONE == ePhotoFrameID;
			m_framePane.IsActive = !isNoFrame;
			if (!isNoFrame)
			{
				m_framePane.LoadFrameSprite(m_photoFrameTable.Data(ePhotoFrameID).spriteAssetAddress, isActive);
			}
		});
		// The channel-mixer overrides are set here and not restored by
		// SetPostProcessingSupportActive, so the selected matrix keeps applying while the
		// component is active.
		ChannelMixer volumeChannelMixer = VolumeChannelMixer;
		volumeChannelMixer.redOutRedIn.overrideState = true;
		volumeChannelMixer.redOutBlueIn.overrideState = true;
		volumeChannelMixer.redOutGreenIn.overrideState = true;
		volumeChannelMixer.greenOutRedIn.overrideState = true;
		volumeChannelMixer.greenOutBlueIn.overrideState = true;
		volumeChannelMixer.greenOutGreenIn.overrideState = true;
		volumeChannelMixer.blueOutRedIn.overrideState = true;
		volumeChannelMixer.blueOutBlueIn.overrideState = true;
		volumeChannelMixer.blueOutGreenIn.overrideState = true;
		DepthOfField volumeDepthOfField = VolumeDepthOfField;
		// In Bokeh mode URP uses the focus distance, focal length and aperture parameters that the
		// Lens sliders control.
		volumeDepthOfField.mode.value = DepthOfFieldMode.Bokeh;
		volumeDepthOfField.mode.overrideState = true;
		// Opens the panel on the Lens tab once every control is bound.
		SetContentType(DefaultContentType, true);
	}

	/// <summary>
	/// Components are switched first and then the controls, whose OnSetActive writes default or
	/// captured values into those components. Activating also returns the tab bar to Lens.
	/// </summary>
	public void SetPostProcessingSupportActive(bool _bIsActive)
	{
		if (m_volumeComponentDictionary != null)
		{
			foreach (KeyValuePair<TargetVolumeComponent, IVolumeComponentDatum> item in m_volumeComponentDictionary)
			{
				item.Value.SetActive(_bIsActive);
			}
		}
		if (m_editElementData != null)
		{
			foreach (KeyValuePair<EditElement, EditElementDatum> element in m_editElementData)
			{
				element.Value.SetActive(_bIsActive);
			}
		}
		if (_bIsActive)
		{
			InternalTabField.SelectedTab = (int)DefaultContentType;
		}
	}

	protected override Dictionary<EditElement, EditElementDatum> EditElementData
	{
		get
		{
			return m_editElementData;
		}
	}

	protected override int ContentTypeCount
	{
		get
		{
			return 4;
		}
	}

	protected override ContentType DefaultContentType
	{
		get
		{
			return ContentType.Lens;
		}
	}

	protected override Dictionary<ContentType, ContentTypeEditElementListDatum> ContentTypeData
	{
		get
		{
			return m_contentTypeData;
		}
	}

	/// <summary>
	/// After the base step, the title text is updated to the selected tab's name.
	/// </summary>
	protected override void DoOnSetContentTypeBeforeReplaceRowData(ContentType _eContentType)
	{
		base.DoOnSetContentTypeBeforeReplaceRowData(_eContentType);
		m_titleText.DataTableTextID = m_contentTypeData[_eContentType].TextID;
	}

	/// <summary>
	/// Key sprites are shown only in the camera help pane, so the request is forwarded there.
	/// </summary>
	public void RequestKeySpriteRefresh()
	{
		m_cameraHelpPane?.RequestKeySpriteRefresh();
	}

	/// <summary>
	/// The frame table is loaded and the sub-panes are created before the tab rows are built and
	/// the title text is created.
	/// </summary>
	protected override void OnCreate()
	{
		base.OnCreate();
		DataTable instance = CartridgeBase<DataTable>.Instance;
		m_photoFrameTable = instance.GetTable<DataTablePhotoFrame>();
		m_framePane.Create();
		m_cameraHelpPane.Create();
		BuildContentTypeRowData();
		m_titleText.Create();
	}

	/// <summary>
	/// Disposes the owned panes and title text and drops the references to the volume and its
	/// components. The preset color-mode data is cleared, so the color-mode selector no longer
	/// works after disposal.
	/// </summary>
	protected override void DoDispose()
	{
		if (null != m_titleText)
		{
			m_titleText.Dispose();
			m_titleText = null;
		}
		if (m_colorModeData != null)
		{
			m_colorModeData.Clear();
		}
		if (m_volumeComponentDictionary != null)
		{
			m_volumeComponentDictionary.Clear();
			m_volumeComponentDictionary = null;
		}
		m_postProcessVolume = null;
		if (null != m_cameraHelpPane)
		{
			m_cameraHelpPane.Dispose();
			m_cameraHelpPane = null;
		}
		if (null != m_framePane)
		{
			m_framePane.Dispose();
			m_framePane = null;
		}
		m_parent = null;
		m_photoFrameTable = null;
		base.DoDispose();
	}
}
