namespace App {
	/// <summary>
	/// アクション操作クラス
	/// </summary>
	/// <typeparam name="T">アクションのパラメータ型</typeparam>
	public abstract class ActPlaybackBase<T> : IActPlayback where T : IActPlaybackParameter {
		/// <summary>
		/// 現在の演出番号
		/// </summary>
		private int m_currentIndex;
		/// <summary>
		/// パラメータ配列
		/// </summary>
		protected T[] m_array;
		/// <summary>
		/// エントリー前に初期化処理する
		/// </summary>
		/// <param name="collection">演出の集合データ</param>
		protected abstract void OnEntry(in ActPlaybackDataCollection collection);
		/// <summary>
		/// 終了後に後始末する
		/// </summary>
		protected abstract void OnExit();
		/// <summary>
		/// 更新時に演出を実行する
		/// </summary>
		/// <param name="current">現在の演出データ</param>
		/// <param name="dataIndex">演出番号</param>
		protected abstract void OnEvent(in T current, int dataIndex);

		/// <summary>
		/// 終了する
		/// </summary>
		public void Exit()
		{
			// OnExit runs without resetting the index or clearing the actor, so the next Entry
			// must set both again.
			this.OnExit();
		}

		/// <summary>
		/// 開始
		/// </summary>
		/// <param name="_actor">自身のアクター</param>
		/// <param name="collection">自身の演出データ</param>
		public void Entry(ActorCartridge.Actor _actor, in ActPlaybackDataCollection collection) {
			// OnEntry runs before actor and actPlayback are assigned, so overrides must not read
			// those properties there. OnEntry is where derived classes are expected to call
			// SetArray.
			this.OnEntry(in collection);
			// Restarts playback from the first entry every time Entry is called.
			this.m_currentIndex = 0;
			this.actor = _actor;
			this.actPlayback = _actor.actPlayback;
		}

		/// <summary>
		/// 演出データをセットする
		/// </summary>
		/// <param name="array">演出データ配列</param>
		protected void SetArray(in T[] array) {
			m_array = array;
		}

		/// <summary>
		/// 更新
		/// </summary>
		/// <param name="actTime">現在の経過時間</param>
		public void PlaybackUpdate(double actTime) {
			// Nothing is played until a derived class supplies an array through SetArray.
			if(m_array == null) {
				return;
			}
			// Assumes m_array is sorted by startTime in ascending order. Playback stops at the
			// first entry that is still in the future, so an out-of-order entry delays every entry
			// after it.
			for(int loop = m_currentIndex; loop < m_array.Length; ++loop) {
				T current = m_array[loop];
				// Entries whose start equals actTime fire in this same update.
				if(current.startTime > actTime) {
					break;
				}
				// m_currentIndex always equals loop here, so dataIndex is the array position of
				// current. Each entry fires once per Entry, even if time later jumps backwards.
				OnEvent(in current, m_currentIndex);
				m_currentIndex++;
			}
		}

		/// <summary>
		/// 演出を行うアクターを取得
		/// </summary>
		protected ActorCartridge.Actor actor { get; private set; }

		/// <summary>
		/// 演出を行うアクション操作コンポーネント
		/// </summary>
		protected ActorCartridge.ActorActPlayback actPlayback { get; private set; }

		/// <summary>
		/// The explicit interface implementation forwards to the public Entry, so calls through
		/// IActPlayback share the same reset order.
		/// </summary>
		void IActPlayback.Entry(ActorCartridge.Actor actor, in ActPlaybackDataCollection collection) {
			this.Entry(actor, in collection);
		}
	}
}
