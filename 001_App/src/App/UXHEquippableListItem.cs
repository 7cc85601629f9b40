/*
 * List row widget for equippable items: a category icon or a lock icon, an equipped marker, a
 * price coloured by affordability, and an unusable explanation. Lock state, affordability and the
 * price value are cached and pushed to their widgets only when they change. The marker, price and
 * explanation visibility write straight to their game objects. OnCreate applies the initial
 * caches, so a new row shows the category icon and the unaffordable colour until told otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	public sealed class UXHEquippableListItem :
		UXJKSCommonListItem
	{
		#region Appearance Properties

		[SerializeField]
		private UXFormattedImage m_categoryIcon = null;
		public Sprite CategoryIconSprite
		{
			get
			{
				return m_categoryIcon.Sprite;
			}
			set
			{
				m_categoryIcon.Sprite = value;
			}
		}

		[SerializeField]
		private UXFormattedImage m_lockIcon = null;
		/// <summary>
		/// Starts false; as the setter skips equal values, OnCreate calls ReflectLocked to apply
		/// this initial state.
		/// </summary>
		private bool m_bIsLocked = default;
		public bool IsLocked
		{
			get
			{
				return m_bIsLocked;
			}
			set
			{
				if (value == m_bIsLocked)
				{
					return;
				}

				m_bIsLocked = value;
				ReflectLocked();
			}
		}

		/// <summary>
		/// Locked rows show only the lock icon, unlocked rows only the category icon.
		/// </summary>
		private void ReflectLocked()
		{
			m_categoryIcon.RequestSetVisible(!m_bIsLocked);
			m_lockIcon.RequestSetVisible(m_bIsLocked);
		}

		[SerializeField]
		private GameObject m_equippedMarkerGO = null;
		[SerializeField]
		private UXDataTableText m_equippedMarkerText = null;
		public bool IsEquippedMarkerActive
		{
			get
			{
				return m_equippedMarkerGO.activeSelf;
			}
			set
			{
				m_equippedMarkerGO.SetActive(value);
			}
		}

		[SerializeField]
		private GameObject m_priceGO = null;
		[SerializeField]
		private UXFormattedText m_priceText = null;
		public bool IsPriceActive
		{
			get
			{
				return m_priceGO.activeSelf;
			}
			set
			{
				m_priceGO.SetActive(value);
			}
		}

		[SerializeField]
		private Color m_priceAffordableColor = Color.white;
		[SerializeField]
		private Color m_priceUnaffordableColor = Color.red;
		/// <summary>
		/// Starts false, and OnCreate applies it directly, so a new row shows the unaffordable
		/// colour.
		/// </summary>
		private bool m_bIsPriceAffordableCached = default;
		public bool IsPriceAffordable
		{
			get
			{
				return m_bIsPriceAffordableCached;
			}
			set
			{
				if (m_bIsPriceAffordableCached == value)
				{
					return;
				}

				m_bIsPriceAffordableCached = value;
				ReflectIsPriceAffordable();
			}
		}
		private void ReflectIsPriceAffordable()
		{
			// Only the price text's colour changes; the number is set separately by SetPrice.
			m_priceText.Text.color = m_bIsPriceAffordableCached ? m_priceAffordableColor : m_priceUnaffordableColor;
		}
		/// <summary>
		/// -1 marks no price written yet; any other first value writes the text, while a first
		/// SetPrice(-1) is skipped.
		/// </summary>
		private int m_nCachedPriceValue = -1;
		public void SetPrice(int _nPriceValue)
		{
			if (m_nCachedPriceValue == _nPriceValue)
			{
				return;
			}

			m_nCachedPriceValue = _nPriceValue;
			m_priceText.SetTextUnformattedInt(_nPriceValue);
		}

		[SerializeField]
		private GameObject m_unusableExplanationGO = null;
		[SerializeField]
		private UXDataTableText m_unusableExplanationText = null;
		public bool IsUnusableExplanationActive
		{
			get
			{
				return m_unusableExplanationGO.activeSelf;
			}
			set
			{
				m_unusableExplanationGO.SetActive(value);
			}
		}
		/// <summary>
		/// Passes straight through to the explanation text widget.
		/// </summary>
		public DataTableText.ID UnusableExplanationTextID
		{
			get
			{
				return m_unusableExplanationText.DataTableTextID;
			}
			set
			{
				m_unusableExplanationText.DataTableTextID = value;
			}
		}

		#endregion // Appearance Properties

		#region UXListItem

		protected override void OnCreate()
		{
			base.OnCreate();

			m_categoryIcon.Create();
			m_lockIcon.Create();
			ReflectLocked();

			m_equippedMarkerText.Create();

			m_priceText.Create();
			ReflectIsPriceAffordable();

			m_unusableExplanationText.Create();
		}

		/// <summary>
		/// Disposes the widgets in reverse of their creation order and drops the game object
		/// references.
		/// </summary>
		protected override void DoDispose()
		{
			if (null != m_unusableExplanationText)
			{
				m_unusableExplanationText.Dispose();
				m_unusableExplanationText = null;
			}
			m_unusableExplanationText = null;

			if (null != m_priceText)
			{
				m_priceText.Dispose();
				m_priceText = null;
			}
			m_priceGO = null;

			if (null != m_equippedMarkerText)
			{
				m_equippedMarkerText.Dispose();
				m_equippedMarkerText = null;
			}
			m_equippedMarkerGO = null;

			if (null != m_lockIcon)
			{
				m_lockIcon.Dispose();
				m_lockIcon = null;
			}

			if (null != m_categoryIcon)
			{
				m_categoryIcon.Dispose();
				m_categoryIcon = null;
			}

			base.DoDispose();
		}

		#endregion // UXListItem
	}
}
