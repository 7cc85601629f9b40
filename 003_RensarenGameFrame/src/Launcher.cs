using Rensaren.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.UI;
using UniRx;
using Rensaren.GameFrame.Cartridge;

namespace Rensaren.GameFrame
{
#if false // Duplicate of LancherEntryPoints.cs, the copy LauncherOrganizer and the cartridges use: out of the build.
	//! エントリーポイント
	public class LancherEntryPoints 
	{
		private Subject<Unit> m_onLocalDestroy = new Subject<Unit>();
		private Subject<Unit> m_onActivation = new Subject<Unit>();

		public LancherEntryPoints(Launcher launcher)
		{
		}

		public IObservable<Unit> onLocalDestroy { get { return m_onLocalDestroy; } }
		public IObservable<Unit> onActivation { get { return m_onActivation; } }

		internal IObserver<Unit> localDestroy { get { return m_onLocalDestroy; } }
		internal IObserver<Unit> activation { get { return m_onActivation; } }

		/// <summary>
		/// Each subject is checked for disposal, so completing more than once does not throw.
		/// </summary>
		internal void AllCompleted()
		{
			if(!m_onLocalDestroy.IsDisposed) {
				m_onLocalDestroy.OnCompleted();
			}

			if(!m_onActivation.IsDisposed) {
				m_onActivation.OnCompleted();
			}
		}
	}
#endif

	/*! レイヤリング/エントリーを管理するクラス
	 *  レイヤーはレイヤー順に描画される
	 *  同じレイヤーに入っている場合は、登録された順に描画される
	 */
	[DisallowMultipleComponent]
	public sealed class Launcher : MonoBehaviour, ILauncher
	{
		bool m_activeRequest;
		private LancherEntryPoints m_entryPoints;
		Dictionary<Type, ILauncherCartridge> m_dictionaryLauncherCartridge = new Dictionary<Type, ILauncherCartridge>();
		Dictionary<Type, ILauncherWakeupCartridgeBase> m_dictionaryWakeup = new Dictionary<Type, ILauncherWakeupCartridgeBase>();
		private LinkedListNode<ILauncher> m_entryNode;
		/// <summary>
		/// Seven entry slots, one per index; their meaning is set by LauncherOrganizer.
		/// </summary>
		int[] m_entryIndexes = new int[7];
		private IDisposable m_activatonDispos;

		public int[] entryIndexes { get { return m_entryIndexes;  } }

		/// <summary>
		/// Throws KeyNotFoundException when no cartridge of the argument's runtime type is
		/// registered.
		/// </summary>
		public T GetCartridge<T>(T t) where T : class, ILauncherCartridge
		{
			Type mainClassType = t.GetType();
			return m_dictionaryLauncherCartridge[mainClassType] as T;
		}

		/// <summary>
		/// Dictionary.Add throws when a cartridge of the same runtime type is already registered.
		/// </summary>
		public void RegisterCartridge<T>(T t) where T : class, ILauncherCartridge
		{
			Type mainClassType = t.GetType();
			m_dictionaryLauncherCartridge.Add(mainClassType, t);
		}

		public void DeregisterCartridge<T>(T t) where T : class, ILauncherCartridge
		{
			Type mainClassType = t.GetType();
			m_dictionaryLauncherCartridge.Remove(mainClassType);
		}

		public T GetWakeupCartridge<T>(T t) where T : class, ILauncherWakeupCartridgeBase
		{
			Type mainClassType = t.GetType();
			return m_dictionaryWakeup[mainClassType] as T;
		}
		public void RegisterWakeupCartridge<T>(T t) where T : class, ILauncherWakeupCartridgeBase
		{
			Type mainClassType = t.GetType();
			m_dictionaryWakeup.Add(mainClassType, t);
		}


		public bool IsActiveAndEnable()
		{
			return isActiveAndEnabled;
		}

		/// <summary>
		/// Setting false deactivates the object at once. Setting true only records a request, which
		/// the activation stream applies later so the object is not switched on in the middle of an
		/// update.
		/// </summary>
		public bool safetyActive {
			get{ return gameObject.activeSelf;}
			set{ 
				if(value == false) {
					m_activeRequest = false;
					gameObject.SetActive(false);
				} else {
					m_activeRequest = true; 
				}

				// A pending request is sent while the organizer exists.
				if(m_activeRequest)
				if(LauncherOrganizer.isInstancing) {
					LauncherOrganizer.Instance.EntryActivationRequest(this);
				}
			}
		}
		public bool isSafetyActiveRequest { get { return m_activeRequest; } }
		public void CancelSafetyActiveRequest() {
			m_activeRequest = false;
		}

		/// <summary>
		/// Enabling again while already in the list does nothing. Disabling always clears the node.
		/// </summary>
		public void SetEntryEnabled(bool bEnable)
		{
			if(LauncherOrganizer.isInstancing == false)
				return;

			var launcherOrg = LauncherOrganizer.Instance;

			if(bEnable) {
				if(m_entryNode == null)
				{
					m_entryNode = launcherOrg.EntryLauncher(this);   // リストに入れる
					launcherOrg.EntryActivationRequest(this);
					launcherOrg.EntryPointModify(this);
				}
			} else {

				if(m_entryNode != null)
				{
					launcherOrg.DriftLauncher(m_entryNode);
				}
				m_entryNode = null;
			}
		}

		public LancherEntryPoints entryPoints { get { return m_entryPoints; } }

		private void Awake()
		{
			m_entryPoints = new LancherEntryPoints(this);

			if(m_entryNode == null) {
				// Awake registers with the organizer fetched from GameFrame, so GameFrame must
				// already hold LauncherOrganizer.
				LauncherOrganizer launcherOrg = GameFrame.GetCartridge<LauncherOrganizer>();
				m_entryNode = launcherOrg.EntryLauncher(this);  // リストに入れる
			}

			// An activation event turns the object on only if a request is pending, then clears
			// the request so it is applied once.
			m_activatonDispos = m_entryPoints.onActivation.Subscribe(x =>
			{
				if(m_activeRequest) {
					gameObject.SetActive(true);
					m_activeRequest = false;
				}
			});
		}

		private void OnDestroy()
		{
			if(m_entryPoints != null)
			{
				m_entryPoints.AllCompleted();

				if(m_activatonDispos != null)
				{
					m_activatonDispos.Dispose();
				}
			}

			// The organizer can already be gone during shutdown, so the node is released only when
			// both exist.
			LauncherOrganizer launcherOrg = GameFrame.GetCartridge<LauncherOrganizer>();
			if(m_entryNode != null && launcherOrg != null) {
				launcherOrg.DriftLauncher(m_entryNode);
			}
			m_entryNode = null;
		}
	}
}
