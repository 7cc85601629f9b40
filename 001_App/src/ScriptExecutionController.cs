/*
 * Runs a list of script commands one after another from the fixed update, using a program counter
 * that starts at -1 before the first command. Create(master, table) stores the owner and the table
 * and then creates the component. The async init waits for GameFrame readiness, one frame and
 * sound loading, then takes the input. A subclass supplies the commands through CreateCommandList.
 * Nothing advances until RequestAllowScriptExecutionToStart is called, and
 * DoOnScriptExecutionComplete runs once the counter passes the last command.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using App.Core;


public abstract class ScriptExecutionController<TScriptTable, TScriptCommand>: UXFormattedComponent where TScriptTable: ScriptConvertorTableBase where TScriptCommand: ScriptCommandBase
{
	protected ScriptExecutionController()
	{
	}


	MenuSceneController m_master = null;
	protected List<TScriptCommand> CommandList { get { return this.m_scriptCommandList; } }
	List<TScriptCommand> m_scriptCommandList = null;


	protected void CreateCommandList(List<TScriptCommand> _commandList)
	{
		this.m_scriptCommandList = _commandList;
	}


	bool HasScriptCompilationSucceeded
	{
		get { return (null != this.m_scriptCommandList); }
	}


	bool m_bAllowScriptExecutionToStart = false;
	public void RequestAllowScriptExecutionToStart() { this.m_bAllowScriptExecutionToStart = true; }


	bool HasScriptExecutionStarted
	{
		get { return (-1 != this.m_nScriptProgramCounter); }
	}


	bool IsScriptExecutionComplete
	{
		get
		{
			// A missing list counts as complete, and so does a counter equal to the list size, so
			// an empty list completes on its first update step.
			return (null == this.m_scriptCommandList ? true : this.m_nScriptProgramCounter >= this.m_scriptCommandList.Count);
		}
	}


	int m_nScriptProgramCounter = -1;


	protected void CancelCurrentCommand()
	{
		if (!this.HasScriptExecutionStarted) return;
		if (this.IsScriptExecutionComplete) return;
		// Only forwards the cancel to the running command; the counter moves on when a later fixed
		// update sees that command report completion.
		this.m_scriptCommandList[this.m_nScriptProgramCounter].CancelExecution();
	}


	protected virtual bool IsBlockingExecution { get { return false; } }

	protected GFCInput m_input = null;
	protected GFCInput Input { get { return this.m_input; } }

	protected override bool RunCreateOnAwake { get { return false; } }

	TScriptTable m_executeScriptTable = null;
	protected TScriptTable ExecuteScriptTable { get { return m_executeScriptTable; } }

	public void Create(MenuSceneController _master, TScriptTable _executeScriptTable)
	{
		// 各種プロパティを設定する
		m_master = _master;
		this.m_executeScriptTable = _executeScriptTable;
		Create();
	}

	protected override void OnCreate()
	{
		base.OnCreate();
	}

	protected virtual async UniTask DoAdditionalAsyncInit(CancellationToken _cancellationToken)
	{
	}

	protected override Func<CancellationToken, UniTask> AsyncInitFunc { get => AsyncInit; }
	/// <summary>
	/// m_input stays null until all three waits finish, so Input returns null before then.
	/// </summary>
	private protected virtual async UniTask AsyncInit(CancellationToken _cancellationToken)
	{
        // GameFrame完了待ち
        await GameFrame.AllReadyWaitTask().WithCancellation(GameFrame.appCancelToken);

        // 少し待つ（モーダル画面なので、早すぎるとボタンの反応がおかしくなることがある）
        await UniTask.DelayFrame(0, PlayerLoopTiming.Update, _cancellationToken);

        // ボイス待ちが入るのはここ。
        await UniTask.WaitUntil(() => !CartridgeBase<SoundPlayerGF>.Instance.IsLoading, PlayerLoopTiming.Update, _cancellationToken);

		// 入力用インターフェースの取得
		m_input = CartridgeBase<GFCInput>.Instance;
	}


	protected bool CanUpdate
	{
		get
		{
			if (!this.IsCreated) return false;
			if (!this.HasScriptCompilationSucceeded) return false;
			if (!this.m_bAllowScriptExecutionToStart) return false;
			if (this.IsScriptExecutionComplete) return false;

			// 補足）
			// アドバンス課題文に到達した場合は、演出処理は不要
			// （フレームが変わる = スキップ不能になる。のを防ぐ。）
			if (this.m_bHasBegunAdvanceChapter) return false;

			return true;
		}
	}


	protected override Action<float> FixedUpdateAction { get => _fixedUpdate; }
	void _fixedUpdate(float _fFixedDeltaTime)
	{
		if (!this.CanUpdate) return;

		// 実行がブロックされている場合は何もしない
		if (this.IsBlockingExecution) return;

		// ダイアログ表示中は進めない
		if (CartridgeBase<PersistentUIControllerGF>.Instance.PersistentUIController.IsAnyDialogOpen) return;

		// 現在のコマンドが完了していれば次のコマンドへ進め、
		// 開始したコマンドが即座に完了する限り続けて進める
		bool breakGlobalLoop = false;
		// Each pass ends the current command if it is done, advances the counter and starts the
		// next command. The loop repeats while a freshly started command is already complete, so a
		// run of non-blocking commands finishes within one fixed update. For example, with A
		// non-blocking and B blocking, the first step starts and ends A, starts B and then waits
		// until B reports completion.
		do
		{
			bool hasScriptExecutionStarted = this.HasScriptExecutionStarted;
			if (!hasScriptExecutionStarted || this.m_scriptCommandList[this.m_nScriptProgramCounter].IsBlockingExecutionComplete)
			{
				if (hasScriptExecutionStarted) this.m_scriptCommandList[this.m_nScriptProgramCounter].EndExecution();
				this.m_nScriptProgramCounter++;

				if (this.IsScriptExecutionComplete)
				{
					Debug.Log(string.Format("Completed script execution!"));

					// スクリプト終了処理を呼び出す
					breakGlobalLoop = false;
					// After this the counter equals the list size, so CanUpdate turns false and
					// this handler runs only once.
					this.DoOnScriptExecutionComplete();
				}
				else
				{
					Debug.Log(string.Format("Advanced m_nScriptProgramCounter to command {0}...", this.m_nScriptProgramCounter));
					var command = (ScriptCommandBase)this.m_scriptCommandList[this.m_nScriptProgramCounter];
					command.StartExecution();
					breakGlobalLoop = command.IsBlockingExecutionComplete;
				}
			}
			else
			{
				breakGlobalLoop = false;
			}
		}
		while (breakGlobalLoop);
	}

	protected abstract void DoOnScriptExecutionComplete();


	bool m_bHasBegunAdvanceChapter = false;


	protected void RequestAdvanceChapter()
	{
		if (this.m_bHasBegunAdvanceChapter) return;
		if (!this.m_master.CanAdvanceChapter) return;
		// The flag is set only when the owner accepts, so a refused request can be tried again;
		// once it is set, CanUpdate stays false. m_master must have been given through
		// Create(master, table).
		if (this.m_master.RequestAdvanceChapter())
		{
			this.m_bHasBegunAdvanceChapter = true;
		}
		else
		{
			Debug.LogError(string.Format("RequestAdvanceChapter failed!"));
		}
	}


	protected override void DoDispose()
	{
		this.m_input = null;

		// Each command is disposed and the list is cleared in place, so a caller still holding the
		// list passed to CreateCommandList sees it emptied.
		if (null != this.m_scriptCommandList)
		{
			int nCount = this.m_scriptCommandList.Count;
			for (int i = 0; i < nCount; i++)
			{
				this.m_scriptCommandList[i].Dispose();
				this.m_scriptCommandList[i] = default;
			}
			this.m_scriptCommandList.Clear();
			this.m_scriptCommandList = null;
		}
		this.m_executeScriptTable = default;

		this.m_master = null;
		base.DoDispose();
	}
}
