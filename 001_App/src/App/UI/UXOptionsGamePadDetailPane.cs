/*
 * Shows a gamepad image and one text label per gamepad input, labelling each input with the
 * function that the selected controller preset assigns to it. OnCreate builds the lookup tables
 * from the preset and input enums, creates the image and texts, then applies the saved active
 * preset. Setting ControllerPreset maps the preset to a table ID, and PresetID rewrites every
 * label's function. Async init waits for the image to finish loading.
 */
using System.Collections.Generic;
using System.Threading;

using Cysharp.Threading.Tasks;

using UnityEngine;




using Rensaren.GameFrame;

using App.Core;










namespace App.UI
{
	/// <summary>
	///　オプションDetailの中で使われるクラス
	/// </summary>
	public sealed class UXOptionsGamePadDetailPane : UXSlaveDetailSection<UXBaseOptionsListPanel>
	{
		/// <summary>
		/// Starts at NONE so the first real preset assignment is never skipped by the
		/// unchanged-value check.
		/// </summary>
		private DataTableGamePadPreset.ID	m_eCachedPresetID	= DataTableGamePadPreset.ID.NONE;
		private	DataTableGamePadPreset		m_presetTable;
		/// <summary>
		/// Keys are each preset row's index cast to the options enum, so that index must line up
		/// with OptionsData.ControllerPreset values.
		/// </summary>
		private Dictionary<OptionsData.ControllerPreset, DataTableGamePadPreset.ID>	m_presetDictionary;
		private DataTableGamePadInput.ID[]	m_inputIDArray;

		private	Transform		m_transform;
		[SerializeField]
		private	UXPerPlatformAddressableSpriteImage
								m_gamePadImageImage;
		[SerializeField]
		private	UXOptionsGamePadText[]
								m_textArray;
		private	Dictionary<DataTableGamePadInput.ID, UXOptionsGamePadText>
								m_inputTextDictionary;


		//! @brief プリセット
		public OptionsData.ControllerPreset ControllerPreset
		{
			set
			{
				// The indexer throws if the preset has no matching table row.
				PresetID = m_presetDictionary[value];
			}//set
		}//ControllerPreset


		//! @brief プリセットID
		private DataTableGamePadPreset.ID PresetID
		{
			get
			{
				return m_eCachedPresetID;
			}
			set
			{
				// Reassigning the current preset skips the label refresh.
				if (m_eCachedPresetID == value)
				{
					return;
				}//if
				m_eCachedPresetID = value;
				var presetData = m_presetTable.Data(m_eCachedPresetID);
				foreach (var inputID in m_inputIDArray)
				{
					// NONE is only a placeholder, so it gets no label; each other input ID needs a
					// text in m_textArray or the indexer throws.
					if (DataTableGamePadInput.ID.NONE != inputID)
					{
						m_inputTextDictionary[inputID].FunctionID = presetData.GetFunctionForInput(inputID);
					}
				}//foreach
			}//set
		}//PresetID

		//! @brief y座標
		public float LocalPositionY
		{
			get
			{
				return m_transform.localPosition.y;
			}//get
			set
			{
				m_transform.SetLocalPositionY(value);
			}//set
		}//LocalPositionY


		//! @brief プリセットイメージの更新を要求する（SettingsPerPlatformの更新などで再生成したときに呼ぶ）
		public void RequestRefreshGamePadImage()
		{
			m_gamePadImageImage?.ApplySprite();
		}


		/// <summary>
		/// 生成時処理
		/// </summary>
		protected override void OnCreate()
		{
			base.OnCreate();

			m_presetTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableGamePadPreset>();
			var presetIDValues = EnumUtils.GetValues<DataTableGamePadPreset.ID>();
			// Capacity leaves out NONE, which the loop skips.
			m_presetDictionary = new(presetIDValues.Length - 1);
			foreach (var presetID in presetIDValues)
			{
				if (DataTableGamePadPreset.ID.NONE == presetID)
				{
					continue;
				}//if
				// Two rows with the same index make Add throw.
				m_presetDictionary.Add((OptionsData.ControllerPreset)m_presetTable.Data(presetID).index, presetID);
			}//foreach

			m_inputIDArray = EnumUtils.GetValues<DataTableGamePadInput.ID>();
			var inputIDValueCount = m_inputIDArray.Length - 1;

			m_transform = gameObject.transform;

			m_gamePadImageImage.Create();

			m_inputTextDictionary = new (inputIDValueCount);
			foreach (var text in m_textArray)
			{
				text.Create();
				// Duplicate InputID values across texts make Add throw.
				m_inputTextDictionary.Add(text.InputID, text);
			}//foreach

			// Runs last because the PresetID setter reads the preset table, input array and text
			// dictionary built above.
			ControllerPreset = CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData.ActiveControllerPreset;
		}//OnCreate



		/// <summary>
		/// 非同期初期化
		/// </summary>
		protected override System.Func<CancellationToken, UniTask> AsyncInitFunc => AsyncInit;
		private async UniTask AsyncInit(CancellationToken _cancellationToken)
		{
			// Holds initialization open until the image's sprite load has finished.
			await UniTask.WaitUntil(() => !m_gamePadImageImage.IsLoading);
		}//AsyncInit


		/// <summary>
		/// 破棄時処理
		/// </summary>
		protected override void DoDispose()
		{
			// Each field is null-checked, so disposing after a partial OnCreate still works.
			if (null != m_inputTextDictionary)
			{
				m_inputTextDictionary.Clear();
				m_inputTextDictionary = null;
			}//if
			if (null != m_textArray)
			{
				for (int i = 0; i < m_textArray.Length; i++)
				{
					if (null == m_textArray[i])
					{
						continue;
					}//if
					m_textArray[i].Dispose();
					m_textArray[i] = null;
				}//for
				m_textArray = null;
			}//if

			if (null != m_gamePadImageImage)
			{
				m_gamePadImageImage.Dispose();
				m_gamePadImageImage = null;
			}//if

			m_transform = null;
			m_inputIDArray = null;
			if (null != m_presetDictionary)
			{
				m_presetDictionary.Clear();
				m_presetDictionary = null;
			}//if
			m_presetTable = null;

			// The base class is disposed only after this pane's own resources are released.
			base.DoDispose();
		}//DoDispose
	};//UXOptionsGamePadDetailPane
}//namespace App.UI
