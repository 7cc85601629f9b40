using App.Core;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using System;
using TMPro;
using UnityEngine;
using App;

/// <summary>
/// A single "entry" listing a function a bound control performs and its bound control.
/// </summary>
/// <remarks>
/// Order of required initialization:
/// - Set KeyText
/// - SetExplanationTextContent<br/>
/// </remarks>
[Serializable]
public sealed class UXHelpBarCellCloneList : CloneList<UXHelpBarCell>
{

}

/// <remarks>
/// This widget can multitask as the collider for a clickable button when in Keyboard mode.
/// </remarks>
public sealed class UXHelpBarCell : UXFormattedComponent, ICloneListElement
{
	/// <summary>
	/// Identifies us for cloning.
	/// </summary>
	private int m_nIndex;

	//### INSPECTOR PROPERTIES

	[SerializeField]
	private UXTextKeySprite m_textKeySprite;
	[SerializeField]
	private TextMeshProUGUI m_explanationText;
	private RectTransform m_explanationTextRectTransform;
	[SerializeField]
	private RectTransform m_collider;

	/// <summary>
	/// Our parent may want to manipulate the cell at once, so other tools are at their disposal in doing so.
	/// </summary>
	private RectTransform m_cellRectTransform;
	/// <summary>
	/// Calculation ends up starting from zero every change and loop.  Caching comes in handy.
	/// </summary>
	private float m_fExplanationTextOffset;

	//### PUBLIC ACCESSORS

	public int Index
	{
		get => m_nIndex;
		set => m_nIndex = value;
	}

	public void Init()
	{
		// Everything here is done in OnCreate()
	}

	public void ResetClone()
	{
		// Intentionally left blank
	}

	// Called when a clone is being recycled by a factory, in case there is an explicit memory operation desired.
	public void RequestClearMemory()
	{
		// Intentionally left blank
	}

	//-CONTENT

	/// <summary>
	/// This property really shouldn't have a setter.  If you need to change things about the key text, work on that object independently.
	/// </summary>
	public TextMeshProUGUI KeyText => m_textKeySprite.Text;

	/// <summary>
	/// Sets the keytext to displays a list of keys by their key sprite type.
	/// </summary>
	/// <param name="_contentArray">The list of keys to display, grouped by type.</param>
	public void SetKeyTextContent(App.DataTableKeySpriteType.ID[] _contentArray)
	{
		m_textKeySprite.SetKeyTextContent(_contentArray);
	}

	/// <remarks>
	/// <inheritdoc cref="SetKeyTextContent(App.DataTableKeySpriteType.ID[])" path="/summary"/>
	/// </remarks>
	/// <param name="_eKeySpriteType">A single key.</param>
	public void SetKeyTextContent(App.DataTableKeySpriteType.ID _eKeySpriteType)
	{
		m_textKeySprite.SetKeyTextContent(_eKeySpriteType);
	}

	/// <summary>
	/// Like <see cref="SetKeyTextContent(App.DataTableKeySpriteType.ID[])"/>, this should really be auto-populating, but is responsibility of owner.
	/// </summary>
	public void SetExplanationTextContent(App.DataTableText.ID _eExplanationTextContent)
	{
		// The ID must be cached first, because IsExplanationTextEmpty below reads the cached
		// value, not the argument.
		m_eCachedTextID = _eExplanationTextContent;

		var explanationEmpty = IsExplanationTextEmpty;
		// A NONE text ID yields an empty string and hides the label, so an empty cell shows keys
		// only.
		m_explanationText.text = explanationEmpty ? string.Empty : _eExplanationTextContent.GetLocalizedText();
		IsExplanationTextActive = !explanationEmpty;
	}

	public void ConstrainExplanationTextEnhancedLegibilityMinimumFontSize(int _nMinimumFontSize)
	{
		// This does nothing unless the platform enables enhanced text legibility.
		if (!CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.EnhanceTextLegibility)
			return;

		m_explanationText.ConstrainMinimumFontSize(_nMinimumFontSize);
	}

	//-CONTAINERS

	private bool IsExplanationTextActive
	{
		get => m_explanationText.gameObject.activeSelf;
		set => m_explanationText.SetActive(value);
	}

	public bool IsExplanationTextEmpty => App.DataTableText.ID.NONE == m_eCachedTextID;

	//-GEOM

	/// <returns>The text's preferred width in pixels.</returns>
	public float ExplanationTextPreferredWidth => m_explanationText.preferredWidth;

	/// <remarks>
	/// It is recommended to use this object for all transformations applicable to the explanation text, particularly when interpolating.
	/// </remarks>
	public RectTransform ExplanationTextRectTransform => m_explanationTextRectTransform;

	//### CELL PUBLIC FUNCTIONS

	// Consumes a datum to populate all strings on the cell.
	public void RefreshFromDatum(UXHelpCellDatum _datum)
	{
		var keySpriteController = PersistentUIControllerGF.Instance.KeySpriteController;
		// Key content is generated through the key sprite controller, so the shown icons come from
		// that controller rather than straight from the datum's IDs.
		SetKeyTextContent(keySpriteController.GenerateKeySpriteContent(_datum.DefaultKeyTypeIDArray));
		SetExplanationTextContent(_datum.TextID);
	}

