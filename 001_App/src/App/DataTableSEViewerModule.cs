/*
 * A debug viewer over the SE data table. It lists SE rows, optionally only one sheet's, and plays
 * the selected row in 2D or at a set transform with an optional pitch. Controller buttons cycle
 * mixer snapshots, selector names and the labels under the current name. Init maps each selector
 * name to its labels, waits until SoundPlayerGF is instanced and ready, applies the defaults, then
 * loads the target sheet. DoRebuild repeats that load after unloading non-BGM sheets, and
 * ClearMemory unloads them and drops the viewer's references.
 */
using CriWare;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rensaren.GameFrame;
using System.Collections.Generic;
using System.Threading;
using TMPro;
using UnityEngine;

namespace App
{
	public sealed class DataTableSEViewerModule : DataTableViewerModuleGeneric<DataTableSE, DataTableSE.ID>
	{
		/// <summary>
		/// NONE means no sheet filter: every SE row is a valid target and LoadSESheets loads
		/// nothing.
		/// </summary>
		[SerializeField]
		private DataTableSESheet.ID m_targetSESheetID = DataTableSESheet.ID.NONE;
		private DataTableSESheet.ID m_eCachedTargetSESheetID = DataTableSESheet.ID.NONE;

		private DataTableSESnapshot.ID m_eCurrentSESnapshotID = DataTableSESnapshot.ID.NONE;
		[SerializeField]
		private Transform m_play3DPosTransform;

		private DataTableSESelectorName.ID m_eCurrentSelectorNameID = DataTableSESelectorName.ID.NONE;
		private DataTableSESelectorLabel.ID m_eCurrentSelectorLabelID = DataTableSESelectorLabel.ID.NONE;

		/// <summary>
		/// Applied only when it differs from CriAtomSourceController.DefaultPitch, so the default
		/// leaves each played source untouched.
		/// </summary>
		[SerializeField]
		private float m_playPitch = CriAtomSourceController.DefaultPitch;

		protected override DataTableSE.ID NONE_ID => DataTableSE.ID.NONE;
		private DataTableSESheet.ID TargetSESheetID => m_targetSESheetID;
		private bool HasTargetSESheetID => DataTableSESheet.ID.NONE != TargetSESheetID;

		/// <summary>
		/// NONE always passes so the empty selection stays valid; otherwise the row's sheetID, cast
		/// to a sheet ID, must equal the target.
		/// </summary>
		protected override bool IDIsValidTarget(DataTableSE.ID _eSEID)
		{
			if (!HasTargetSESheetID)
			{
				return true;
			}
			if (DataTableSE.ID.NONE == _eSEID)
			{
				return true;
			}
			return EnumUtils.IntCast<DataTableSESheet.ID>(Table.Data(_eSEID).sheetID) == TargetSESheetID;
		}

		/// <summary>
		/// CurrentID is set even for NONE, which clears the selection without playing; 3D rows need
		/// m_play3DPosTransform assigned, and with no controller returned the pitch step is
		/// skipped.
		/// </summary>
		private void PlaySEAsCurrent(DataTableSE.ID _eSEID)
		{
			this.CurrentID = _eSEID;

			if (DataTableSE.ID.NONE == CurrentID)
			{
				return;
			}
			var seData = this.Table.Data(CurrentID);
			var seGF = CartridgeBase<App.Core.SoundPlayerGF>.Instance;
			CriAtomSourceController controllerInstance = null;
			if (seData.is3D)
			{
				controllerInstance = seGF.PlaySEFromTableID(CurrentID, m_play3DPosTransform.position);
			}
			else
			{
				controllerInstance = seGF.PlaySEFromTableID(CurrentID);
			}

			if (null == controllerInstance)
			{
				return;
			}
			if (!Mathf.Approximately(CriAtomSourceController.DefaultPitch, m_playPitch))
			{
				controllerInstance.Pitch = m_playPitch;
			}
		}

		[SerializeField]
		private TMP_Text m_snapshotIDText;

