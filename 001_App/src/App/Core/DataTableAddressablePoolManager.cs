/*
 * Keeps at most one data-table pool per concrete pool class, in a dictionary keyed by that class's
 * runtime type. Register keys on the instance's own type, but GetPool, IsPoolRegistered and
 * RemovePool<T> look up typeof(T), so T must be the exact registered class. Each removal path
 * calls the pool's OnDestroy before it drops the entry.
 */
using System;
using System.Collections.Generic;
using Rensaren.GameFrame;
using UnityEngine;

namespace App.Core
{
    public class DataTableAddressablePoolManager : CartridgeBase<DataTableAddressablePoolManager>
    {
        private Dictionary<Type, IDataTableAddressablePool> m_poolDictionary = new Dictionary<Type, IDataTableAddressablePool>();
        
        /// <summary>
        /// No setup work is needed, so the cartridge reports ready at once.
        /// </summary>
        public override void Entry(GameFrame _gameFrame)
        {
            SetReady();
        }
        
        public bool Register(IDataTableAddressablePool _pool)
        {
            if (_pool == null)
            {
                Debug.LogError("null _pool!");
                return false;
            }
            
            // Registering a second instance of the same class is rejected, while a subclass gets
            // its own key and registers separately.
            Type type = _pool.GetType();
            if (m_poolDictionary.ContainsKey(type))
            {
                Debug.LogError($"m_poolDictionary already contains pool of type {type}! Registration failed.");
                return false;
            }

            m_poolDictionary.Add(type, _pool);
            return true;
        }

        public IDataTableAddressablePool GetPool<T>() where T : IDataTableAddressablePool
        {
            Type type = typeof(T);
            if (!m_poolDictionary.ContainsKey(type))
            {
                return null;
            }

            return m_poolDictionary[type];
        }

        public bool IsPoolRegistered<T>() where T : IDataTableAddressablePool
        {
            return GetPool<T>() != null;
        }

        /// <summary>
        /// Shared by both RemovePool overloads, so a removed pool always gets OnDestroy.
        /// </summary>
        void RemoveAndFinalizePool(Type _type)
        {
            if (!m_poolDictionary.ContainsKey(_type))
            {
                return; 
            }
            
            IDataTableAddressablePool pool = m_poolDictionary[_type];
            pool?.OnDestroy();
            m_poolDictionary.Remove(_type);
        }

        public bool RemovePool(IDataTableAddressablePool _targetPool)
        {
            if (_targetPool == null)
            {
                Debug.LogError("null _targetPool!");
                return false;
            }
            
            Type type = _targetPool.GetType();
            if (!m_poolDictionary.ContainsKey(type))
            {
                return false;
            }
            
            // Compares references, so a different instance of the same class leaves the registered
            // pool in place and returns false.
            if (m_poolDictionary[type] != _targetPool)
            {
                return false;
            }

            RemoveAndFinalizePool(type);
            return true;
        }

        public bool RemovePool<T>() where T : IDataTableAddressablePool
        {
            Type type = typeof(T);
            if (!m_poolDictionary.ContainsKey(type))
            {
                return false;
            }

            RemoveAndFinalizePool(type);
            return true;
        }

        /// <summary>
        /// Destroys every pool still registered before it clears and drops the dictionary.
        /// </summary>
        public override void Remove()
        {
            if (m_poolDictionary != null)
            {
                foreach (var pair in m_poolDictionary)
                {
                    pair.Value?.OnDestroy();
                }
                m_poolDictionary.Clear();
            }

            m_poolDictionary = null;
        }
    }
}
