/*
 * Builds a bottom help bar of key-prompt cells from one row of the help-bar profile table and lays
 * the cells out side by side. OnCreate fetches the data tables, positions the holder, clones a
 * fixed pool of cells and applies the serialized profile ID. Setting HelpBarProfileID later
 * repeats that last step. Applying a profile reads the row's twelve key/text slots into
 * m_cachedCellContentList, merging key-only slots into the next slot that has text. It then pushes
 * that list into the cell pool and recomputes each cell's x padding and collider width from its
 * text. The update callback repeats the width pass on a timer, and DoDispose tears down the cells,
 * lists and table references.
 */
using System;
using System.Collections.Generic;
using App;
using App.Core;
using UnityEngine;
using UnityEngine.UI;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using Object = UnityEngine.Object;

/// <summary>
/// This component is supposed to be attached to the root to master all the inner states and cells.
/// 
/// [ Guideline ]
/// 1. Problem: Users still have the idea of having different chainability for text-cells and non-text cells,
///											since they can have "non-text cells" drawn seperate among multiple text-cells.
/// 
///    Answer: Therefore, while calculating the preferred width of each cell,
///						 compare to see which one will need to "add up" multiple int he entire list vs. just "itself".
/// 
/// 2. Problem: There are "non-textual" cells that will be "collapsed" based on the "text-based" cells.
/// 
///    Answer: But here keep in mind that the cell size calculation and collapsing of the "width" still
///							 have to apply to "non-textual" cells.
/// </summary>
public sealed class UXHelpBarCellGroup : UXFormattedComponent
{
	#region Constant
		/// <summary>
		/// Number of key/text column pairs in one profile row, matching the twelve cases in
		/// GetHelpBarProfileContent. SetFromTable reads exactly this many slots and adds at most
		/// one content entry per slot, so no more than this many cells are ever active.
		/// </summary>
		public const int MaxCellCount = 12;


		private const eAlignment c_eDefaultAlignment = eAlignment.Wide;
		/// <summary>
		/// Size of the cloned cell pool. Every refresh and padding pass walks all of these, and
		/// pool entries beyond the cached content count are switched off.
		/// </summary>
		private const int c_nMaxCellDisplayCount = 30;
    #endregion


    #region Property
        [SerializeField]
        private eAlignment m_alignment = DefaultAlignment;
        private static eAlignment DefaultAlignment
        {
            get { return c_eDefaultAlignment; }
        }
        public eAlignment Alignment
        {
            get { return m_alignment; }
            // Moves the holder at once, so m_cellHolder must already be assigned when this is set.
            set
            {
				m_alignment = value;
            	ReflectAlignment();
            }
        }
        [SerializeField]
        private UnityEngine.RectTransform m_cellHolder = null;
        [SerializeField]
        private UXHelpBarCellCloneList m_cellList = new();
        
		/// <summary>
		/// Pool of CellCount cells built in OnCreate. Index i shows m_cachedCellContentList[i] when
		/// that entry exists.
		/// </summary>
		private UXHelpBarCell[] m_cellArray = null;


        private static int CellCount
        {
            get { return c_nMaxCellDisplayCount; }
        }


        /// <summary>
        /// Border width added to every cell whose explanation text is non-empty, on top of its key
        /// offset and text width.
        /// </summary>
        [SerializeField]
        private float m_cumulativePaddingOffset = 16f;
        [SerializeField]
        private float m_perCellTextPaddingX = 4f;


        private DataTableHelpBarProfile m_helpBarProfileTable = null;
        
		[SerializeField]
        private DataTableHelpBarProfile.ID m_helpBarProfileID = DataTableHelpBarProfile.ID.NONE;
        public DataTableHelpBarProfile.ID HelpBarProfileID
        {
            get { return m_helpBarProfileID; }
			// Rebuilds the cells immediately unless the new value is NONE, in which case the cells
			// keep their previous content.
			set
            {
				m_helpBarProfileID = value;
                ReflectHelpBarProfileID();
            }
        }
    #endregion


