/*
 * Runs an input-driven test of an addressable effect pool. The component starts disabled. Once the
 * frame reports all cartridges ready, it resolves two effect IDs from fixed table row positions
 * and builds a pool whose resolver maps an ID to a prefab address. It then preloads both effects
 * and re-enables itself. After that, each update acts on at most one button press: growing,
 * clearing, checking out, recalling or fading out instances, or registering, fetching and removing
 * the pool through the pool manager. Checked-out instances wait in a queue, so later presses
 * recall or fade them oldest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using UnityEngine;
using UnityEngine.Assertions;

using Cysharp.Threading.Tasks;

using UniRx;

using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using Rensaren.Tool;

using App;
using App.Core;

[AddComponentMenu("App/Launcher/Cartridge/EffectPoolTestDemoController")]
internal class EffectPoolTestDemoController
:	LauncherCartridgeBase<EffectPoolTestDemoController>
{
	#region Registration	
	public override void Register()
	{
		Entry(
			(_) => _firstTimeInitialize(_),
			(_) => _initialize(_),
			update:		(_) => _update(_)
		);
	}
	#endregion



	#region Initialization	
	private void			_firstTimeInitialize(UniRx.Unit _)
	{
		// Kept disabled until AsyncInitialize has built and preloaded the pool; AsyncInitialize
		// sets this back to true.
		this.enabled = false;
	}
	private void			_initialize(bool _bFromPool)
	{
		// Not awaited, so this returns before the pool exists; it runs on every initialize,
		// whether or not the object came from a pool.
		AsyncInitialize(GameFrame.appCancelToken).Forget();
	}
	
	
	private	App.DataTableEffect.ID	EditEffectID	{ get { return m_eEditEffectID; } }
	private string					EditEffectIDName{ get { return m_eEditEffectID.ToString(); } }
	
	
	private App.DataTableEffect.ID	OtherEffectID	{ get { return m_eOtherEffectID; } }
	
	
	private async UniTaskVoid AsyncInitialize(CancellationToken ctoken)
	{
		// The data table cartridge is needed below, so setup first waits until the frame reports
		// every cartridge ready.
		await GameFrame.AllReadyWaitTask().WithCancellation(GameFrame.appCancelToken);

		// Table Setup.
		DataTable							dataTable		= GameFrame.GetCartridge<DataTable>();
		DataTableEffect						effectTable		= dataTable.GetTable<DataTableEffect>();
		// IDs come from row positions in the effect table, not fixed enum values: with
		// c_nEditEffectIdx = 1 the edit effect is whatever key sits at row 1.
		m_eEditEffectID								= (DataTableEffect.ID)effectTable.GetKeyFromIndex(c_nEditEffectIdx);
		m_eOtherEffectID							= (DataTableEffect.ID)effectTable.GetKeyFromIndex(c_nOtherEffectIdx);

		// Pool creation.
		m_effectPool								= DataTableAddressablePoolEffect.Create(
			(eID)	=>
			{
				// The pool asks this resolver for one address per ID; NONE logs an error and
				// yields an empty address instead of reading the table.
				if (DataTableEffect.ID.NONE == eID)
				{
					Debug.LogError("Called with ID.NONE!");
					return string.Empty;
				}
				
				return effectTable.Data(eID).prefabAddress;
			},
			this.gameObject.transform
		);
		// Preloads c_nEditEffectInitialCount (5) instances of the edit effect and 3 of the other
		// effect.
		m_effectPool.RequestLoadObjects(
			new[] { (EditEffectID, c_nEditEffectInitialCount), (OtherEffectID, 3) }
		);

		this.enabled										= true;
	}
	#endregion	
		
	
	
	#region Shutdown	
	protected override void				OnDestroy()
	{
		base.OnDestroy();
	}
	#endregion	



    #region Update	
    private void			_update(float _fDeltaTime)
	{
		// Without an input cartridge nothing happens this frame.
		GFCInput	input				= CartridgeBase<GFCInput>.Instance;
		if (null == input) return;
		
		// The buttons form one else-if chain, so a single operation runs per frame even when
		// several are pressed.
		if (input.ButtonDown(GFCInput.ButtonType.Button03))
		{
			// Asks for one more than the pool currently expects: if it expects 5, a load of 6 is
			// requested.
			int				nCount	= m_effectPool.CheckCurrentExpectedMaxObjectCount(m_eEditEffectID) + 1;
			m_effectPool.RequestLoadObjects(
				new[] { (m_eEditEffectID, nCount) }
			);

			Debug.Log($"Increasing {EditEffectIDName} count to {nCount}...");
		}
		else if (input.ButtonDown(GFCInput.ButtonType.Button02))
		{
			// The local queue is emptied only when the pool reports a successful clear; false
			// means loading interrupted it, and the queue is left as is.
			if (m_effectPool.RequestClearAllObjects(m_eEditEffectID))
			{
				m_checkedOutEditEffectQueue.Clear();

				Debug.Log($"{EditEffectIDName} count successfully " +
				          $"reset to {m_effectPool.CheckCurrentExpectedMaxObjectCount(m_eEditEffectID)}...");
			}
			else Debug.Log($"{EditEffectIDName} count reset interrupted by loading!");
		}
		
		else if (input.ButtonDown(GFCInput.ButtonType.Button04))
		{
			const int							nCheckOutCount	= 2;
			
			Debug.Log($"Trying to checkout {nCheckOutCount} {EditEffectIDName} instances...");
			// Null means nothing was checked out; a shorter array means a partial checkout, and
			// only the returned objects are queued.
			GameObject[]						checkedOut		= m_effectPool.RequestCheckOut(m_eEditEffectID, nCheckOutCount);
			if (null == checkedOut)
			{
				Debug.LogWarning("Checkout failed entirely!");
				return;
			}
			
			int									nCount			= checkedOut.Length;
			if (nCount < nCheckOutCount)
			{
				Debug.LogWarning($"Only managed to checkout {nCount} {EditEffectIDName} instances.");
			}
			else	Debug.Log("Checkout succeeded entirely.");
			
			for (int nIdx = 0; nIdx < nCount; ++nIdx)
			{
				GameObject						go				= checkedOut[nIdx];
				m_checkedOutEditEffectQueue.Enqueue(go);
				// Each checked-out instance is reparented under the serialized
				// m_checkedOutEffectParent.
				go.transform.SetParent(m_checkedOutEffectParent);
			}
		}
		
		else if (input.ButtonDown(GFCInput.ButtonType.Button08))
		{
			if (m_checkedOutEditEffectQueue.Count == 0)
			{
				Debug.Log("Nothing checked out to recall!");
				return;
			}
			
			// The queue hands back the earliest checked-out instance first.
			GameObject							go		= m_checkedOutEditEffectQueue.Dequeue();
			Debug.Log($"Recalling target {go}...");
			m_effectPool.RequestRecallTarget(go);
		}
		
		else if (input.ButtonDown(GFCInput.ButtonType.PadUp))
		{
			Debug.Log("Recalling objects...");
			// Every edit-effect instance is recalled, so the local queue is cleared to match.
			m_effectPool.RequestRecallAllObjects(m_eEditEffectID);
			m_checkedOutEditEffectQueue.Clear();
		}
		
		else if (input.ButtonDown(GFCInput.ButtonType.Button01))
		{
			// The manager methods report success as a boolean; this branch and the three after it
			// only log the result.
			if (DataTableAddressablePoolManager.Instance.Register(m_effectPool))
			{
				Debug.Log("Pool registration succeeded.");
			}
			else	Debug.Log("Pool registration failed!");
		}
		
		else if (input.ButtonDown(GFCInput.ButtonType.Button00))
		{
			// Looked up by pool type, not by this instance.
			IDataTableAddressablePool	pool	= DataTableAddressablePoolManager.Instance.GetPool<DataTableAddressablePoolEffect>();
			if (null != pool)
			{
				Debug.Log("Pool retreived.");
			}
			else	Debug.Log("Pool retrieval failed!");
		}

		else if (input.ButtonDown(GFCInput.ButtonType.Button06))
		{
			if (DataTableAddressablePoolManager.Instance.RemovePool<DataTableAddressablePoolEffect>())
			{
				Debug.Log("Pool (type) removal succeeded.");
			}
			else	Debug.Log("Pool (type) removal failed!");
		}
		else if (input.ButtonDown(GFCInput.ButtonType.Button07))
		{
			if (DataTableAddressablePoolManager.Instance.RemovePool(m_effectPool))
			{
				Debug.Log("Pool (instance) removal succeeded.");
			}
			else	Debug.Log("Pool (instance) removal failed!");
		}
		
		else if (input.ButtonDown(GFCInput.ButtonType.Button05))
		{
			if (m_checkedOutEditEffectQueue.Count == 0)
			{
				Debug.Log("Nothing in m_checkedOutEditEffectQueue to RequestFadeOut from.");
				return;
			}
			
			// Dequeued before the component check, so an instance without a PooledEffectController
			// still leaves the queue.
			GameObject							go		= m_checkedOutEditEffectQueue.Dequeue();
			PooledEffectController				pec		= go.GetComponent<PooledEffectController>();
			if (null == pec)
			{
				Debug.Log($"Target {go} lacks a PooledEffectController!");
				return;
			}
			
			Debug.Log($"Called RequestFadeOut on target {go}...");
			pec.RequestFadeOut();
		}
	}
    #endregion
	

	
	#region Member Variables	
	[SerializeField]
	private Transform					m_checkedOutEffectParent			= null;
	
	private DataTableAddressablePoolEffect m_effectPool					= null;

	private App.DataTableEffect.ID		m_eEditEffectID
	=										App.DataTableEffect.ID.NONE;
	private App.DataTableEffect.ID		m_eOtherEffectID
	=										App.DataTableEffect.ID.NONE;

	/// <summary>
	/// Holds checked-out edit-effect instances in checkout order; 64 is only the initial capacity.
	/// </summary>
	private Queue<GameObject>			m_checkedOutEditEffectQueue			= new Queue<GameObject>(64);
	#endregion
	
	#region Numeric Constants
	/// <summary>
	/// Row indices into the effect table, turned into IDs in AsyncInitialize.
	/// </summary>
	private const int c_nEditEffectIdx				= 1;
	private const int c_nEditEffectInitialCount		= 5;

	private const int c_nOtherEffectIdx				= 2;
	#endregion
}
