/*
 * Debug menu scene that lists staff rolls. Choosing one queues a scene progress sequence that
 * plays that staff roll and then loads this menu's own scene again. Async init preloads persistent
 * UI and sets up the panels. When it completes, the controller asks the select panel to preselect
 * the game manager's current staff roll PlayID and shows that panel at once. Advancing the chapter
 * is handed to the game manager's progress sequence.
 */
using System;
using System.Threading;

using UnityEngine;
using UnityEngine.AddressableAssets;

using Cysharp.Threading.Tasks;

using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;

using App;
using App.Core;


public sealed class StaffRollDebugMenuController
:	MenuSceneController
{
#region	Accessors
	public override int				SubPanelCount					{ get { return SubPanel.Count; } }
#endregion

#region	Implimentation
	public void						LockLoadStaffRollSequence(DataTableStaffRoll.ID _eStaffRollID)
	{
		// Called from the select panel on confirm; the second datum points at m_ownScene, so the
		// sequence comes back to this menu after the staff roll.
		CartridgeBase<GameManager>
		.Instance
		.CreateSceneProgressSequence(

			new StaffRollSceneProgressDatum(				_eStaffRollID),
			new AssetReferenceSceneProgressDatum(			m_ownScene)
		);
	}

	// The scene moves on by the progress sequence the chosen entry queued, as the chapters do.
	protected override bool			HasNextChapter					{ get { return CartridgeBase<GameManager>.Instance.IsInSceneProgressSequence; } }

	protected override void			DoAdvanceChapter()
	{
		CartridgeBase<GameManager>
		.Instance
		.AdvanceSceneProgress(() => DoOnSceneChangeGeneric());
	}

	protected override async UniTask DoAdditionalAsyncInit(CancellationToken _cancellationToken)
	{
		await PersistentUIControllerGF.AwaitPreLoadAll(  		_cancellationToken);

		await SetupPanelProperties();
	}

	protected sealed override void	OnAsyncInitComplete()
	{
		UXDStaffRollSelectPanel			nextEventPanel	= m_subPanels[SubPanel.StaffRollSelect] as UXDStaffRollSelectPanel;

		DataTableStaffRoll.ID				eStaffRollID
		=								CartridgeBase<GameManager>
										.Instance
										.StaffRoll
										.PlayID;
		
		// NONE means no staff roll is set, so no selection is requested and the panel keeps its
		// own start index.
		if (DataTableStaffRoll.ID.NONE != eStaffRollID)
		{
			nextEventPanel.RequestSelectStaffRollOnNextActive(eStaffRollID);
		}
		
		// The panel request above is made before activation, since it sets the index used on the
		// next show.
		ChangeActivePanelInstantOnEnter(SubPanel.StaffRollSelect);
		
		base.OnAsyncInitComplete();
	}

	protected override void		DoDispose()
	{
		m_ownScene						= null;
		
		base.DoDispose();
	}
#endregion


	[SerializeField]
	private AssetReference			m_ownScene						= null;

	
#region	Structures
	public static class				SubPanel
	{
		public const int				StaffRollSelect					= 0;
		public const int				Count							= 1;
		public const int				Undefined						= -1;
	}
#endregion
}