		private DataTableSESnapshot m_seSnapshotTable;
		private const float c_fSnapshotTransitionDuration = 1.0f;
		private const DataTableSESnapshot.ID c_eDefaultSnapshot = DataTableSESnapshot.ID.Dry;

		private void MoveSnapshot(bool _bAdvance)
		{
			// Steps round the table's rows, past NONE at index 0.
			int nCount = m_seSnapshotTable.Count - 1;
			// With four rows (NONE plus three), nCount is 3: advancing from index 3 gives (2 + 1)
			// % 3 + 1 = 1, regressing from 1 gives (0 + 2) % 3 + 1 = 3. At least one row besides
			// NONE is needed, since nCount is the divisor.
			int nIdx = (m_seSnapshotTable.GetIndex(m_eCurrentSESnapshotID) - 1 + (_bAdvance ? 1 : nCount - 1)) % nCount + 1;
			SetSESnapshot(m_seSnapshotTable.IndexToID(nIdx));
		}

		private void AdvanceSnapshot()
		{
			MoveSnapshot(true);
		}

		private void RegressSnapshot()
		{
			MoveSnapshot(false);
		}

		/// <summary>
		/// NONE is stored but neither shown nor sent; other IDs update the text and ask
		/// SoundPlayerGF to blend over the given seconds, and Init passes 0 for an immediate
		/// switch.
		/// </summary>
		private void SetSESnapshot(DataTableSESnapshot.ID _eSEShapshotID, float _fTransitionDuration = c_fSnapshotTransitionDuration)
		{
			m_eCurrentSESnapshotID = _eSEShapshotID;
			if (DataTableSESnapshot.ID.NONE == m_eCurrentSESnapshotID)
			{
				return;
			}
			m_snapshotIDText.text = m_seSnapshotTable.Data(m_eCurrentSESnapshotID).name;
			CartridgeBase<App.Core.SoundPlayerGF>.Instance.RequestTransitionToSnapshot(m_eCurrentSESnapshotID, _fTransitionDuration);
		}

		private CancellableTask m_rebuildTask;
		/// <summary>
		/// WaitingForRebuild brackets the work and is also cleared on the early return. If non-BGM
		/// sheets cannot be unloaded, it logs and ends without reloading or rebuilding. Otherwise
		/// the sheet is reloaded before the table rebuild is requested, so the rebuilt list sees
		/// loaded data.
		/// </summary>
		private async UniTask DoRebuild(CancellationToken _cancellationToken)
		{
			WaitingForRebuild = true;

			var seGF = CartridgeBase<App.Core.SoundPlayerGF>.Instance;
			seGF.StopAllSE();
			if (!seGF.CheckCanUnloadAllNonBGMSESheets())
			{
				Debug.LogError("Could not unload sheets!");
				WaitingForRebuild = false;
				return;
			}
			seGF.RequestUnloadAllNonBGMSESheets();
			await LoadSESheets(_cancellationToken);

			ViewerCommonController.RequestRebuildTableContent();
			WaitingForRebuild = false;
		}

		[SerializeField]
		private TMP_Text m_selectorNameText;
		[SerializeField]
		private TMP_Text m_selectorLabelText;

		private DataTableSESelectorName m_selectorNameTable;
		private DataTableSESelectorLabel m_selectorLabelTable;

		private const DataTableSESelectorName.ID c_eDefaultSelectorName = DataTableSESelectorName.ID.GroundAttribute;

		/// <summary>
		/// Filled in Init with each name's labels in enum order; a name with no labels has no
		/// entry, and MoveSelectorLabel then does nothing.
		/// </summary>
		private Dictionary<DataTableSESelectorName.ID, List<DataTableSESelectorLabel.ID>> m_labelsInNameDictionary = null;

		private void MoveSelectorName(bool _bAdvance)
		{
			int nCount = m_selectorNameTable.Count - 1;
			int nIdx = (m_selectorNameTable.GetIndex(m_eCurrentSelectorNameID) - 1 + (_bAdvance ? 1 : nCount - 1)) % nCount + 1;
			SetSelectorName(m_selectorNameTable.IndexToID(nIdx));
		}

		private void AdvanceSelectorName()
		{
			MoveSelectorName(true);
		}

