/*
 * Keeps one pool list per enum ID, and creates each list the first time its ID is requested, from
 * the address the mapping delegate returns for that ID. Callers poll RequestLoadObjects until it
 * returns true, then check objects out by ID and later recall or clear them by ID, by target or
 * all at once. All lists share the parent transform given to the constructor. The optional init
 * delegate is bound to each list together with that list's ID. The methods that loop over IDs or
 * over the whole dictionary log or skip null entries.
 */
using System;
using System.Collections.Generic;
using App;
using JetBrains.Annotations;
using UnityEngine;


public class ObjectCache<T, TID> where T : UnityEngine.Object where TID : Enum
{
	// -----------------------------------------------
	// Inner Classes, Delegates, and Events
	private System.Action<BaseCachedObject<T>, T, TID> m_customObjectInitAction;
	// -----------------------------------------------
	// Constants
	
	private const int c_nDefaultAddressableCapacity = 1024;


	// -----------------------------------------------
	// Public Fields and Properties
	
	public Dictionary<TID, CachedObjectList<T>> CacheDictionary { get { return m_cacheDictionary; } }


	// -----------------------------------------------
	// Private Fields
	
	
	private Dictionary<TID, CachedObjectList<T>> m_cacheDictionary;
	/// <summary>
	/// Invoked only for IDs that have no list yet; a null or empty address creates nothing, so that
	/// ID is logged and looked up again on every later request.
	/// </summary>
	private Func<TID, string> m_idToAddressMapping;
	private Transform m_parent;


	// -----------------------------------------------
	// Public Methods

	public ObjectCache(Func<TID, string> _idToAddressMapping,
		Transform _parent, 
		int _nAddressableCapacity = c_nDefaultAddressableCapacity,
		Action<BaseCachedObject<T>, T, TID> _customObjectInitAction = null)
	{
		m_idToAddressMapping = _idToAddressMapping;
		m_customObjectInitAction = _customObjectInitAction;
		m_parent = _parent;

		m_cacheDictionary = new Dictionary<TID, CachedObjectList<T>>(_nAddressableCapacity);
	}

	/// <summary>
	/// Runs on garbage collection and only drops the dictionary and delegate references; it does
	/// not recall or clear any pooled object.
	/// </summary>
	~ObjectCache()
	{
		if (null != m_cacheDictionary)
		{
			m_cacheDictionary.Clear();
			m_cacheDictionary = null;
		}
		m_idToAddressMapping = null;
		m_customObjectInitAction = null;
	}


	/// <summary>
	/// Returns true only when every requested ID already has a usable list. For example, with A
	/// ready and B unseen, the first call adds a list for B and returns false, and a later call
	/// returns true once B's list reports IsReady.
	/// </summary>
	public bool RequestLoadObjects(params TID[] _idArray)
	{
		bool bAreAllObjectsReady = true;
		
		CachedObjectList<T> cachedObjectList;
		string sAddress;
		bool bHasCustomAction = null != m_customObjectInitAction;
		Action<BaseCachedObject<T>, T> customAction = null;
		
		foreach (TID id in _idArray)
		{
			if (m_cacheDictionary.ContainsKey(id))
			{
				cachedObjectList = m_cacheDictionary[id];
				if (null == cachedObjectList)
				{
					Debug.LogError($"null CachedObjectList with ID: {id}!");
					bAreAllObjectsReady = false;
				}
				else if (!cachedObjectList.IsReady)
				{
					if (!cachedObjectList.IsLoading)
					{
						// A list that is neither ready nor loading is asked to reload; if that
						// request succeeds, this ID does not turn the result false.
						if (!cachedObjectList.RequestReload())
						{
							bAreAllObjectsReady = false;
						}
					}
					else
					{
						bAreAllObjectsReady = false;
					}
				}
			}
			else
			{
				sAddress = m_idToAddressMapping.Invoke(id);
				if (string.IsNullOrEmpty(sAddress))
				{
					Debug.LogError($"ID: {id} has empty address!");
					bAreAllObjectsReady = false;
				}
				else
				{
					
					if (bHasCustomAction)
					{
						// Each list's wrapper keeps its own ID, so objects created later by that
						// list reach the init action with the right ID.
						TID eLoopClosureID = id;
						customAction = (_master, _t) => { m_customObjectInitAction(_master, _t, eLoopClosureID); };
					}
					
					// A new list has only begun loading, so this call always reports not ready for
					// it. This overload passes 1 in the slot where the tuple overload passes the
					// expected count.
					m_cacheDictionary.Add(id, new CachedObjectList<T>(sAddress, m_parent, 1, 16, true, false, customAction));
					bAreAllObjectsReady = false;
				}
			}
		}

		return bAreAllObjectsReady;
	}
	
