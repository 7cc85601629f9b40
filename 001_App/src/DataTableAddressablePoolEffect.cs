using System;
using UnityEngine;
using App;
using App.Core;
using Rensaren.Tool.DataTable;
using Random = UnityEngine.Random;

/// <summary>
/// Effect pool that attaches a PooledEffectController to every loaded effect object and links its
/// removal to fading out.
/// </summary>
public class DataTableAddressablePoolEffect : DataTableAddressablePoolBase<GameObject, App.DataTableEffect.ID>
{
	// -----------------------------------------------
	// Constructor
	
	private DataTableAddressablePoolEffect(
		Func<App.DataTableEffect.ID, string> _idToAddressMapping,
		Transform _parent, 
		Action<BaseCachedObject<GameObject>, GameObject, App.DataTableEffect.ID> _customObjectInitAction
		) : base(_idToAddressMapping, _parent, _customObjectInitAction)
	{
    	
	}
	

	public static DataTableAddressablePoolEffect Create(Func<App.DataTableEffect.ID, string> _idToAddressMapping, Transform _parent)
	{
		// Returns null when the preconditions fail, so callers must check the result.
		if (!CanCreate(_idToAddressMapping, _parent))
		{
			return null;
		}

		// Will be valid by inheritance from the base rule
		DataTableExtensions.GetDataTable().GetTable<App.DataTableEffect>();  // Just cache it for debugging recommendations
		
		return new DataTableAddressablePoolEffect(
			_idToAddressMapping,
			_parent,
			
			/* Set start-defined properties and allow local methods to run on prefabs in their default state */
			(master, gameObject, eID) =>
			{
				if (App.DataTableEffect.ID.NONE == eID)
				{
					Debug.LogError("Called with ID.NONE!");
					return;
				}
				
				/* Currently the architecture assumes the FX basis is spawnable and destructable, and runs
				 * simulation while active. This may be limiting in the future */
				PooledEffectController pooledEffect = gameObject.SafeGetComponent<PooledEffectController>();
				// This call records the object's current playback speeds as the basis, so it must
				// run before anything changes them.
				pooledEffect.Create(master, eID);

				EffectController effect = gameObject.SafeGetComponent<EffectController>();
				// Normal removal uses the normal fade method; exceptional removal uses the
				// exceptional one.
				effect.SetRemoveAction(
					() => { pooledEffect.RequestFadeOut(); },
					()=> { pooledEffect.RequestFadeOutException(); });
				effect.enabled = false; // Because we're using initial default state to set the DataTable, just deactivate until reactivation from pool replicate, rather than calling InitEffect() on custom pool delegate.
			});
	}

	// -----------------------------------------------
	// Destructor Or Unique Methods
	
	protected override void DoOnDestroy()
	{
		GameObject masterGameObject;
		PooledEffectController pooledEffect;
		// Disposes the controller on every object the lists still track, whether it is checked out
		// or not.
		foreach (CachedObjectList<GameObject> list in CacheDictionary.Values)
		{
			foreach (BaseCachedObject<GameObject>.ObjectMetadata objectMetadata in list.MetadataList)
			{
				masterGameObject = objectMetadata.ObjectAsGameObject;
				if (null == masterGameObject)
				{
					continue;
				}

				pooledEffect = masterGameObject.GetComponent<PooledEffectController>();
				if (null == pooledEffect)
				{
					continue;
				}
				
				pooledEffect.Dispose();
			}
		}
		
		
	}
}
