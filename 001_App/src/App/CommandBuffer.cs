/*
 * Records button presses as timestamped entries in a fixed-size array and tracks how long each of
 * four face buttons has been held. Update runs once per frame: a currentTime of exactly zero
 * restarts recording, and a frame with any new press stores one entry that also carries a forward
 * or back stick flag. Once the array is full, Update returns early until the next reset, and
 * readers use buffer only up to length.
 */
namespace App {
	/// <summary>
	/// ボタンバッファ
	/// </summary>
	public class CommandBuffer {
		/// <summary>
		/// One recorded frame: its slot position, the currentTime given to Update, and the flags
		/// gathered for that frame.
		/// </summary>
		public struct Command {
			public int index;
			public float time;
			public ActPlaybackComboShift.ButtonFlag command;
		}

		//バッファ配列
		private Command[] m_buffer;
		//現在のバッファ番号
		private int m_currentIndex = 0;
		//最大数
		private int m_bufferMax;

		//ボタンを押されている時間を記録する
		public float holdTimerCircle { get; private set; } = 0.0f;
		public float holdTimerCross { get; private set; } = 0.0f;
		public float holdTimerTriangle { get; private set; } = 0.0f;
		public float holdTimerSquare { get; private set; } = 0.0f;

		/// <summary>
		/// A stick dot must exceed this magnitude to count: fowardDot 0.3 adds StickFront, -0.3
		/// adds StickBack, and 0.02 adds neither.
		/// </summary>
		private const float kStickThreshold = 0.05f;

		public CommandBuffer(int bufferNum = 64) {
			this.m_bufferMax = bufferNum;
			this.m_buffer = new Command[this.m_bufferMax];
			this.ResetSampling();
		}

		/// <summary>
		/// ボタンの更新
		/// </summary>
		/// <param name="deltaTime">deltaTime</param>
		/// <param name="input">入力</param>
		/// <param name="currentTime">時間</param>
		/// <param name="fowardDot">スティックの縦角度</param>
		/// <param name="rightDot">スティックの横角度</param>
		public void Update(float deltaTime, InputSupport input, float currentTime, float fowardDot, float rightDot) {

			//リセット
			if(currentTime == 0.0f) {
				// This runs before the capacity check, so a zero time also reopens a full buffer
				// within the same call.
				ResetSampling();
			}

			// Returning here also skips the hold timers, which then keep their last values until a
			// reset.
			if(m_currentIndex >= m_bufferMax) {
				return;
			}

			ActPlaybackComboShift.ButtonFlag currentInput = ActPlaybackComboShift.ButtonFlag.None;

			//△
			if(input.ButtonDown(Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.Triangle, 0)) {
				currentInput = ActPlaybackComboShift.ComboShiftParameter.SetInputFlag(true, currentInput, ActPlaybackComboShift.ButtonFlag.Triangle);
			}

			//〇
			if(input.ButtonDown(Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.Circle, 0)) {
				currentInput = ActPlaybackComboShift.ComboShiftParameter.SetInputFlag(true, currentInput, ActPlaybackComboShift.ButtonFlag.Circle);
			}

			//×
			if(input.ButtonDown(Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.Cross, 0)) {
				currentInput = ActPlaybackComboShift.ComboShiftParameter.SetInputFlag(true, currentInput, ActPlaybackComboShift.ButtonFlag.Cross);
			}

			//□
			if(input.ButtonDown(Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.Square, 0)) {
				currentInput = ActPlaybackComboShift.ComboShiftParameter.SetInputFlag(true, currentInput, ActPlaybackComboShift.ButtonFlag.Square);
			}

			// Uses the held state, not the press: each held frame adds deltaTime, so three frames
			// at 0.016 give 0.048, and a release sets it back to 0.
			if(input.Button(Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.Triangle, 0)) {
				holdTimerTriangle += deltaTime;
			} else {
				holdTimerTriangle = 0;
			}

			if(input.Button(Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.Circle, 0)) {
				holdTimerCircle += deltaTime;
			} else {
				holdTimerCircle = 0;
			}

			if(input.Button(Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.Cross, 0)) {
				holdTimerCross += deltaTime;
			} else {
				holdTimerCross = 0;
			}

			if(input.Button(Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.Square, 0)) {
				holdTimerSquare += deltaTime;
			} else {
				holdTimerSquare = 0;
			}

			//何かしらの入力があったら記録する
			if(currentInput != ActPlaybackComboShift.ButtonFlag.None) {

				// Stick flags are only added to a frame that already has a button press, so stick
				// movement alone records nothing.
				if(fowardDot > CommandBuffer.kStickThreshold) {
					currentInput = ActPlaybackComboShift.ComboShiftParameter.SetInputFlag(true, currentInput, ActPlaybackComboShift.ButtonFlag.StickFront);
				}
				if(fowardDot < -CommandBuffer.kStickThreshold) {
					currentInput = ActPlaybackComboShift.ComboShiftParameter.SetInputFlag(true, currentInput, ActPlaybackComboShift.ButtonFlag.StickBack);
				}

				//コマンドコンボ情報登録
				this.m_buffer[m_currentIndex].time = currentTime;
				this.m_buffer[m_currentIndex].command = currentInput;
				this.m_buffer[m_currentIndex].index = m_currentIndex;
				++m_currentIndex;
			}
		}

		/// <summary>
		/// サンプリングをリセット
		/// </summary>
		private void ResetSampling() {

			// Earlier entries are not cleared; new presses overwrite them from slot 0.
			m_currentIndex = 0;

			holdTimerCircle = 0;
			holdTimerCross = 0;
			holdTimerTriangle = 0;
			holdTimerSquare = 0;
		}

		/// <summary>
		/// バッファを参照する
		/// </summary>
		public Command[] buffer {
			get {
				// Returns the internal array at full capacity, not a copy; only entries below
				// length are valid.
				return this.m_buffer;
			}
		}

		/// <summary>
		/// 記録数を参照する
		/// </summary>
		public int length {
			get { return this.m_currentIndex; }
		}
	}
}