    #region Static Function
		/// <summary>
		/// Reads slot _nIdx from the given profile row; the index is 0-based, so 0 maps to the
		/// cell1 columns. Both outputs are preset to NONE, so a missing table or a NONE row yields
		/// NONE/NONE, which SetFromTable skips.
		/// </summary>
		private void GetHelpBarProfileContent(DataTableHelpBarProfile.ID _eHelpBarProfileID, int _nIdx, out DataTableHelpBarDefaultKeyType.ID _eDefaultKeyType, out DataTableText.ID _eTextID)
		{
			_eDefaultKeyType = DataTableHelpBarDefaultKeyType.ID.NONE;
            _eTextID = DataTableText.ID.NONE;

			if (null == m_helpBarProfileTable)
			{
				Debug.LogError("m_helpBarProfileTable not referenced yet!");
				return;
			}

			if (DataTableHelpBarProfile.ID.NONE == _eHelpBarProfileID)
			{
				Debug.LogError(string.Format("Invalid {0}: {1}!", nameof(_eHelpBarProfileID), _eHelpBarProfileID.ToString()));
				return;
			}

            DataTableHelpBarProfile.DataPack dataPack;
            dataPack = m_helpBarProfileTable.Data(_eHelpBarProfileID);
			// Any index outside 0–11 falls into the default label and returns the cell1 columns.
			switch (_nIdx)
			{
				/* @formatter:off */
				default:
				case 0: _eDefaultKeyType = (DataTableHelpBarDefaultKeyType.ID)dataPack.cell1DefaultKeyType; _eTextID = (DataTableText.ID)dataPack.cell1Label; break;
				case 1: _eDefaultKeyType = (DataTableHelpBarDefaultKeyType.ID)dataPack.cell2DefaultKeyType; _eTextID = (DataTableText.ID)dataPack.cell2Label; break;
				case 2: _eDefaultKeyType = (DataTableHelpBarDefaultKeyType.ID)dataPack.cell3DefaultKeyType; _eTextID = (DataTableText.ID)dataPack.cell3Label; break;
				case 3: _eDefaultKeyType = (DataTableHelpBarDefaultKeyType.ID)dataPack.cell4DefaultKeyType; _eTextID = (DataTableText.ID)dataPack.cell4Label; break;
				case 4: _eDefaultKeyType = (DataTableHelpBarDefaultKeyType.ID)dataPack.cell5DefaultKeyType; _eTextID = (DataTableText.ID)dataPack.cell5Label; break;
				case 5: _eDefaultKeyType = (DataTableHelpBarDefaultKeyType.ID)dataPack.cell6DefaultKeyType; _eTextID = (DataTableText.ID)dataPack.cell6Label; break;
				case 6: _eDefaultKeyType = (DataTableHelpBarDefaultKeyType.ID)dataPack.cell7DefaultKeyType; _eTextID = (DataTableText.ID)dataPack.cell7Label; break;
				case 7: _eDefaultKeyType = (DataTableHelpBarDefaultKeyType.ID)dataPack.cell8DefaultKeyType; _eTextID = (DataTableText.ID)dataPack.cell8Label; break;
				case 8: _eDefaultKeyType = (DataTableHelpBarDefaultKeyType.ID)dataPack.cell9DefaultKeyType; _eTextID = (DataTableText.ID)dataPack.cell9Label; break;
				case 9: _eDefaultKeyType = (DataTableHelpBarDefaultKeyType.ID)dataPack.cell10DefaultKeyType; _eTextID = (DataTableText.ID)dataPack.cell10Label; break;
				case 10:_eDefaultKeyType = (DataTableHelpBarDefaultKeyType.ID)dataPack.cell11DefaultKeyType; _eTextID = (DataTableText.ID)dataPack.cell11Label; break;
				case 11:_eDefaultKeyType = (DataTableHelpBarDefaultKeyType.ID)dataPack.cell12DefaultKeyType; _eTextID = (DataTableText.ID)dataPack.cell12Label; break;
				/* @formatter:on */
			}
		}
    #endregion