	/// <summary>
	/// Same flow as the ID-only overload, but each existing list is first grown to the requested
	/// count. A failed GrowMaxObjectCount marks the result false and skips the readiness check for
	/// that ID.
	/// </summary>
	public bool RequestLoadObjects(params ValueTuple<TID, int>[] _requestArray)
	{
		bool bAreAllObjectsReady = true;
		
		CachedObjectList<T> cachedObjectList;
		TID id;
		string sAddress;
		bool bHasCustomAction = null != m_customObjectInitAction;
		Action<BaseCachedObject<T>, T> customAction = null;
		
		foreach ((TID tID, int nExpectedMaxObjectCount) in _requestArray)
		{
			id = tID;
			
			if (m_cacheDictionary.ContainsKey(id))
			{
				cachedObjectList = m_cacheDictionary[id];
				if (null == cachedObjectList)
				{
					Debug.LogError($"null CachedObjectList with ID: {id}!");
					bAreAllObjectsReady = false;
				}
				else if (!cachedObjectList.GrowMaxObjectCount(nExpectedMaxObjectCount))
				{
					bAreAllObjectsReady = false;
				}
				else if (!cachedObjectList.IsReady)
				{
					if (!cachedObjectList.IsLoading)
					{
						if (!cachedObjectList.RequestReload())
						{
							bAreAllObjectsReady = false;
						}
					}
					else
					{
						bAreAllObjectsReady = false;
					}
				}
			}
			else
			{
				sAddress = m_idToAddressMapping.Invoke(id);
				if (string.IsNullOrEmpty(sAddress))
				{
					Debug.LogError($"ID: {id} has empty address!");
					bAreAllObjectsReady = false;
				}
				else
				{
					if (bHasCustomAction)
					{
						TID eLoopClosureID = id;
						customAction = (_master, _t) => { m_customObjectInitAction(_master, _t, eLoopClosureID); };
					}
					m_cacheDictionary.Add(
						id, 
						new CachedObjectList<T>(sAddress, m_parent, nExpectedMaxObjectCount, 16, true, false, customAction));
					bAreAllObjectsReady = false;
				}
			}
		}

		return bAreAllObjectsReady;
	}

	/// <summary>
	/// True while the dictionary is null or any non-null list is not ready; an empty dictionary
	/// reports false.
	/// </summary>
	public bool IsLoading
	{
		get
		{
			if (null == m_cacheDictionary)
			{
				return true;
			}

			CachedObjectList<T> cachedObjectList;
			foreach (KeyValuePair<TID, CachedObjectList<T>> idCachedObjectListPair in m_cacheDictionary)
			{
				cachedObjectList = idCachedObjectListPair.Value;
				if (null == cachedObjectList)
				{
					continue;
				}

				if (!cachedObjectList.IsReady)
				{
					return true;
				}
			}
		
			return false;
		}
	}

	/// <summary>
	/// Unknown IDs yield 0 rather than an error.
	/// </summary>
	public int CheckCurrentExpectedMaxObjectCount(TID _eID)
	{
		int nCurrentExpectedMaxCount = 0;
		if (m_cacheDictionary.ContainsKey(_eID))
		{
			nCurrentExpectedMaxCount = m_cacheDictionary[_eID].CurrentExpectedMaxObjectCount;
		}

		return nCurrentExpectedMaxCount;
	}
	
