/*
 * Builds and drives a tree-structured debug menu on a UI canvas. Awake loads saved settings,
 * builds the root, application, system and SceneLocal directories, and lets other modules attach
 * their nodes. It then publishes itself through menuRegister. Node GameObjects wait inactive under
 * m_registerNodes, and SetActiveNode moves the chosen directory's children into m_contensNodes,
 * wires their gamepad navigation and updates the path label. The menu opens when the open button
 * is held until a per-frame counter reaches 100, or at once with the gamepad SELECT button. The
 * last opened directory is remembered for the next open.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UniRx;
using Rensaren.Core;
using Rensaren.GameFrame.Cartridge;
using UnityEngine.Events;
using Rensaren.GameFrame;
using System.Diagnostics;

namespace Rensaren.GameFrame
{
	/// <summary>
	/// デバッグメニュークラス。
	/// </summary>
	public class DebugMenu : ReadyStatusMonoBehaviour<DebugMenu>
	{
		/// <summary>
		/// 表示を始めるまでの時間。
		/// </summary>
		private readonly float COUNTER_START_VALUE = 0.001f;
		/// <summary>
		/// 表示カウンターがこの値になるとメニューを表示する。
		/// </summary>
		private readonly float COUNTER_MAX_VALUE = 100.0f;
		/// <summary>
		/// 増幅値。
		/// </summary>
		private readonly float COUNTER_ADDTIVE_RATIO = 150.0f;
		/// <summary>
		/// リセットする値。
		/// </summary>
		private readonly float COUNTER_RESET_VALUE = 0.0f;

		/// <summary>
		/// Zero means idle. Any positive value means the open button is held and the counter is
		/// counting up toward COUNTER_MAX_VALUE.
		/// </summary>
		private float openCounter = 0.0f;

		/// <summary>
		/// ルートディレクトリ
		/// </summary>
		private DebugMenuNodeBase m_root                = null;
		/// <summary>
		/// アプリケーションディレクトリ
		/// </summary>
		private DebugMenuNodeBase m_app                 = null;
		/// <summary>
		/// シーンローカルディレクトリ
		/// </summary>
		private DebugMenuNodeBase m_app_scene           = null;
		/// <summary>
		/// システムディレクトリ
		/// </summary>
		private DebugMenuNodeBase m_system              = null;
		/// <summary>
		/// アクティヴディレクトリ
		/// </summary>
		private DebugMenuNodeBase m_active				= null;
		/// <summary>
		/// 最後のディレクトリ
		/// </summary>
		private DebugMenuNodeBase m_lastopen			= null;

		/// <see cref="DebugMenu.MENU_TYPE"/>
		public enum MENU_TYPE {
			/// <summary>
			/// Each value is used as an index into m_templateNodes, so the template array must
			/// follow this order.
			/// </summary>
			Directory	= 0,
			Toggle		= 1,
			Toggle2		= 2,
			Toggle3		= 3,
			Slider		= 4,
			Text		= 5,
			Button		= 6,
		}

		/// <summary>
		/// テンプレートノード.
		/// </summary>
		[SerializeField]
		private GameObject[] m_templateNodes        = null;
		/// <summary>
		/// メニュー本体.
		/// </summary>
		[SerializeField]
		private GameObject m_menu                   = null;
		/// <summary>
		/// 起動ボタン
		/// </summary>
		[SerializeField]
		private GameObject m_openButton             = null;
		/// <summary>
		/// 親ディレクトリに戻るボタン
		/// </summary>
		[SerializeField]
		private GameObject m_backButton             = null;
		/// <summary>
		/// 閉じるボタン
		/// </summary>
		[SerializeField]
		private GameObject m_closeButton            = null;
		/// <summary>
		/// 起動ボタンのテキスト
		/// </summary>
		[SerializeField]
		private TMP_Text   m_openButtonText         = null;
		/// <summary>
		/// ノードレジスタ＝作業領域
		/// </summary>
		[SerializeField]
		private GameObject m_registerNodes          = null;
		/// <summary>
		/// アクティベートコンテンツのルート
		/// </summary>
		[SerializeField]
		private GameObject m_contensNodes           = null;
		/// <summary>
		/// パス
		/// </summary>
		[SerializeField]
		private TMP_Text m_path                    = null;
		/// <summary>
		/// セーブ/ロード
		/// </summary>
		private DebugMenuSaveData m_savedata       = null;

		/// <summary>
		/// 開いた
		/// </summary>
		/// <returns></returns>
		public bool isOpen { get{
			// The menu counts as open exactly when the open button is hidden, because opening and
			// ResetOpenButtonValue always switch the two objects together.
			if ( m_openButton.activeSelf ) {
				return false;
			}
			return true;
		}}

		/// <summary>
		/// An AsyncSubject emits only after OnCompleted and then replays its last value to later
		/// subscribers. Code that subscribes to menuRegister before or after Awake therefore
		/// receives this instance once.
		/// </summary>
		private AsyncSubject<DebugMenu> m_registerMenu = new AsyncSubject<DebugMenu>();

		void Awake() {
			m_savedata = new DebugMenuSaveData();
			m_savedata.Load();

			// The default directories are built before the module Create calls, so that appNode
			// already exists when modules such as DebugMenuAutoplay hang their directories under
			// it.
			CreateDefaultNodes();
			DebugMenuParameterConfig.Create();
			DebugMenuDebugCamera.Create();
			DebugMenuAutoplay.Create();

			// The menu starts closed, with the open button showing "menu" and the counter at zero.
			ResetOpenButtonValue();

			// The instance is marked ready and then announced, so subscribers run only after every
			// default node has been built.
			SetReady();
			m_registerMenu.OnNext( this );
			m_registerMenu.OnCompleted();
		}

		// 毎フレームの処理.
		void Update() {
			UpdateOpenButton();
		}

		/// <summary>
		/// アプリケーション終了時
		/// </summary>
		private void OnApplicationQuit() {
			// Settings loaded in Awake are written back only when the application quits.
			m_savedata.Save();
		}

		// 閉じるボタンが押された場合は現在のコンテンツを表示して、起動ボタンを出す.
		public void CloseButtonDown() {
			ResetOpenButtonValue();
		}

		// ッブディレクトリに戻るボタンが押された場合.
		public void DirectoryBackButtonDown() {
			// From the root the parent is null, and SetActiveNode maps null back to the root, so
			// Back at the top stays there.
			if ( m_active != null ) {
				SetActiveNode( m_active.parent );
			} else {
				SetActiveNode( null );
			}
		}

		// 起動ボタンが押された.
		public void OpenButtonDown() {
			StartOpenButtonValue();
		}

		// 起動ボタンが離された.
		public void OpenButtonUp() {
			ResetOpenButtonValue();
		}

		// 起動ボタンが表示されているかゲームパッドから
		private void OpenCheckFromaGamePad() {
			// Gamepad opening and closing is skipped until a GFCInput instance exists.
			if (!GFCInput.isInstancing ) { 
				return;
			}

			GFCInput input = GFCInput.Instance;

			// While the menu is open, SELECT closes it.
			if ( !m_openButton.activeSelf ) {
				if ( input.ButtonDown(GFCInput.ButtonType.SELECT ) ) {
					ResetOpenButtonValue();
				}
			} else {
				// While the menu is closed, SELECT sets the counter straight to the maximum.
				// UpdateOpenButton then opens the menu in this same frame.
				if ( input.ButtonDown( GFCInput.ButtonType.SELECT ) ) {
					openCounter = COUNTER_MAX_VALUE;
				}
			}
		}

		/// <summary>
		/// The gamepad check runs first, so a SELECT press can open or close the menu within the
		/// frame it happens.
		/// </summary>
		private void UpdateOpenButton() {
			OpenCheckFromaGamePad();
			if ( m_openButton.activeSelf ) {
				// OpenButtonDown sets the counter to 0.001 only to make it positive and start
				// counting. At 150 per second, a hold reaches 100 after about 0.67 s. For example,
				// 0.5 s of holding shows "75" on the button.
				if ( openCounter > 0.0f ) {
					openCounter += Time.deltaTime * COUNTER_ADDTIVE_RATIO;
					m_openButtonText.text = string.Format( "{0:00}", openCounter );
					// Once open, the button is inactive, so the counter stops here until
					// ResetOpenButtonValue zeroes it again.
					if ( openCounter >= COUNTER_MAX_VALUE ) {
						m_openButton.SetActive( false );
						m_menu.SetActive( true );
						SetActiveNode( m_lastopen );
					}
				}
			}
		}

		private void StartOpenButtonValue() {
			openCounter = COUNTER_START_VALUE;
		}

		private void ResetOpenButtonValue() {
			openCounter = COUNTER_RESET_VALUE;
			m_openButtonText.text = "menu";
			m_openButton.SetActive( true );
			m_menu.SetActive( false );
		}

		/// <summary>
		/// アクティベードノードを設定する
		/// </summary>
		/// <param name="_activeNode"></param>
		public void SetActiveNode( DebugMenuNodeBase _activeNode ) {
			// A null node means the root, which is how Back from the top level and a first open
			// with no m_lastopen both end up at the root.
			if ( _activeNode == null ) {
				_activeNode = m_root;
			}

			// The count is read before the loop and GetChild(0) is used each time, because
			// reparenting removes the child and shifts the remaining indices down.
			var children_count = m_contensNodes.transform.childCount;
			for (var i=0; i < children_count; i++ ) {
				var node = m_contensNodes.transform.GetChild(0);
				node.transform.SetParent(m_registerNodes.transform, true );
				node.gameObject.SetActive( false );
			}

			m_active = _activeNode;

			foreach( var node in m_active.children ) {
				node.gameObject.transform.SetParent( m_contensNodes.transform );
				node.gameObject.SetActive( true );
			}

			var _objects = m_active.children.ToArray();
			var _selects = new List<Selectable>();
			var _back    = m_backButton.GetComponent<Selectable>();
			var _close   = m_closeButton.GetComponent<Selectable>();

			if ( m_active.parent == null ) {
				_back = null;
			}

			// 選択を拾う.
			for( var i=0; i<_objects.Length; i++ ) {
				var select = _objects[i].gameObject.GetComponent<Selectable>();
				if ( select != null ) {
					_selects.Add( select );
				} else {
					var count = _objects[i].gameObject.transform.childCount;
					for( var j=0; j<count; j++ ) {
						select = _objects[i].gameObject.transform.GetChild(j).GetComponent<Selectable>();
						if ( select != null ) {
							_selects.Add(select);
						}
					}
				}
			}

			// 選択をリンクする.
			for( var i=0; i<_selects.Count; i++ ) {
				var nav = _selects[i].navigation;
				nav.mode = Navigation.Mode.Explicit;
				// The items form a vertical ring. With three items A, B, C at the root (no Back
				// button), the chain is close→A→B→C→close going down and the reverse going up. A
				// single item links both up and down to Back, or to Close at the root.
				if( i == 0 ) {
					nav.selectOnUp    = _back != null ? _back : _close;
					nav.selectOnLeft  = null;
					nav.selectOnRight = null;
					nav.selectOnDown  = ( _selects.Count > 1 ) ? _selects[i+1] : _back != null ? _back : _close;
				} else if ( i == _selects.Count - 1 ) {
					nav.selectOnUp    = _selects[i-1];
					nav.selectOnLeft  = null;
					nav.selectOnRight = null;
					nav.selectOnDown  = _close;
				} else {
					nav.selectOnUp    = _selects[i-1];
					nav.selectOnLeft  = null;
					nav.selectOnRight = null;
					nav.selectOnDown  = _selects[i+1];
				}
				_selects[i].navigation = nav;
			}

			// 戻るボタン
			if ( _back != null ) {
				// Back leads up and right to Close and down to the first item. Together with Close
				// pointing down to Back, this closes the loop: last item → Close → Back → first
				// item.
				var nav = _back.navigation;
				nav.selectOnUp = _close;
				nav.selectOnLeft = null;
				nav.selectOnRight = _close;
				nav.selectOnDown = (_selects.Count > 0)? _selects[0] : null;
				nav.mode = Navigation.Mode.Explicit;
				_back.navigation = nav;
			}

			// 閉じるボタン
			if ( _close != null ) {
				// With no items, Close points up and down to Back. At the root it points nowhere.
				var nav = _close.navigation;
				nav.selectOnUp    = ( _selects.Count > 0 ) ? _selects[_selects.Count-1] : _back != null ? _back : null;
				nav.selectOnLeft  = null;
				nav.selectOnRight = null;
				nav.selectOnDown  = _back != null ? _back : ( _selects.Count > 0 ) ? _selects[0] : null;
				nav.mode = Navigation.Mode.Explicit;
				_close.navigation = nav;
			}

			// Focus goes to the first item, otherwise to Back, otherwise to Close, so a gamepad
			// always starts on something that can be selected.
			if ( _selects.Count > 0 ) {
				_selects[0].Select();
			} else {
				if ( _back != null ) {
					_back.Select();
				} else {
					_close.Select();
				}
			}

			// The directory is remembered so the next open returns here rather than to the root.
			m_lastopen = m_active;
			var path_node       = m_active;
			var path_nest_count = 0;
			var path = new StringBuilder();
			var path_order = new LinkedList<DebugMenuNodeBase>();
			// The walk stops at the node whose parent is null, so the root's own name never
			// appears. Nodes are added to the front to put them in top-down order. For example,
			// SceneLocal shows "[02] /アプリケーション/SceneLocal", and the root shows "[00] ".
			while( path_node.parent != null ) {
				path_order.AddFirst( path_node );
				path_node = path_node.parent;
			}
			foreach( var p in path_order ) {
				path.Append( "/" + p.name );
				++path_nest_count;
			}
			m_path.text = string.Format( "[{0:00}] {1}", path_nest_count, path.ToString() );

			// Back is hidden at the root, matching the null _back used for navigation above.
			if ( m_active.parent == null ) {
				m_backButton.SetActive( false );
			} else {
				m_backButton.SetActive( true );
			}
		}

		public GameObject InstantiateMenuGameObject( MENU_TYPE _type ) {
			GameObject s_prefab;
			GameObject d_prefab;

			// The cast relies on m_templateNodes following MENU_TYPE order. The copy is parented
			// under the register area and left inactive until SetActiveNode shows it.
			s_prefab = m_templateNodes[(int)_type];
			d_prefab = Instantiate( s_prefab, m_registerNodes.transform );
			d_prefab.SetActive( false );

			return d_prefab;
		}

		/// <summary>
		/// ルートノード
		/// </summary>
		public DebugMenuNodeBase rootNode { get {
			return m_root;
		}}

		/// <summary>
		/// システムディレクトリ
		/// </summary>
		public DebugMenuNodeBase systemNode { get {
			return m_system;
		}}

		/// <summary>
		/// アプリケーションディレクトリ
		/// </summary>
		public DebugMenuNodeBase appNode { get {
			return m_app;
		}}

		/// <summary>
		/// シーンローカルディレクトリ
		/// </summary>
		public DebugMenuNodeBase sceneNode { get {
			return m_app_scene;
		}}

		/// <summary>
		/// セーブデータ
		/// </summary>
		/// <returns></returns>
		public DebugMenuSaveData saveData { get {
			return m_savedata;
		}}

		/// <summary>
		/// メニュー登録完了
		/// </summary>
		/// <value></value>
		public AsyncSubject<DebugMenu> menuRegister { get {
			return m_registerMenu;
		}}

		
		/// <summary>
		/// シーンローカルノードを削除する
		/// </summary>
		[Conditional("RENSAREN_DEBUG_MENU")]
		public void RemoveSceneLocal() {
			// Calls to this method are removed at compile time unless RENSAREN_DEBUG_MENU is
			// defined.
			ResetOpenButtonValue();

			// If the displayed directory is SceneLocal or lies inside it, SceneLocal itself is
			// shown, so m_active and m_lastopen do not keep pointing at a directory that is about
			// to be destroyed.
			var parent = m_active;
			while( parent != null ) {
				if ( m_app_scene == parent ) {
					SetActiveNode( m_app_scene );
					break;
				}
				parent = parent.parent;
			}

			// Object.Destroy takes effect at the end of the frame. The child list is cleared right
			// away, so the tree no longer refers to the removed nodes.
			if ( m_app_scene != null ) {
				foreach( var c in m_app_scene.children ) {
					Destroy( c.gameObject );
				}
				m_app_scene.children.Clear();
			}
		}

	/// <summary>
	/// デフォルトノードを作成する
	/// </summary>
	private void CreateDefaultNodes() {
		// The m_root check makes this run only once, even if it is called again.
		if ( m_root == null ) {
			m_root      = CreateRootDirectory();
			m_app       = CreateDirectory( null, "アプリケーション" );
			m_system    = CreateDirectory( null, "システム" );

			// The application and system directories are created without a parent, so here both
			// directions of the link are set by hand.
			m_root.AddChild( m_app );
			m_app.parent = m_root;
			m_root.AddChild( m_system );
			m_system.parent = m_root;

			// ボタン
			CreateButton( m_root, "アプリケーション終了", (_)=> {
				Application.Quit();
			}, null );

			m_app_scene = CreateDirectory( m_app, "SceneLocal" );

			// システム情報
			var systemInformation = CreateDirectory( m_system, "システム情報" );
			// The text starts empty and is filled by SystemInformation through the updater. It
			// uses font size 14 and height 600.
			CreateText( systemInformation, "", 14, (TMP_Text text) => {
				SystemInformation( text );
			}, 600 );

			CreateToggle( m_system, "オープンボタンを非表示にする", (bool arg )=> {
				var open_button = m_openButton.GetComponent<Image>();
				var open_text = m_openButton.ExFindChild( "text" );
				var color = open_button.color;
				// Only the colour alpha and the caption change, and the button stays active. So
				// hold-to-open and gamepad opening keep working while the button is invisible.
				if ( arg ) {
					color.a = 0.0f;
				} else {
					color.a = 0.125f;
				}
				open_button.color = color;
				open_text.SetActive( !arg );
			}, false );

			CreateToggle( m_system, "FPS/メモリー表示", (bool arg)=> {
				if ( arg ) {
					// The ?. chain makes this do nothing if GameFrame.instance or its
					// debugInformation is not there.
					GameFrame.instance?.debugInformation?.gameObject.SetActive( true );
				} else {
					GameFrame.instance?.debugInformation?.gameObject.SetActive( false );
				}
			}, false );
		}
	}

	/// <summary>
	/// ノードの登録
	/// </summary>
	/// <param name="_parent"></param>
	/// <param name="_child"></param>
	public void RegisterNode( DebugMenuNodeBase _parent, DebugMenuNodeBase _node ) {
		// A null parent leaves the node unattached, with parent set to null. Otherwise the link is
		// made in both directions.
		if ( _parent == null ) {
			_node.parent = _parent;
		} else {
			_parent.AddChild( _node );
			_node.parent = _parent;
		}
		// Every registered node starts in the register area, where SetActiveNode later looks for
		// it.
		_node.gameObject.transform.SetParent( m_registerNodes.transform );
	}

	/// <summary>
	/// ディレクトリノードを作成する
	/// </summary>
	/// <param name="_parent"></param>
	/// <param name="_title"></param>
	/// <returns></returns>
	public DebugMenuNodeDirectory CreateDirectory( DebugMenuNodeBase _parent, string _title ) {
		// The final false marks an ordinary directory, and only CreateRootDirectory passes true.
		return new DebugMenuNodeDirectory( this, _parent, _title, false );
	}

	/// <summary>
	/// ボタンノードを作成する
	/// </summary>
	/// <param name="_parent"></param>
	/// <param name="_title"></param>
	/// <param name="_callpack"></param>
	/// <param name="_callpack_arg"></param>
	/// <returns></returns>
	public DebugMenuNodeButton CreateButton( DebugMenuNodeBase _parent, string _title, UnityAction<object> _callback = null, object _callback_arg = null ) {
		return new DebugMenuNodeButton( this, _parent, _title, _callback, _callback_arg );
	}

	public DebugMenuNodeSlider CreateSlider( DebugMenuNodeBase _parent, string _title, float range_min, float range_max, float initial_value, bool wholeNumbers, UnityAction<float> callback ) {
		return new DebugMenuNodeSlider( this, _parent, _title, range_min, range_max, initial_value, wholeNumbers, callback );
	}

	/// <summary>
	/// Defaults: font size -1 and height 100, with an optional updater that receives the node's
	/// TMP_Text.
	/// </summary>
	public DebugMenuNodeText CreateText( DebugMenuNodeBase _parent, string _text, int _fontsize = -1, Action<TMP_Text> _updater = null, int _heightSize = 100 ) {
		return new DebugMenuNodeText( this, _parent, _text, _fontsize, _updater, _heightSize );
	}

	public DebugMenuNodeToggle CreateToggle( DebugMenuNodeBase _parent, string _title, UnityAction<bool> callback, bool initial_value = false ) {
		return new DebugMenuNodeToggle( this, _parent, _title, callback, initial_value );
	}

	public DebugMenuNodeToggle2 CreateToggle2( DebugMenuNodeBase _parent, string _title, string _t0, string _t1, UnityAction<int> callback, int initial_value = 0 ) {
		return new DebugMenuNodeToggle2( this, _parent, _title, _t0, _t1, callback, initial_value );
	}

	public DebugMenuNodeToggle3 CreateToggle3( DebugMenuNodeBase _parent, string _title, string _t0, string _t1, string _t2, UnityAction<int> callback, int initial_value = 0 ) {
		return new DebugMenuNodeToggle3( this, _parent, _title, _t0, _t1, _t2, callback, initial_value );
	}

	/// <summary>
	/// ルートディレクトリを作成する
	/// </summary>
	/// <returns></returns>
	private DebugMenuNodeDirectory CreateRootDirectory() {
		return new DebugMenuNodeDirectory( this, null, "root_node", true );
	}

	/// <summary>
	/// Rebuilds the whole text on every call. Frequency is shown in MHz and graphics memory in MB,
	/// the units in which Unity's SystemInfo reports them.
	/// </summary>
	private void SystemInformation( TMP_Text text ) {
		StringBuilder str = new StringBuilder();
		str.Clear();
		str.AppendFormat( "OS : {0}\n", SystemInfo.operatingSystem );
		str.AppendFormat( "CPU: {0}\n", SystemInfo.processorType );
		str.AppendFormat( "スレッド:{0} {1}MHz\n", SystemInfo.processorCount, SystemInfo.processorFrequency );
		str.AppendFormat( "GPU:\n {0}\n", SystemInfo.graphicsDeviceName );
		str.AppendFormat( "GPUMemory:{0}MB\n", SystemInfo.graphicsMemorySize );
		str.AppendFormat( "GraphicsDeviceType: {0}\n", SystemInfo.graphicsDeviceType );
		str.AppendFormat( "GraphicsShaderLevel: {0}\n", SystemInfo.graphicsShaderLevel );
		str.AppendFormat( "GraphicsMultiThreaded: {0}\n", SystemInfo.graphicsMultiThreaded );
		str.AppendFormat( "GpuInstancing: {0}\n", SystemInfo.supportsInstancing ); // GPUインスタンス描画の実装
		str.AppendFormat( "2DArrayTexture {0}\n", SystemInfo.supports2DArrayTextures ); // 2Dテクスチャアレイのサポート

		text.text = str.ToString();
	}

	/// <summary>
	/// These are plain static auto-properties with default false. They are shared across all
	/// instances and have no logic in this class.
	/// </summary>
	public static bool IgnoreTutorialShownSaveState { get;set; }
	public static bool IgnoreDLCEntitlementChecks { get;set; }

	} // class DebugMenu
} // namespace Rensaren.GameFrame