    #region Function
		/// <summary>
		/// Wide pins the holder bottom-left at x 0, and Centered pins it bottom-center at x 0.
		/// Fixed pins it bottom-center but shifts it left by half its own width, so its left edge
		/// sits on the center line.
		/// </summary>
		private void ReflectAlignment()
		{
			switch (Alignment)
			{
				case eAlignment.Wide:
					m_cellHolder.SetAnchor(RectTransformExtensions.eAnchorPresets.BottomLeft);
					m_cellHolder.SetAnchoredPositionX(0f);
					break;
				case eAlignment.Fixed:
					m_cellHolder.SetAnchor(RectTransformExtensions.eAnchorPresets.BottomCenter);

          float fPivotedWidth;
          int nCount;
          fPivotedWidth = 0.5f * m_cellHolder.sizeDelta.x;
          // Example: a holder 800 wide gives 400f, rounded to 400, so the anchored x becomes -400.
          nCount = Mathf.RoundToInt(fPivotedWidth);
          m_cellHolder.SetAnchoredPositionX(-nCount);
          break;
				case eAlignment.Centered:
					m_cellHolder.SetAnchor(RectTransformExtensions.eAnchorPresets.BottomCenter);
            m_cellHolder.SetAnchoredPositionX(0f);
            break;

				default:
					break;
			}
		}

		
        /// <summary>
        /// Reflecting the changes of help bar profile id row to the bar cells content.
        /// </summary>
        private void ReflectHelpBarProfileID()
        {
            // NONE means no profile is chosen. Returning here leaves the cells untouched instead
            // of letting SetFromTable log an error.
            if (DataTableHelpBarProfile.ID.NONE == m_helpBarProfileID)
            {
                return;
            }

            ReflectHelpBarProfileInternal();
        }
        /// <summary>
        /// Content must be set first, because RecalculatePadding measures the text that
        /// SetFromTable's refresh puts into the cells.
        /// </summary>
        private void ReflectHelpBarProfileInternal()
        {
            SetFromTable(m_helpBarProfileID);
            RecalculatePadding();
        }
        public void RequestRebuildHelpBarProfileID()
        {
            ReflectHelpBarProfileID();
        }
        /// <summary>
        /// Turns one profile row into m_cachedCellContentList and then refreshes the cells. It
        /// relies on OnCreate having created the cached list and fetched the profile table.
        /// </summary>
        private void SetFromTable(DataTableHelpBarProfile.ID _eHelpBarProfileID)
        {
            if (DataTableHelpBarProfile.ID.NONE == _eHelpBarProfileID)
            {
                Debug.LogError(string.Format("Invalid {0}: {1}!", nameof(_eHelpBarProfileID), _eHelpBarProfileID.ToString()));
                return;
            }

            KeySpriteController keySpriteController;
            keySpriteController = null;

            keySpriteController = Rensaren.GameFrame.GameFrame.GetCartridge<PersistentUIControllerGF>().KeySpriteController;

            // Both lists start empty, so content and any key-only chain left from a previous
            // profile do not carry over.
            m_cachedCellContentList.Clear();
            m_chainCellsDefaultKeyTypeList.Clear();
            {
                DataTableHelpBarDefaultKeyType.ID eKeyTypeId;
                DataTableText.ID eTextID;
                for (int i = 0; i < MaxCellCount; i++)
                {
                    GetHelpBarProfileContent(_eHelpBarProfileID, i, out eKeyTypeId, out eTextID);
                    // Slots with no key type produce no cell and do not break a pending chain.
                    if (DataTableHelpBarDefaultKeyType.ID.NONE != eKeyTypeId)
                    {
                        // A key without text is held back to be drawn inside the next text cell
                        // instead of getting a cell of its own.
                        if (DataTableText.ID.NONE == eTextID)
                        {
                            m_chainCellsDefaultKeyTypeList.Add(eKeyTypeId);
                        }
                        else if (0 == m_chainCellsDefaultKeyTypeList.Count)
                        {
                            // Plain case: one key with its own label becomes one cell showing that
                            // key's sprites.
                            m_cachedCellContentList.Add(new CellContent(
                            	eKeyTypeId,
                            	keySpriteController.GenerateKeySpriteContent(eKeyTypeId, false, false),
                                eTextID)
                            );
                        }
                        else // m_chainCellsDefaultKeyTypeList.Count >= 1
                        {
                            // Chained case: the sprites of the held keys, in slot order, followed
                            // by this slot's sprites form one cell under this slot's label.
                            // Example: slots (A, no text), (B, no text), (C, "Move") give a single
                            // cell showing A B C with "Move".
                            m_chainCellsKeySpriteTypeList.Clear();
                            foreach (DataTableHelpBarDefaultKeyType.ID eChaincell in m_chainCellsDefaultKeyTypeList)
                                m_chainCellsKeySpriteTypeList.AddRange(keySpriteController.GenerateKeySpriteContent(eChaincell, false, false));
                            m_chainCellsKeySpriteTypeList.AddRange(keySpriteController.GenerateKeySpriteContent(eKeyTypeId, false, false));

                            // The first held key, not this slot's key, becomes the cell's
                            // DefaultKeyType, so a click on the merged cell maps to the first
                            // key's button.
                            m_cachedCellContentList.Add(new CellContent(
                            	m_chainCellsDefaultKeyTypeList[0],
                            	m_chainCellsKeySpriteTypeList.ToArray(),
                                eTextID)
                            );
                            // Emptying the chain means each merged cell takes only the keys since
                            // the previous text slot. Key-only slots after the last text slot end
                            // up in no cell.
                            m_chainCellsDefaultKeyTypeList.Clear();
                        }
                    }
                }//for
            }

            RefreshFromCachedCellContent();
        }
		/// <summary>
		/// Pushes the cached content into every pooled cell in order. Cells past the content count
		/// receive a null sprite array, which ChangeCellValueDirect treats as the signal to hide.
		/// </summary>
		private void RefreshFromCachedCellContent()
		{
            if (null == m_cachedCellContentList)
                return;

			var keySpriteController = CartridgeBase<PersistentUIControllerGF>.Instance.KeySpriteController;
            PlatformSpecificManager platformSpecificManager = CartridgeBase<PlatformSpecificGF>.Instance.GenericManager;

			int nCachedCellContentListCount = m_cachedCellContentList.Count;

			DataTableKeySpriteType.ID[] eKeyTypeArray;
			DataTableText.ID eTextID;
			CellContent cellContentInstance;
			GFCInput.ButtonType eButton;
			for (int i = 0; i < CellCount; i++)
			{
				// set ui content
				eButton = UXHelpBarCell.ButtonTypeNONE;
				if (i < nCachedCellContentListCount)
				{
					cellContentInstance = m_cachedCellContentList[i];
					eKeyTypeArray = cellContentInstance.KeySpriteType;
					eTextID = cellContentInstance.DisplayTextID;
					// The click target comes from the cell's DefaultKeyType and then passes
					// through the platform manager's OK/cancel correction before it is assigned.
					eButton = keySpriteController.GetGFCButtonTypeForDefaultKeyType(cellContentInstance.DefaultKeyType);
					eButton = platformSpecificManager.CorrectOKCancelButtonBinding(eButton);
				}
				else
				{
					eKeyTypeArray = null;
					eTextID = DataTableText.ID.NONE;
				}

				ChangeCellValueDirect(i, eKeyTypeArray, eTextID, eButton);
			}
		}
        /// <summary>
        /// A null sprite array deactivates the cell and forces its click binding to NONE, whatever
        /// button was passed. Otherwise the keys, text and button are all set.
        /// </summary>
        private void ChangeCellValueDirect(int _nCellIdx, DataTableKeySpriteType.ID[] _eUXKeySpriteType, DataTableText.ID _eTextID, GFCInput.ButtonType _eOnClickButton)
        {
            bool bIsActive;
            bIsActive = null != _eUXKeySpriteType;

            UXHelpBarCell cell;
            cell = m_cellArray[_nCellIdx];
            cell.gameObject.SetActive(bIsActive);
            if (bIsActive)
            {
                cell.SetKeyTextContent(_eUXKeySpriteType);
                cell.SetExplanationTextContent(_eTextID);
            }
            else
            {
                _eOnClickButton = UXHelpBarCell.ButtonTypeNONE;
			}

			cell.SetClickableButton(_eOnClickButton);
        }
        /// <summary>
        /// Lays the cells out left to right. Each cell's Padding is the sum of the widths of all
        /// cells before it, and its collider width is its own computed width.
        /// </summary>
        private void RecalculatePadding()
        {
            // Forces a layout pass so the preferred text widths read below reflect the text just
            // assigned.
            Canvas.ForceUpdateCanvases();

            UXHelpBarCell cell;
			float fPreferredWidth;
			float fCompensateOffset;

			float fPositionOffsetX;

			fPositionOffsetX = 0f;

			bool bIsEmpty;
            for (int i = 0; i < CellCount; i++)
            {
                //fetch cell instance	
                cell = m_cellArray[i];

				//calculate cell padding
				cell.RecalcTextOffset(m_perCellTextPaddingX);
                // Padding is set before this cell's own width is added, so the first cell gets 0.
                cell.Padding = fPositionOffsetX;
                

                //start deal with padding calculation
                bIsEmpty = cell.IsExplanationTextEmpty;

				// Respective border part
				fPreferredWidth = cell.ExplanationTextOffset;
				// Width is text offset plus border plus text width. Example: offset 20, border 16
				// and text 50 give 86, so the next cell's Padding is 86. A cell with empty text
				// uses m_emptyTextCellPaddingOffset and adds no text width.
				fPreferredWidth += bIsEmpty ? m_emptyTextCellPaddingOffset : m_cumulativePaddingOffset;

                // Text part
                fCompensateOffset = bIsEmpty ? 0f : cell.ExplanationTextPreferredWidth;
                fPreferredWidth += fCompensateOffset;

                //fetch cell width, while cumulate spaces
                fPositionOffsetX += fPreferredWidth;
				// The collider matches the computed width, so the clickable area spans the key,
				// border and text.
				cell.SetColliderWidth(fPreferredWidth);
            }
		}
    #endregion //LayoutAdjustment
		