		private void RegressSelectorName()
		{
			MoveSelectorName(false);
		}

		/// <summary>
		/// Only the name and its text change: the current label is kept and nothing reaches the
		/// sound player, so a label from another name counts as unset in MoveSelectorLabel.
		/// </summary>
		private void SetSelectorName(DataTableSESelectorName.ID _eSelectorNameID)
		{
			m_eCurrentSelectorNameID = _eSelectorNameID;
			if (DataTableSESelectorName.ID.NONE == m_eCurrentSelectorNameID)
			{
				return;
			}
			m_selectorNameText.text = m_selectorNameTable.Data(m_eCurrentSelectorNameID).selectorName;
		}

		/// <summary>
		/// Resetting to NONE makes the next trigger press start from the first or last label.
		/// </summary>
		private void ClearSelectorLabels()
		{
			this.m_eCurrentSelectorLabelID = DataTableSESelectorLabel.ID.NONE;
			m_selectorLabelText.text = "[Not_set]";
			CartridgeBase<App.Core.SoundPlayerGF>.Instance.RequestClearSelectorLabels();
		}

		private void MoveSelectorLabel(bool _bAdvance)
		{
			// Steps round the labels of the current selector name; from none set, to the first or last.
			if (!m_labelsInNameDictionary.TryGetValue(m_eCurrentSelectorNameID, out var labels))
			{
				return;
			}
			int nIdx = labels.IndexOf(m_eCurrentSelectorLabelID);
			// With labels [a, b, c]: from an unset or foreign label, advance picks a and regress
			// picks c; from b (index 1), advance gives 2 (c) and regress gives (1 + 2) % 3 = 0
			// (a).
			nIdx = nIdx < 0 ? (_bAdvance ? 0 : labels.Count - 1) : (nIdx + (_bAdvance ? 1 : labels.Count - 1)) % labels.Count;
			SetSelectorLabel(labels[nIdx]);
		}

		private void AdvanceSelectorLabel()
		{
			MoveSelectorLabel(true);
		}

		private void RegressSelectorLabel()
		{
			MoveSelectorLabel(false);
		}

		private void SetSelectorLabel(DataTableSESelectorLabel.ID _eSelectorLabelID)
		{
			m_eCurrentSelectorLabelID = _eSelectorLabelID;
			if (DataTableSESelectorLabel.ID.NONE == m_eCurrentSelectorLabelID)
			{
				return;
			}
			var seLabel = m_selectorLabelTable.Data(m_eCurrentSelectorLabelID);
			m_selectorLabelText.text = seLabel.labelName;
			CartridgeBase<App.Core.SoundPlayerGF>.Instance.RequestChangeSelectorLabel(m_eCurrentSelectorLabelID);
		}

		/// <summary>
		/// Selecting a row only changes CurrentID; playback waits for the A button through
		/// OnReplay.
		/// </summary>
		protected override void OnSelectIndex(int _nIdx)
		{
			CurrentID = Table.IndexToID(_nIdx);
		}

		public void OnReplay()
		{
			if (DataTableSE.ID.NONE == CurrentID)
			{
				return;
			}
			PlaySEAsCurrent(CurrentID);
		}

		protected sealed override void DoOnDpadUpPressed()
		{
			RegressSelectorName();
		}
		protected sealed override void DoOnDpadDownPressed()
		{
			AdvanceSelectorName();
		}
		protected sealed override void DoOnAButtonPressed()
		{
			OnReplay();
		}
		protected sealed override void DoOnYButtonPressed()
		{
			ClearSelectorLabels();
		}
		protected sealed override void DoOnLeftShoulderPressed()
		{
			RegressSnapshot();
		}
		protected sealed override void DoOnRightShoulderPressed()
		{
			AdvanceSnapshot();
		}
		protected sealed override void DoOnLeftTriggerPressed()
		{
			RegressSelectorLabel();
		}
		protected sealed override void DoOnRightTriggerPressed()
		{
			AdvanceSelectorLabel();
		}

