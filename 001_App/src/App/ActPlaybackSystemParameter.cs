namespace App {
	/// <summary>
	/// アクション演出で使用するアクションの開始時間の基本パラメータ
	/// </summary>
	[global::System.Serializable]
	public struct ActPlaybackSystemParameter {
		/// <summary>
		/// 再生開始位置
		/// </summary>
		public double start;
		/// <summary>
		/// 再生終了位置
		/// </summary>
		public double end;

		/// <summary>
		/// トラック番号
		/// </summary>
		public int trackIndex;

		/// <summary>
		/// 基本演出パラメータをセット
		/// </summary>
		/// <param name="start">開始位置</param>
		/// <param name="end">終了位置</param>
		/// <param name="trackIndex">トラック番号</param>
		public void SetData(double start, double end, int trackIndex) {
			this.start = start;
			this.end = end;
			this.trackIndex = trackIndex;
		}

		/// <summary>
		/// 再生開始位置による遅い速い比較
		/// </summary>
		/// <param name="b"></param>
		/// <returns></returns>
		public int CompareTo(in ActPlaybackSystemParameter b) {
			// This orders by start only. Entries with the same start compare equal regardless of
			// end or track, so a sort that is not stable may reorder them.
			if(this.start < b.start)
				return -1;
			else if(this.start > b.start)
				return 1;
			return 0;
		}
	}
}