	#region MonobehaviorCallback
		/// <summary>
		/// Scratch lists used by SetFromTable while merging key-only slots. They are sized to
		/// MaxCellCount because a row has no more slots than that.
		/// </summary>
		private List<DataTableHelpBarDefaultKeyType.ID> m_chainCellsDefaultKeyTypeList = new(MaxCellCount); //max supported for now
		private List<DataTableKeySpriteType.ID> m_chainCellsKeySpriteTypeList = new(MaxCellCount); //max supported for now


        /// <summary>
        /// Created in OnCreate with room for CellCount entries. SetFromTable fills it with at most
        /// MaxCellCount entries.
        /// </summary>
        private List<CellContent> m_cachedCellContentList;


        #region Creational Function Callback 
            private DataTableKeySpriteType m_keySpriteTypeTable = null;

            /// <summary>
            /// Order matters: the tables are fetched before the profile is applied, and the cell
            /// pool and cached list exist before ReflectHelpBarProfileID fills them.
            /// </summary>
            protected override void OnCreate()
            {
                base.OnCreate();

				var dataTable = CartridgeBase<DataTable>.Instance;
				m_helpBarProfileTable = dataTable.GetTable<DataTableHelpBarProfile>();
				m_keySpriteTypeTable = dataTable.GetTable<DataTableKeySpriteType>();


				ReflectAlignment();


                // Clones CellCount cells and initialises each one before any content is set.
                m_cellList.Create(CellCount);	
				m_cellArray = m_cellList.CloneArray;
				for(int i = 0; i < m_cellArray.Length; i++)
					m_cellArray[i].Create();


                m_cachedCellContentList = new(CellCount);

                // Applies the serialized profile ID, if it is not NONE, so the bar shows content
                // as soon as it is created.
                ReflectHelpBarProfileID();
            }
        #endregion

