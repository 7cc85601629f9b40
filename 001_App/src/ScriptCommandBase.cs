/*
 * Base for script commands, with hooks a runner calls around one command: Initialize forwards to
 * OnInitialize, Dispose forwards to DoDispose, and the start, cancel and end hooks do nothing
 * here. IsBlockingExecutionComplete is true unless a subclass makes DoesExecutionBlock true, in
 * which case it reports IsExecutionComplete.
 */
using System;


public abstract class ScriptCommandBase: IDisposable
{
	protected ScriptCommandBase()
	{
	}


	public void Initialize()
	{
		OnInitialize();
	}


	protected virtual void OnInitialize()
	{
	}


	public virtual void StartExecution()
	{
	}


	protected virtual bool DoesExecutionBlock
	{
		get { return false; }
	}


	public virtual bool IsBlockingExecutionComplete
	{
		get
		{
			return (!DoesExecutionBlock ? true : IsExecutionComplete);
		}
	}


	protected virtual bool IsExecutionComplete
	{
		get { return true; }
	}


	public virtual void CancelExecution()
	{
	}


	public virtual void EndExecution()
	{
	}


	bool m_bIsLoading = false;
	protected bool IsLoading
	{
		get { return m_bIsLoading; }
		set { m_bIsLoading = value; }
	}


	protected static T CreateGeneric<T>() where T: ScriptCommandBase, new()
	{
		return (new T());
	}


	public void Dispose()
	{
		DoDispose();
	}

	protected virtual void DoDispose()
	{
	}
}