	/// <summary>
	/// Sets the width of the collider hitbox for this object.  Default is height.
	/// </summary>
	/// <param name="_fWidth"></param>
	public void SetColliderWidth(float _fWidth)
	{
		m_collider.SetWidth(_fWidth);
	}

	/// <remarks>
	/// It is recommended to use this object for all transformations applicable to the cell, particularly when interpolating.
	/// </remarks>
	public RectTransform CellRectTransform => m_cellRectTransform;

	/// <summary>
	/// Can be overriden by whatever virtual cell if a specific value is ever required.
	/// </summary>
	/// <remarks>
	/// Override this if you need to reference the canonical offset for the key table.
	/// In the case of the default help cell, this number is equal to the width of the key container, plus the offset value.
	/// </remarks>
	public float ExplanationTextOffset => m_fExplanationTextOffset;

	public void RecalcTextOffset(float _fTextPaddingX)
	{
		// Empty key text contributes no width, so the explanation then starts at the padding
		// alone. For example, a key width of 40 and padding of 8 give an offset of 48; with no
		// keys the offset is 8.
		var offsetX = (string.Empty == KeyText.text) ? 0.0f : KeyText.preferredWidth;

		m_fExplanationTextOffset = offsetX + _fTextPaddingX;
		m_explanationTextRectTransform.SetAnchoredPositionX(m_fExplanationTextOffset);
	}

	public struct AnchoredPositionPair
	{
		public float m_fCells;
		public float m_fText;
	}

	private float m_fPadding;
	public float Padding
	{
		// The parent can set this to make it friendlier for comparing cells to one another for width
		get => m_fPadding;
		set
		{
			// Setting padding moves the whole cell horizontally. The stored value always mirrors
			// the cell's anchored x set here.
			m_cellRectTransform.SetAnchoredPositionX(value);
			m_fPadding = value;
		}
	}

	private const GFCInput.ButtonType c_eButtonTypeNONE = GFCInput.ButtonType.None;
	public static GFCInput.ButtonType ButtonTypeNONE => c_eButtonTypeNONE;
	public void SetClickableButton(GFCInput.ButtonType _eClickButtonType)
	{
		// NONE disables pointer reaction for this cell; any other type enables it and rebinds the
		// click.
		bool bEnable = ButtonTypeNONE != _eClickButtonType;
		m_pointerReactable.IsEnabled = bEnable;
		if (bEnable)
		{
			// Old listeners are removed first. Otherwise repeated calls would stack, and one click
			// would fire several button presses.
			m_pointerReactable.OnClick.RemoveAllListeners();
			m_pointerReactable.OnClick.AddListener(() => {
				// The lambda captures the button type passed in, so each rebind fixes the press
				// this click produces.
				CartridgeBase<GFCInput>.Instance.ButtonSetDown(_eClickButtonType);
				// Only when the clicked type matches the platform's OK button is the current
				// selectable submitted as well.
				if (GFCInput.ButtonTypeToInt(CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.OKButton) == GFCInput.ButtonTypeToInt(_eClickButtonType))
				{
					// this updates the MenuSession with this click recieved event, so that update mouse mode runs appropriately the following frame.
					// if I didn't register this as an OK button press, it doesn't update the mouse mode until you move away from the button.
					UXUtils.TryForceSubmitCurrentSelectable();
				}
			});
		}
	}

	//### UX LIFETIME

	protected override bool RunCreateOnAwake => false;

	protected override void OnCreate()
	{
		base.OnCreate();

		// The key sprite is created here, before anything reads KeyText, such as RecalcTextOffset.
		m_textKeySprite.Create();

		// This is cached only in OnCreate. ExplanationTextRectTransform is null until the cell is
		// created, and RunCreateOnAwake is false.
		m_explanationTextRectTransform = m_explanationText.GetComponent<RectTransform>();

		if (CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.EnhanceTextLegibility)
		{
			m_explanationText.ConstrainFontSizeToEnhancedLegibilityMinimum();
		}

		m_cellRectTransform = GetComponent<RectTransform>();
		// The pointer reactable is fetched from this same object, replacing any serialized
		// reference, and created before SetClickableButton may use it.
		m_pointerReactable = GetComponent<UXPointerReactableAnimated>();
		m_pointerReactable.Create();
    }

	protected override void DoDispose()
	{
		// The base is disposed before the child widgets are released.
		base.DoDispose();

		if (null != m_textKeySprite)
		{
			m_textKeySprite.Dispose();
			m_textKeySprite = null;
		}
		// The explanation text is only dereferenced here, not disposed.
		if (null != m_explanationText)
		{
			m_explanationText = null;
		}
		m_explanationTextRectTransform = null;
		m_collider = null;

		if (null != m_pointerReactable)
		{
			m_pointerReactable.Dispose();
			m_pointerReactable = null;
		}
	}

	/// <summary>
	/// NONE is the default, so a cell with no explanation set counts as empty.
	/// </summary>
	private App.DataTableText.ID m_eCachedTextID = App.DataTableText.ID.NONE;

	[SerializeField]
	private UXPointerReactableAnimated m_pointerReactable;
}