        #region UpdateFunction Callback
            private Timer m_refreshTimer = new Timer(c_fRefreshFrequency, true);
            private const float c_fRefreshFrequency = 0.25f; // 250ms

            protected override Action<float> UpdateAction => _update;
            /// <summary>
            /// Called every frame, but padding is recalculated only when m_refreshTimer.DeltaTime()
            /// returns true. This ties the width pass to c_fRefreshFrequency.
            /// </summary>
            private void _update(float _fDeltaTime)
            {
                if (false == m_refreshTimer.DeltaTime())
                    return;

				RecalculatePadding();
			}
        #endregion

        #region DisposalFunction Callback
            /// <summary>
            /// Border width used by RecalculatePadding, in place of m_cumulativePaddingOffset, for
            /// cells whose explanation text is empty.
            /// </summary>
            [SerializeField]
            private float m_emptyTextCellPaddingOffset;

            /// <summary>
            /// Disposes the cells before the clone list that made them is cleared, then disposes
            /// the cached content. It drops the timer, holder and table references and calls the
            /// base disposal last.
            /// </summary>
            protected override void DoDispose()
            {
				if (null != m_cellArray)
                {
                    for (int i = 0; i < m_cellArray.Length; i++)
                    {
                        if (false == (null == m_cellArray[i]))
                        {
							m_cellArray[i].Dispose();
                            m_cellArray[i] = null;
                        }
                    }

                    m_cellArray = null;
                }

				if (null != m_cellList)
                {
					m_cellList.RequestClearMemory();
                    m_cellList = null;
                }


                if (null != m_chainCellsDefaultKeyTypeList)
                {
                    m_chainCellsDefaultKeyTypeList.Clear();
                    m_chainCellsDefaultKeyTypeList = null;
                }
                if (null != m_chainCellsKeySpriteTypeList)
                {
                    m_chainCellsKeySpriteTypeList.Clear();
                    m_chainCellsKeySpriteTypeList = null;
                }
                if (null != m_cachedCellContentList)
                {
                    for (int i = 0; i < m_cachedCellContentList.Count; i++)
                    {
                        if (false == (null == m_cachedCellContentList[i]))
                        {
                            m_cachedCellContentList[i].Dispose();
                            m_cachedCellContentList[i] = null;
                        }
					}
                    m_cachedCellContentList.Clear();
                    m_cachedCellContentList = null;
                }

                m_refreshTimer = null;

				m_cellHolder = null;

                m_helpBarProfileTable = null;
                m_keySpriteTypeTable = null;



                //parental call
                base.DoDispose();
            }
        #endregion