		protected override async UniTask<bool> Init()
		{
			await base.Init();

			m_eCachedTargetSESheetID = TargetSESheetID;
			m_seSnapshotTable = DataTable.GetTable<DataTableSESnapshot>();

			m_selectorNameTable = DataTable.GetTable<DataTableSESelectorName>();
			m_selectorLabelTable = DataTable.GetTable<DataTableSESelectorLabel>();
			this.m_labelsInNameDictionary = new Dictionary<DataTableSESelectorName.ID, List<DataTableSESelectorLabel.ID>>(m_selectorNameTable.Count);
			// Labels whose selectorNameID is NONE are logged and left out; each list is sized to
			// the whole label table.
			foreach (var eSelectorLabelID in EnumUtils.GetValues<DataTableSESelectorLabel.ID>())
			{
				if (DataTableSESelectorLabel.ID.NONE == eSelectorLabelID)
				{
					continue;
				}

				DataTableSESelectorName.ID eSelectorNameID = (DataTableSESelectorName.ID)m_selectorLabelTable.Data(eSelectorLabelID).selectorNameID;
				if (DataTableSESelectorName.ID.NONE == eSelectorNameID)
				{
					Debug.LogError($"RequestChangeSelectorLabel with ID: {eSelectorLabelID} has NONE selectorNameID!");
					continue;
				}
				if (!m_labelsInNameDictionary.ContainsKey(eSelectorNameID))
				{
					m_labelsInNameDictionary.Add(eSelectorNameID, new List<DataTableSESelectorLabel.ID>(m_selectorLabelTable.Count));
				}
				m_labelsInNameDictionary[eSelectorNameID].Add(eSelectorLabelID);
			}

			// SoundPlayerGF must exist and be ready first, since SetSESnapshot sends it a
			// transition request.
			await UniTask.WaitUntil(() => CartridgeBase<App.Core.SoundPlayerGF>.isInstancing);

			var seGF = CartridgeBase<App.Core.SoundPlayerGF>.Instance;
			await UniTask.WaitUntil(() => seGF.IsReady());

			SetSESnapshot(c_eDefaultSnapshot, 0.0f);
			SetSelectorName(c_eDefaultSelectorName);

			m_rebuildTask = new CancellableTask(DoRebuild);

			await LoadSESheets(Rensaren.GameFrame.GameFrame.appCancelToken);

			return true;
		}

		/// <summary>
		/// With a target sheet, requests that sheet alone and polls until the sound player stops
		/// loading.
		/// </summary>
		private async UniTask LoadSESheets(CancellationToken _cancellationToken)
		{
			var seGF = CartridgeBase<App.Core.SoundPlayerGF>.Instance;
			if (HasTargetSESheetID)
			{
				seGF.RequestLoadSESheets(new DataTableSESheet.ID[] { TargetSESheetID });
				await UniTask.WaitUntil(() => !seGF.IsLoading);
			}
		}

		protected override void ClearMemory()
		{
			// Unloads only while SoundPlayerGF is instanced and ready; when unloading is refused
			// it logs and still finishes the cleanup.
			if (CartridgeBase<App.Core.SoundPlayerGF>.isInstancing)
			{
				var seGF = CartridgeBase<App.Core.SoundPlayerGF>.Instance;
				if (null != seGF && seGF.IsReady())
				{
					if(seGF.CheckCanUnloadAllNonBGMSESheets())
					{
						seGF.RequestUnloadAllNonBGMSESheets();
					}
					else
					{
						Debug.LogError("Tried to clear memory while loading!");
					}
				}
			}

			if(null != m_rebuildTask)
			{
				m_rebuildTask.Dispose();
				m_rebuildTask = null;
			}

			m_snapshotIDText = null;
			m_seSnapshotTable = null;

			m_selectorNameText = null;
			m_selectorLabelText = null;

			if(null != this.m_labelsInNameDictionary)
			{
				this.m_labelsInNameDictionary.Clear();
				this.m_labelsInNameDictionary = null;
			}
			m_selectorNameTable = null;
			m_selectorLabelTable = null;

			m_play3DPosTransform = null;

			base.ClearMemory();
		}
	}
}