	/// <summary>
	/// Unknown IDs yield 0, the same as a known list with nothing free.
	/// </summary>
	public int CheckFreeObjectCount(TID _eID)
	{
		int nFreeObjectCount = 0;
		if (m_cacheDictionary.ContainsKey(_eID))
		{
			nFreeObjectCount = m_cacheDictionary[_eID].FreeObjectCount;
		}

		return nFreeObjectCount;
	}

	/// <summary>
	/// Unlike RequestCheckOutSingle, an unknown ID is logged as an error; both return null for it.
	/// </summary>
	[CanBeNull]
	public T[] RequestCheckOut(TID _eID, int _nCount = 1)
	{
		if (!m_cacheDictionary.ContainsKey(_eID))
		{
			Debug.LogError($"No CachedObjectList for ID: {_eID}!");
			return null;
		}

		return m_cacheDictionary[_eID].RequestCheckOut(_nCount);
	}

	[CanBeNull]
	public T RequestCheckOutSingle(TID _eID)
	{
		if (!m_cacheDictionary.ContainsKey(_eID))
		{
			return null;
		}

		T obj = m_cacheDictionary[_eID].RequestCheckOutSingle();
		return null == obj ? null : obj;
	}
	
	public void RequestRecallAllObjects(params TID[] _idArray)
	{
		CachedObjectList<T> recallList;
		foreach (TID id in _idArray)
		{
			if (m_cacheDictionary.ContainsKey(id))
			{
				recallList = m_cacheDictionary[id];
				if (null == recallList)
				{
					Debug.LogError($"null CachedObjectList with ID: {id}!");
					continue;
				}

				recallList.RequestRecallAll();
			}
		}
	}
	
	public void RequestRecallAllObjects()
	{
		foreach (KeyValuePair<TID, CachedObjectList<T>> idListPair in m_cacheDictionary)
		{
			if (null != idListPair.Value)
			{
				idListPair.Value.RequestRecallAll();
			}
		}
	}

	/// <summary>
	/// Stops at the first list that accepts the target and returns false if no list does.
	/// </summary>
	public bool RequestRecallTarget(T _target)
	{
		CachedObjectList<T> cachedObjectList;
		bool bTargetMatched = false;
		foreach (KeyValuePair<TID, CachedObjectList<T>> idListPair in m_cacheDictionary)
		{
			cachedObjectList = idListPair.Value;
			if (null == cachedObjectList)
			{
				continue;
			}

			if (cachedObjectList.RequestRecallTarget(_target))
			{
				bTargetMatched = true;
				break;
			}
		}

		return bTargetMatched;
	}

	/// <summary>
	/// IDs without a list are ignored, and null lists are logged without changing the result. Every
	/// remaining list is still cleared after one fails, and the result is false if any of them
	/// failed.
	/// </summary>
	public bool RequestClearAllObjects(params TID[] _idArray)
	{
		bool bDidAllRequestToClearAllObjectsSucceed = true;
		
		CachedObjectList<T> releaseList;
		foreach (TID id in _idArray)
		{
			if (m_cacheDictionary.ContainsKey(id))
			{
				releaseList = m_cacheDictionary[id];
				if (null == releaseList)
				{
					Debug.LogError($"null CachedObjectList with ID: {id}!");
					continue;
				}

				if (!releaseList.RequestClearAllObjects())
				{
					bDidAllRequestToClearAllObjectsSucceed = false;
				}
			}
		}

		return bDidAllRequestToClearAllObjectsSucceed;
	}

	/// <summary>
	/// Keeps clearing the remaining lists after a failure and returns false if any list could not
	/// clear.
	/// </summary>
	public bool RequestClearAllObjects()
	{
		bool bDidAllRequestToClearAllObjectsSucceed = true;
		foreach (KeyValuePair<TID, CachedObjectList<T>> idListPair in m_cacheDictionary)
		{
			if (null != idListPair.Value)
			{
				if (!idListPair.Value.RequestClearAllObjects())
				{
					bDidAllRequestToClearAllObjectsSucceed = false;
					continue;
				}
			}
		}

		return bDidAllRequestToClearAllObjectsSucceed;
	}
}
