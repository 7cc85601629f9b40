/*
 * Boots the framework: a prefab loaded from Resources before the first scene becomes a persistent
 * singleton. It hooks custom player-loop stages and rebroadcasts them, along with enable,
 * application and gizmo events, through Subjects in EntryPoints. Cartridges are keyed by runtime
 * type in a CartridgeSlot and added in two waves: the built-ins and the settings' first list in
 * Awake, the settings' second list in Start. The frame counts as ready when the slot's latched
 * check finds every cartridge ready, which static helpers poll. On quit the update streams are
 * completed and the loop hooks removed.
 */
using Cysharp.Threading.Tasks;
using Rensaren.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using Rensaren.GameFrame.Cartridge;

namespace Rensaren.GameFrame
{
	/// <summary>
	/// Parallel arrays pairing chapter names with scene asset references; sceneNames[i] names
	/// scenes[i].
	/// </summary>
	[System.Serializable]
	public class ChapterScenes
	{
		[SerializeField] public AssetReference[] scenes = new AssetReference[0];
		[SerializeField] public string[]         sceneNames = new string[0];

		/// <summary>
		/// Linear search by exact name: the first match wins, so a repeated name hides later ones,
		/// and an unknown name gives null.
		/// </summary>
		internal AssetReference GetFromName(string chapterName)
		{
			for(int i = 0;i < sceneNames.Length;++i) {
				if(chapterName == sceneNames[i]) {
					return scenes[i];
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Holds at most one cartridge per runtime type and latches readiness once all of them report
	/// ready.
	/// </summary>
	public class CartridgeSlot : IReadyStatus
	{
		Dictionary<System.Type, ICartridge> dictionary = new Dictionary<System.Type, ICartridge>();
		bool                           m_isReady;
		private GameFrame m_gameFrame;

		public CartridgeSlot(GameFrame gameFrame)
		{
			m_gameFrame = gameFrame;
		}

		/// <summary>
		/// Creates a T with its parameterless constructor and registers it through the overload
		/// below, which calls Entry on it.
		/// </summary>
		public T AddCartridge<T>() where T : class, ICartridge, new()
		{
			var ret = new T();
			return AddCartridge(ret) as T;
		}

		/// <summary>
		/// Lookup is by typeof(T) exactly, so asking for a base type or an interface finds nothing
		/// unless a cartridge of that exact runtime type was registered.
		/// </summary>
		public T GetCartridge<T>() where T : class, ICartridge
		{
			System.Type t = typeof(T);
			ICartridge obj = null;
			if(dictionary.TryGetValue(t, out obj)) {
				return obj as T;
			}
			return null;
		}

		/// <summary>
		/// Polls every cartridge's IsReady without using the results, and does nothing once the
		/// slot has latched ready.
		/// </summary>
		public void ReadyStatusPrint()
		{
			if(m_isReady)
				return;

			foreach(var t in dictionary) {
				t.Value.IsReady();
			}
		}

		/// <summary>
		/// Once every cartridge is ready the result is latched, so later cartridges are not checked
		/// until ResetReady is called or another cartridge is added.
		/// </summary>
		public bool IsReady()
		{
			if(m_isReady)
				return true;

			foreach(var t in dictionary) {
				if(t.Value.IsReady() == false)
					return false;
			}

			SetReady();
			return true;
		}
		public void SetReady()
		{
			m_isReady = true;
		}
		public void ResetReady()
		{
			m_isReady = false;
		}


		/// <summary>
		/// Registers by runtime type and calls Entry with the owning GameFrame right away, so the
		/// cartridge is live before it is returned.
		/// </summary>
		internal ICartridge AddCartridge(ICartridge cartridgeObject)
		{
			System.Type t = cartridgeObject.GetType();
			if(dictionary.ContainsKey(t) == false) {
				var go = cartridgeObject;
				dictionary.Add(t, go);
				// A cartridge added after the slot latched ready must be waited for as well.
				m_isReady = false;
				go.Entry(m_gameFrame);
				return go;
			}
			else
			{
				// A second cartridge of an already registered type is neither stored nor entered;
				// the failure goes to ExceptionCheck.Argument, and null is returned if control
				// comes back.
				ExceptionCheck.Argument(false, $"CartridgeSlot.AddCartridge 重複したカートリッジの登録{t}");
			}
			return null;
		}

		/// <summary>
		/// Resets and removes each cartridge, but leaves the dictionary entries and the slot's own
		/// latch as they are.
		/// </summary>
		public void RemoveAll()
		{
			foreach(var t in dictionary) {
				t.Value.ResetReady();
				t.Value.Remove();
			}
		}
	}


	//! エントリーポイント
	public class EntryPoints 
	{
		/// <summary>
		/// Each event is one Subject exposed twice: as an IObservable for subscribers and as an
		/// internal IObserver that GameFrame pushes into. The float streams carry fixedDeltaTime or
		/// deltaTime for their stage.
		/// </summary>
		Subject<Unit>   m_initialization = new Subject<Unit>();

		Subject<float>   m_preFixedUpdate = new Subject<float>();
		Subject<float>   m_fixedUpdate = new Subject<float>();
		Subject<float>   m_lateFixedUpdate = new Subject<float>();
		Subject<float>   m_lateFixedUpdateAfter = new Subject<float>();
		Subject<float>   m_fixedUpdateLast = new Subject<float>();

		Subject<float>   m_preUpdate = new Subject<float>();
		Subject<float>   m_update = new Subject<float>();
		Subject<float>   m_lateUpdate = new Subject<float>();
		Subject<float>   m_postLateUpdate = new Subject<float>();

		Subject<Unit>	m_enable = new Subject<Unit>();
		Subject<Unit>	m_disable = new Subject<Unit>();

		Subject<bool> m_applicationFocus = new Subject<bool>();
		Subject<bool> m_applicationPause = new Subject<bool>();
		Subject<Unit> m_applicationQuit = new Subject<Unit>();

		Subject<Unit> m_drawGizmos = new Subject<Unit>();
		Subject<Unit> m_drawGizmosSelected = new Subject<Unit>();

		public IObservable<Unit>    onInitialization          { get { return m_initialization; } }

		public IObservable<float>	onPreFixedUpdate		  { get { return m_preFixedUpdate; } }
		public IObservable<float>	onFixedUpdate			  { get { return m_fixedUpdate; } }
		public IObservable<float>    onLateFixedUpdate		  { get { return m_lateFixedUpdate; } }
		public IObservable<float>	onLateFixedUpdateAfter	  { get{ return m_lateFixedUpdateAfter;} }
		public IObservable<float>	onFixedUpdateLast		  { get{ return m_fixedUpdateLast;} }

		public IObservable<float>    onPreUpdate             { get { return m_preUpdate; } }
		public IObservable<float>    onUpdate                { get { return m_update; } }
		public IObservable<float>    onLateUpdate            { get { return m_lateUpdate; } }
		public IObservable<float>    onPostLateUpdate        { get { return m_postLateUpdate; } }

		public IObservable<Unit> onEnable { get { return m_enable; } }
		public IObservable<Unit> onDisable { get { return m_disable; } }

		public IObservable<bool> onApplicationFocus { get { return m_applicationFocus; } }
		public IObservable<bool> onApplicationPause { get { return m_applicationPause; } }
		public IObservable<Unit> onApplicationQuit { get { return m_applicationQuit; } }

		public IObservable<Unit> OnDrawGizmosSelected { get { return m_drawGizmosSelected; } }
		public IObservable<Unit> OnDrawGizmos { get { return m_drawGizmos; } }

		// 実処理用.
		internal IObserver<Unit>    initialization          { get { return m_initialization; } }
		internal IObserver<float>   preFixedUpdate          { get { return m_preFixedUpdate; } }
		internal IObserver<float>   fixedUpdate             { get { return m_fixedUpdate; } }
		internal IObserver<float>   lateFixedUpdate         { get { return m_lateFixedUpdate; } }
		internal IObserver<float>   lateFixedUpdateAfter    { get{ return m_lateFixedUpdateAfter;} }
		internal IObserver<float>   fixedUpdateLast			{get{ return m_fixedUpdateLast;}}

		internal IObserver<float>   preUpdate               { get { return m_preUpdate; } }
		internal IObserver<float>   update                  { get { return m_update; } }
		internal IObserver<float>   lateUpdate              { get { return m_lateUpdate; } }
		internal IObserver<float>   postLateUpdate          { get { return m_postLateUpdate; } }

		internal IObserver<Unit> disable { get { return m_disable; } }
		internal IObserver<Unit> enable { get { return m_enable; } }

		internal IObserver<bool> applicationFocus { get { return m_applicationFocus; } }
		internal IObserver<bool> applicationPause { get { return m_applicationPause; } }
		internal IObserver<Unit> applicationQuit { get { return m_applicationQuit; } }

		internal IObserver<Unit> drawGizmosSelected { get { return m_drawGizmosSelected; } }
		internal IObserver<Unit> drawGizmos { get { return m_drawGizmos; } }

		/// <summary>
		/// Completes the initialization stream and the nine fixed- and frame-update streams; the
		/// enable, disable, application and gizmo streams stay open.
		/// </summary>
		internal void AllCompleted()
		{
			initialization.OnCompleted();
			preFixedUpdate.OnCompleted();
			fixedUpdate.OnCompleted();
			lateFixedUpdate.OnCompleted();
			lateFixedUpdateAfter.OnCompleted();
			fixedUpdateLast.OnCompleted();
			preUpdate.OnCompleted();
			update.OnCompleted();
			lateUpdate.OnCompleted();
			postLateUpdate.OnCompleted();
		}
	}

	//! @brief class RensarenGameFrame
	public class GameFrame : SingletonBehaviour<GameFrame>
	{
		/// <summary>
		/// Sources behind the static appCancelToken and appCoreCancelToken; both are created along
		/// with the component.
		/// </summary>
		CancellationTokenSource     m_appCancellationToken     = new CancellationTokenSource();
		CancellationTokenSource     m_appCancellationCoreToken = new CancellationTokenSource();
		[SerializeField] TMP_Text          m_debugScreenText;
		[SerializeField] Image             m_fadeFiller;
		[SerializeField] DebugMenu         m_debugMenu;
		[SerializeField] InputSystemUIInputModule m_uiInputModule;
		[SerializeField] DebugInformation m_debugInformation;
		RensarenGameFrameSetting m_setting;
		CartridgeSlot           m_cartridgeSlot;
		EntryPoints				m_entryPoints;

		//! カートリッジ
		public LauncherOrganizer launcherOrg { get; private set;}
		public Fader         fader { get; private set;}
		public GFCInput      input { get; private set;}
		public DebugInformation debugInformation
		{ get { return m_debugInformation; }}

		public EntryPoints entryPoints { get { return m_entryPoints; } }

		public static InputSystemUIInputModule UIInputModule {
			get { return SingletonBehaviour<GameFrame>.instance.m_uiInputModule; }
		}

		internal RensarenGameFrameSetting setting { get { return m_setting;} }
		internal CartridgeSlot cartridgeSlot { get { return m_cartridgeSlot; } }
		internal TMP_Text debugScreenUIText { get { return m_debugScreenText; } }
		internal Image fadeFiller { get { return m_fadeFiller; } }
		internal DebugMenu debugMenu { get { return m_debugMenu; } }

		/// <summary>
		/// Runs before the first scene loads and instantiates the framework prefab from Resources;
		/// the new object's Awake then builds the entry points, hooks and cartridges.
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		static void BootInitializeBeforeSceneLoad()
		{
			Instantiate(Resources.Load("RensarenGameFrame/GameFrame"));
			Resources.UnloadUnusedAssets();
		}

		public static bool IsCreateInstance()
		{
			if(instance == null) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// False before the singleton exists; afterwards it reports whether every registered
		/// cartridge is ready.
		/// </summary>
		public static bool IsAllReady()
		{
			if(instance == null) {
				return false;
			}
			return instance.IsReady();
		}

		/// <summary>
		/// Coroutine form: yields one frame per check until IsAllReady is true.
		/// </summary>
		public static IEnumerator AllReadyWait()
		{
			while(IsAllReady() == false)
			{
				yield return 0;
			}
		}

		/// <summary>
		/// UniTask form of the same wait, checking IsAllReady on each player-loop pass.
		/// </summary>
		public static async UniTask AllReadyWaitTask()
		{
			Func<bool> f = () =>
			{
				return IsAllReady();
			};
			await UniTask.WaitUntil(f);
		}

		/// <summary>
		/// These read instance without a null check, so the singleton must already exist.
		/// </summary>
		public static CancellationToken appCancelToken => instance.m_appCancellationToken.Token;
		public static CancellationToken appCoreCancelToken => instance.m_appCancellationCoreToken.Token;

		/// <summary>
		/// ReferenceEquals tests for a real null reference and skips UnityEngine.Object's
		/// overloaded equality, so a destroyed instance that is still referenced passes through to
		/// its slot.
		/// </summary>
		public static T GetCartridge<T>() where T : class, ICartridge
		{
			var gf = GameFrame.instance;
			if(ReferenceEquals(gf, null))
				return null;

			return gf.cartridgeSlot.GetCartridge<T>();
		}

		public static T AddCartridge<T>() where T : class, ICartridge, new()
		{
			var gf = GameFrame.instance;
			if(ReferenceEquals(gf, null))
				return null;

			return gf.cartridgeSlot.AddCartridge<T>();
		}

		public static DebugMenu GetDebugMenu()
		{
			var gf = GameFrame.instance;
			return gf?.debugMenu;
		}
		//----------------------------------------------
		//! MonoBehaviourの実装
		//----------------------------------------------
		void Awake()
		{
			base.Awake();
			AwakeEntry();
		}

		void AwakeEntry()
		{
			name = "GameFrame";
			DontDestroyOnLoad(this);

			// EntryPoints must exist before PlayerloopAdd, since every hook pushes into it on the
			// next loop pass.
			m_entryPoints = new EntryPoints();

			PlayerloopAdd();

			m_cartridgeSlot = new CartridgeSlot(this);

			//! GFCの取得
			var setting = Resources.Load<RensarenGameFrameSetting>("RensarenGameFrameSetting");
			// Instantiate copies the settings asset, so run-time changes to m_setting leave the
			// loaded asset untouched; SetupCartridgeSystem reads its firstCartridges list next.
			m_setting = Instantiate(setting);

			//! カートリッジ.
			SetupCartridgeSystem();
		}

		//! やってほしいカートリッジのセットアップ
		void SetupCartridgeSystem()
		{
			// Built-in cartridges are added in this order, and AddCartridge calls Entry on each as
			// it goes, so later ones are entered after earlier ones.
			fader = m_cartridgeSlot.AddCartridge<Fader>();
			input = m_cartridgeSlot.AddCartridge<GFCInput>();
			launcherOrg = m_cartridgeSlot.AddCartridge<LauncherOrganizer>();
			var sceneOrg = m_cartridgeSlot.AddCartridge<SceneOrganizer>();
			var screenLogUpdater = m_cartridgeSlot.AddCartridge<ScreenLogUpdater>();

			//! カートリッジの生成を行う
			foreach (var cartridge in m_setting.firstCartridges)
			{
				// Empty slots in the settings list are skipped; an entry whose type is already
				// registered, built-in types included, goes to the duplicate branch of
				// AddCartridge.
				if (cartridge == null)
					continue;
				m_cartridgeSlot.AddCartridge(cartridge);
			}
		}

		//! アセットの読み込み等が発生するカートリッジのセットアップ
		void SetupAsyncGenerateCartridge()
		{
			//! カートリッジの生成を行う
			foreach (var cartridge in m_setting.cartridges)
			{
				if (cartridge == null)
					continue;
				m_cartridgeSlot.AddCartridge(cartridge);
			}
			return;
		}

		/// <summary>
		/// The second list is added in Start, after every Awake-time cartridge; each add clears the
		/// slot's ready latch, so IsAllReady also waits for these.
		/// </summary>
		void Start()
		{
			SetupAsyncGenerateCartridge();
		}

        //!----------------------------------------------
        void PlayerLoopInitialize()
        {
            m_entryPoints.initialization.OnNext(Unit.Default);
        }

        void PlayerLoopFixedUpdate()
        {
            // The four fixed-update stages fire back to back from one hook with fixedDeltaTime;
            // fixedUpdateLast comes from its own hook.
            m_entryPoints.preFixedUpdate.OnNext(Time.fixedDeltaTime);
            m_entryPoints.fixedUpdate.OnNext(Time.fixedDeltaTime);
            m_entryPoints.lateFixedUpdate.OnNext(Time.fixedDeltaTime);
            m_entryPoints.lateFixedUpdateAfter.OnNext(Time.fixedDeltaTime);
        }

		void PlayerLoopFixedUpdateLast()
		{
			m_entryPoints.fixedUpdateLast.OnNext(Time.fixedDeltaTime);
		}

		void PlayerLoopPreUpdate()
		{
			m_entryPoints.preUpdate.OnNext(Time.deltaTime);
		}

		void PlayerLoopUpdate()
		{
			m_entryPoints.update.OnNext(Time.deltaTime);
		}

		void PlayerLoopLateUpdate()
		{
			m_entryPoints.lateUpdate.OnNext(Time.deltaTime);
		}

		void PlayerLoopPostLateUpdate()
		{
			m_entryPoints.postLateUpdate.OnNext(Time.deltaTime);
		}

        //!--------------------------------
        void OnEnable()
		{
			if(m_entryPoints != null) {
				m_entryPoints.enable.OnNext(Unit.Default);
			}
		}

		void OnDisable()
		{
			if(m_entryPoints != null) {
				m_entryPoints.disable.OnNext(Unit.Default);
			}

			// Subscribers hear disable before the cartridges are removed.
			if(m_cartridgeSlot != null) {
				m_cartridgeSlot.RemoveAll();
			}
		}

		void OnApplicationFocus(bool hasFocus)
		{
			m_entryPoints.applicationFocus.OnNext(hasFocus);
		}

		void OnApplicationPause(bool pauseStatus)
		{
			m_entryPoints.applicationPause.OnNext(pauseStatus);
		}

		void OnApplicationQuit()
		{
			// The quit event is pushed before the streams complete, so its subscribers run while
			// the update streams are still open; the player-loop hooks are removed last.
			if(m_entryPoints != null) {
				m_entryPoints.applicationQuit.OnNext(Unit.Default);
				m_entryPoints.AllCompleted();
			}

			PlayerloopRemove();
		}

		void OnDrawGizmosSelected()
		{
			if(m_entryPoints != null) {
				m_entryPoints.drawGizmosSelected.OnNext(Unit.Default);
			}
		}

		void OnDrawGizmos()
		{
			if(m_entryPoints != null) {
				m_entryPoints.drawGizmos.OnNext(Unit.Default);
			}
		}

		//!----------------------------------------------
		public override bool IsReady()
		{
			// Overrides the singleton base's readiness with the cartridge slot's.
			return m_cartridgeSlot.IsReady();
		}

		//!----------------------------------------------
		void PlayerloopAdd()
		{
			// These are added once per AwakeEntry and removed only on application quit; delegate
			// += is not idempotent, so each extra call would add another handler.
			PlayerLoop.RensarenInitialization.function += PlayerLoopInitialize;
			PlayerLoop.RensarenFixedUpdate.function += PlayerLoopFixedUpdate;
			PlayerLoop.RensarenFixedUpdateLast.function += PlayerLoopFixedUpdateLast;
			PlayerLoop.RensarenPreUpdate.function += PlayerLoopPreUpdate;
			PlayerLoop.RensarenUpdate.function += PlayerLoopUpdate;
			PlayerLoop.RensarenLateUpdate.function += PlayerLoopLateUpdate;
			PlayerLoop.RensarenPostLateUpdate.function += PlayerLoopPostLateUpdate;
		}

		void PlayerloopRemove()
		{
			PlayerLoop.RensarenInitialization.function -= PlayerLoopInitialize;
			PlayerLoop.RensarenFixedUpdate.function -= PlayerLoopFixedUpdate;
			PlayerLoop.RensarenFixedUpdateLast.function -= PlayerLoopFixedUpdateLast;
			PlayerLoop.RensarenPreUpdate.function -= PlayerLoopPreUpdate;
			PlayerLoop.RensarenUpdate.function -= PlayerLoopUpdate;
			PlayerLoop.RensarenLateUpdate.function -= PlayerLoopLateUpdate;
			PlayerLoop.RensarenPostLateUpdate.function -= PlayerLoopPostLateUpdate;
		}
	}
}
