/*
 * Plays CRI movie files on a UI graphic through a single persistent component that static methods
 * reach through s_instance. AsyncInitFunc hands AsyncInit to the base class. AsyncInit registers
 * the instance, waits for the data table cartridge, fetches the movie table and creates the shared
 * string builder. Initialize binds a CriManaMovieControllerForUI from the target graphic. After
 * that, Play, Stop, Pause, the volume setting and the status queries act on that controller. Movie
 * IDs become file paths by looking up the table entry's filename.
 */
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;
using CriWare;
using CriMana = CriWare.CriMana;
using Cysharp.Text;
using Rensaren.Core;
using Rensaren.GameFrame;


//--------------------------------------------------------------------------------
/// <summary>
/// App
/// </summary>
//--------------------------------------------------------------------------------
namespace App
{
	//--------------------------------------------------------------------------------
	/// <summary>
	/// CRIムービー再生
	/// </summary>
	//--------------------------------------------------------------------------------
	public sealed class CriMoviePlayer : UXFormattedComponent
	{
		/// <summary>
		/// Stays null until AsyncInit fetches it, so _GetMoviePath and _Play need AsyncInit to have
		/// finished.
		/// </summary>
		DataTableMovie m_dataTableMovie = null;
		const string MOVIE_ROOT_PATH = "";
		const string MOVIE_EXT = "usm";

		/// <summary>
		/// Shared scratch builder, cleared and reused by every path build.
		/// </summary>
		Utf16ValueStringBuilder m_workStringBuilder;

		/// <summary>
		/// Formats MOVIE_ROOT_PATH, the entry's filename and the extension, so a filename "op"
		/// yields the root followed by "op.usm".
		/// </summary>
		string BuildFileReference(ref DataTableMovie.DataPack _movieDatum)
		{
			m_workStringBuilder.Clear();
			m_workStringBuilder.AppendFormat("{0}{1}.{2}", MOVIE_ROOT_PATH, _movieDatum.filename, MOVIE_EXT);
			return m_workStringBuilder.ToString();
		}

		string _GetMoviePath(DataTableMovie.ID _eMovieID)
		{
			var movieDatum = m_dataTableMovie.Data(_eMovieID);
			return BuildFileReference(ref movieDatum);
		}

		/// <summary>
		/// Goes through Instance, so calling this before any instance exists creates one.
		/// </summary>
		public static string GetMoviePath(DataTableMovie.ID _eMovieID)
		{
			return Instance._GetMoviePath(_eMovieID);
		}

		static CriMoviePlayer s_instance;
		public static CriMoviePlayer Instance
		{
			get
			{
				if (null != s_instance)
				{
					return s_instance;
				}
				// First access builds a host GameObject for the component. AsyncInit later keeps
				// it as s_instance because the slot is already this object.
				s_instance = new GameObject(nameof(CriMoviePlayer)).AddComponent<CriMoviePlayer>();
				return s_instance;
			}
		}

		CriManaMovieControllerForUI m_movie;
		/// <summary>
		/// Also reached through Instance, so it may create the singleton. Play, Stop, Pause and the
		/// status queries only use an existing s_instance.
		/// </summary>
		public static void Initialize(Graphic _targetGraphic, bool _bLoop = false)
		{
			Instance._Initialize(_targetGraphic, _bLoop);
		}
		void _Initialize(Graphic _targetGraphic, bool _bLoop)
		{
			if (null == _targetGraphic)
			{
				UnityEngine.Debug.LogError("null _targetGraphic!");
				return;
			}
			// 現在機能はシングルトン
			if (null != m_movie)
			{
				// A second call is ignored even with a different graphic or loop flag, so the
				// first binding stays in force.
				return;
			}
			m_movie = _targetGraphic.gameObject.SafeGetComponent< CriManaMovieControllerForUI>();
			m_movie.loop = _bLoop;
		}