    #endregion //Update/Create/Dispose Function


    #region Class

        /// <summary>
        /// Data for one visible cell: the key type that decides its click button, the sprites drawn
        /// (several when keys were chained), and its label text.
        /// </summary>
        public sealed class CellContent : IDisposable
        {
            private DataTableKeySpriteType.ID[] m_eKeySpriteTypeArray;

            public DataTableHelpBarDefaultKeyType.ID DefaultKeyType
            {
                get { return m_eDefaultKeyType; }
            }
            public DataTableKeySpriteType.ID[] KeySpriteType
            {
                get { return m_eKeySpriteTypeArray; }
            }
            public DataTableText.ID DisplayTextID
            {
                get { return m_eDisplayTextID; }
            }
            private DataTableHelpBarDefaultKeyType.ID m_eDefaultKeyType = DataTableHelpBarDefaultKeyType.ID.NONE;
            private DataTableText.ID m_eDisplayTextID = DataTableText.ID.NONE;
            


            public CellContent(DataTableHelpBarDefaultKeyType.ID _eDefaultKeyType, DataTableKeySpriteType.ID[] _eKeySpriteTypeArray, DataTableText.ID _eTextID)
            {
                m_eDefaultKeyType = _eDefaultKeyType;
                m_eKeySpriteTypeArray = _eKeySpriteTypeArray;
                m_eDisplayTextID = _eTextID;
            }

            /// <summary>
            /// Only the sprite array reference is dropped; the key type and text ID fields keep
            /// their values.
            /// </summary>
            public void Dispose()
            {
                m_eKeySpriteTypeArray = null;
            }
        }


        /// <summary>
        /// Selects how ReflectAlignment anchors the cell holder. Wide is the serialized default.
        /// </summary>
        public enum eAlignment
        {
            Wide,
            Fixed,
            Centered,
        }
    #endregion //Support Class
}
