using System;
using Rensaren.Tool.DataTable;
using UnityEngine;

/// <remarks>
/// For generic cache handling of each separate in-game DataTable database; for sake of extensibility
/// any class deriving from this has intrisic assumptions on that is the guaranteed model of the DataTable
/// they support, and it is one of the enums like <see cref="App.DataTableEffect.ID"/> (in the case of that class) 
/// that associates to that data 1 to 1
/// </remarks>
public abstract class DataTableAddressablePoolBase<T, TID> 
	: ObjectCache<T, TID>, IDataTableAddressablePool 
	where T : UnityEngine.Object where TID : Enum

{
	// -----------------------------------------------
	// Predicates
	
	
	/// <remarks>
	/// Because ObjectCache is already cleanly setup for swapping cached objects, between
	/// the states IsReady and IsLoading, it makes sense to implement the managed state as
	/// one that's about organization and bookkeeping, rather than integration. The latter is
	/// harder to work around, because it's more practically necessary to fix any errors it might
	/// have.
	/// </remarks>
	public static bool CanCreate(Func<TID, string> _idToAddressMapping, Transform _transform)
	{
		if (null == _idToAddressMapping)
		{
			Debug.LogError("_idToAddressMapping must be defined!");
			return false;
		}
		if (null == _transform)
		{
			Debug.LogError("_parent must be an attachable Transform!");
			return false;
		}
		
		// Address mappings read DataTable data, so the table has to be ready first.
		if (!Rensaren.GameFrame.GameFrame.GetCartridge<App.Core.DataTable>().IsReady())
		{
			Debug.LogError("Because TID should be a DataTable ID enum, and address mappings "+
			               "reference DataTable data, DataTable must be initialized before "+
			               "creating ObjectCache references.");
			return false;
		}
		
		return true;
	}
	
	// -----------------------------------------------
	// Constructor
	/// <remarks>
	/// The generic constructor allows specialized cached object type initialization, and also
	/// one that doesn't. It doesn't make sense to have a constructor that accepts a type initializer
	/// but doesn't have it in the same form otherwise available, as in the case of checking
	/// CanCreate().
	/// </remarks>
	protected DataTableAddressablePoolBase(
		Func<TID, string> _idToAddressMapping,
		Transform _parent,
		Action<BaseCachedObject<T>, T, TID> _customObjectInitAction = null
		) : base(_idToAddressMapping, _parent, _customObjectInitAction: _customObjectInitAction)
	{
    	
	}
	
	// -----------------------------------------------
	// Destructor Or Unique Methods

	protected virtual void DoOnDestroy()
	{
		
	}
	
	/// <summary>
	/// Must be called by the owner; it runs the subclass cleanup for the pooled objects.
	/// </summary>
	public void OnDestroy()
	{
		DoOnDestroy();
	}
}