		public static void Play(DataTableMovie.ID _eMovieID, float _fVolume = 1.0f)
		{
			if (null == s_instance)
			{
				return;
			}
			s_instance._Play(_eMovieID, _fVolume);
		}
		void _Play(DataTableMovie.ID _eMovieID, float _fVolume)
		{
			if (DataTableMovie.ID.NONE == _eMovieID)
			{
				UnityEngine.Debug.LogError("NONE _eMovieID!");
				return;
			}
			var movieDatum = m_dataTableMovie.Data(_eMovieID);
			// Passes a drop count of 0, which FrameCountToMaxFrameDrop casts straight to enum
			// value 0. The volume is applied only after playback has been started.
			_Play(BuildFileReference(ref movieDatum), 0);
			_SetVolume(_fVolume);
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// (シングルトン処理なし)ムービー再生　Prepareしてから再生します。
		/// </summary>
		//--------------------------------------------------------------------------------
		void _Play(string _sPath, int _nMaxDropFrameCount)
		{
			if (null == m_movie)
			{
				return;
			}
			// Sets the file path with no binder before preparing.
			m_movie.player.SetFile(null, _sPath);
			m_movie.player.Prepare();
			m_movie.maxFrameDrop = FrameCountToMaxFrameDrop(_nMaxDropFrameCount);	// Prepareの後に設定しないと、効かない。
			m_movie.Play();
		}

		public static void Stop()
		{
			if (null == s_instance)
			{
				return;
			}
			s_instance._Stop();
		}
		void _Stop()
		{
			if (null == m_movie)
			{
				return;
			}
			m_movie.Stop();
		}

		public static void Pause(bool _bIsPaused)
		{
			if (null == s_instance)
			{
				return;
			}
			s_instance._Pause(_bIsPaused);
		}
		void _Pause(bool _bIsPaused)
		{
			if (null == m_movie)
			{
				return;
			}
			m_movie.Pause(_bIsPaused);
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// 停止状態か
		/// </summary>
		//--------------------------------------------------------------------------------
		public static bool IsStopped
		{
			get
			{
				if (null == s_instance)
				{
					return true;
				}
				return s_instance._IsStopped;
			}
		}
		bool _IsStopped
		{
			get
			{
				if (null == m_movie)
				{
					return true;
				}
				// With no instance or controller, the movie counts as stopped.
				return CriMana.Player.Status.Stop == m_movie.player.status;
			}
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// 再生中
		/// </summary>
		//--------------------------------------------------------------------------------
		public static bool IsPlaying
		{
			get
			{
				if (null == s_instance)
				{
					// Unlike IsStopped, a missing instance, controller or player reports true
					// here. A loop that waits for this to turn false will therefore keep waiting.
					return true;
				}
				return s_instance._IsPlaying;
			}
		}
		bool _IsPlaying
		{
			get
			{
				if (null == m_movie)
				{
					return true;
				}
				if (null == m_movie.player)
				{
					return true;
				}
				return CriMana.Player.Status.Playing == m_movie.player.status;
			}
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// 再生終了
		/// </summary>
		//--------------------------------------------------------------------------------
		public static bool HasPlaybackEnded
		{
			get
			{
				if (null == s_instance)
				{
					return true;
				}
				return s_instance._HasPlaybackEnded;
			}
		}
		bool _HasPlaybackEnded
		{
			get
			{
				if (null == m_movie)
				{
					return true;
				}
				if (null == m_movie.player)
				{
					return true;
				}
				// A manual Stop counts as ended as well as a natural PlayEnd.
				return CriMana.Player.Status.PlayEnd == m_movie.player.status
						|| CriMana.Player.Status.Stop == m_movie.player.status;
			}
		}
		
		//--------------------------------------------------------------------------------
		/// <summary>
		/// 音量調整処理
		/// </summary>
		//--------------------------------------------------------------------------------
		void _SetVolume(float _nVolume)
		{
			if (null == m_movie)
			{
				return;
			}
			if (null == m_movie.player)
			{
				return;
			}
			m_movie.player.SetVolume(_nVolume);
		}
		
		/// <summary>
		/// Clamps the count before the cast. -3 becomes 0, 1 to 10 pass through unchanged, and 15
		/// becomes -1, which is cast as is.
		/// </summary>
		CriManaMovieMaterialBase.MaxFrameDrop FrameCountToMaxFrameDrop(int _nFrameCount)
		{
			var nFrameCount = _nFrameCount;
			if (nFrameCount < 0)
			{
				nFrameCount = 0;
			}
			// フレーム落ち設定は、存在しない状態にするしか無い
			if (nFrameCount > 10)
			{
				nFrameCount = -1;
			}
			return (CriManaMovieMaterialBase.MaxFrameDrop)(nFrameCount);
		}

		protected override System.Func<CancellationToken, UniTask> AsyncInitFunc => AsyncInit;
		private async UniTask AsyncInit(CancellationToken _cancellationToken)
		{
			// The first instance to initialise wins. A different later instance destroys its own
			// GameObject and returns before waiting on the table.
			if (null == s_instance)
			{
				s_instance = this;
			}
			else
			{
				if (s_instance != this)
				{
					Destroy(this.gameObject);
					return;
				}
			}
			// まずデータテーブル準備完了待ち
			await UniTask.WaitUntil(() => CartridgeBase<App.Core.DataTable>.isInstancing, PlayerLoopTiming.Update);
			var cartridge = CartridgeBase<App.Core.DataTable>.Instance;
			m_dataTableMovie = cartridge.GetTable<DataTableMovie>();
			m_workStringBuilder = ZString.CreateStringBuilder();

			// リリース時に消えないようにしておく
			DontDestroyOnLoad(gameObject);
		}
		protected override void DoDispose()
		{
			base.DoDispose();
			m_movie = null;
			// Disposes the builder only when its length is above zero.
			if (0 < m_workStringBuilder.Length)
			{
				m_workStringBuilder.Dispose();
			}
			m_dataTableMovie = null;
			// Clears the static slot only for the registered instance, so disposing a duplicate
			// leaves the live singleton reachable.
			if (s_instance == this)
			{
				s_instance = null;
			}
		}
	}
}
