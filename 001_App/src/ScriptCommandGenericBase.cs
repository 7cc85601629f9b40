/*
 * Turns one table row of raw parameter strings into typed values for a script command and serves
 * them back by enum index. Compile checks that the row, the subclass's ParameterIndexCount and its
 * ParameterTypeArray agree in length. It then asks the subclass's TryCompileParameter for one
 * container per parameter, usually built through the static Compile helpers, and records whether
 * any fatal error occurred. GetParameter later reads a container by index and type, logging and
 * returning default on any mismatch. The helpers return a container even when parsing fails and
 * report the problem only through their error text.
 */
using System;
using UnityEngine;


public abstract class ScriptCommandGenericBase<TParameterIndex, TParameterType, TRow>: ScriptCommandBase where TParameterIndex: Enum where TParameterType: Enum where TRow: struct, IScriptRow
{
	protected ScriptCommandGenericBase()
	{
	}


	protected abstract class ParameterContainerBase
	{
		protected ParameterContainerBase()
		{
		}
	}


	protected class ParameterContainer<T>: ParameterContainerBase
	{
		T m_value = default;
		public T Value { get { return this.m_value; } }
		public ParameterContainer(T _value)
		{
			m_value = _value;
		}
	}


	protected abstract int ParameterIndexCount { get; }

	ParameterContainerBase[] m_parameterContainerArray = null;

	protected T GetParameter<T>(TParameterIndex _eParamIdx)
	{
		// The boxed enum is unboxed as int, which requires an int-backed enum type. The array
		// exists only after Compile passes its two count checks and is null before that.
		int nParamIdx = (int)(object)_eParamIdx;
		if (0 > nParamIdx || m_parameterContainerArray.Length <= nParamIdx)
		{
			Debug.LogError(string.Format("_eParamIdx: {0} (as int: {1}) was out of range of m_parameterContainerArray (Length: {2})!"
				, _eParamIdx, nParamIdx, m_parameterContainerArray.Length));
			return default;
		}

		ParameterContainerBase pcb = m_parameterContainerArray[nParamIdx];
		if (null == pcb)
		{
			Debug.LogError(string.Format("m_parameterContainerArray[{0}] is null!", nParamIdx));
			return default;
		}

		// The type must exactly match the one the container was built with; for example, an int
		// container read as float fails here instead of converting.
		var parameterContainer = pcb as ParameterContainer<T>;
		if (null == parameterContainer)
		{
			Debug.LogError(string.Format("ParameterContainer cast failed. Called type: {0}, actual type: {1}!", typeof(T), pcb.GetType()));
			return default;
		}

		return parameterContainer.Value;
	}


	protected abstract TParameterType[] ParameterTypeArray { get; }

	bool m_bCompilationSucceeded = false;
	public bool CompilationSucceeded { get { return m_bCompilationSucceeded; } }

	protected void Compile(TRow _row)
	{
		// 下で使う、TRow.ParameterArray の総数と、TParameterIndex や、TParameterType で定義済みの総数が
		// 一致しない場合はエラーとする
		string[] rawParamStringArray = _row.ParameterArray;
		// A count mismatch returns before the array is built and leaves CompilationSucceeded
		// unchanged, which is false on a new instance.
		if (this.ParameterIndexCount != rawParamStringArray.Length)
		{
			Debug.LogError(string.Format("TalkEventTable.Row parameter count: {0} inconsistent with ParameterIndex.Count: {1}!"
				, rawParamStringArray.Length, this.ParameterIndexCount));
			return;
		}

		// 下で使う、TParameterType[] の総数と、TParameterIndex や、TRow.ParameterArray で定義済みの総数が
		// 一致しない場合はエラーとする
		TParameterType[] expectedTypeArray = this.ParameterTypeArray;
		int typeCount = expectedTypeArray.Length;
		if (this.ParameterIndexCount != expectedTypeArray.Length)
		{
			Debug.LogError(string.Format("ParameterTypeArray.Length: {0} inconsistent with ParameterIndex.Count: {1}!"
				, expectedTypeArray.Length, this.ParameterIndexCount));
			return;
		}

		// 所定の長さのParameterContainerBase配列を生成
		this.m_parameterContainerArray = new ParameterContainerBase[this.ParameterIndexCount];

		// 各パラメータを解釈できるかチェック。
		// ParameterContainerBase 派生クラスの生成試行
		bool bStatusOk = true;
		for (int paramIdx = 0; paramIdx < typeCount; paramIdx++)
		{
			string sRawParamString = rawParamStringArray[paramIdx];
			// A null container is a valid result, since CompileNullParameter always returns one.
			this.m_parameterContainerArray[paramIdx] = TryCompileParameter(expectedTypeArray[paramIdx], sRawParamString
				, out string sErrorContent, out bool bErrorNotFatal);

			// エラー内容があれば出力
			if (null != sErrorContent)
			{
				string sParamName = ((TParameterIndex)(object)paramIdx).ToString();
				string sMessage = string.Format("Parameter" + sParamName + " with value '" + sRawParamString + "' failed interpretation! Error: " + sErrorContent);
				// A non-fatal error only logs a warning and does not fail the compilation.
				if (bErrorNotFatal)
				{
					Debug.LogWarning(sMessage);
				}
				else
				{
					Debug.LogError(sMessage);
					bStatusOk = false;
				}
			}
		}

		// コンパイルが成功したかを取得する
		this.m_bCompilationSucceeded = bStatusOk;
	}


	protected abstract ParameterContainerBase TryCompileParameter(TParameterType _eExpectedType, string _sRawValue, out string _sErrorContent, out bool bErrorNotFatal);


	protected static ParameterContainerBase CompileNullParameter(string _sRawValue, out string _sErrorContent, out bool _bErrorNotFatal)
	{
		// Always returns a null container, and any error is non-fatal; a null cell counts as
		// non-empty and draws the warning.
		_bErrorNotFatal = true;
		if (string.Empty != _sRawValue)
		{
			_sErrorContent = "Expected empty cell";
		}
		else
		{
			_sErrorContent = null;
		}
		return null;
	}


	protected static ParameterContainer<bool> CompileBool(string _sRawValue, out string _sErrorContent)
	{
		bool bResult;
		if (!StringUtils.SafeTryParseBool(_sRawValue, out bResult))
		{
			_sErrorContent = String.Format("Could not be interpreted as bool");
		}
		else
		{
			_sErrorContent = null;
		}
		// The container is returned even on failure, holding whatever the parser left in bResult,
		// so callers must check _sErrorContent.
		return new ParameterContainer<bool>(bResult);
	}


	protected static ParameterContainer<int> CompileInt(string _sRawValue, out string _sErrorContent, int? _nRangeMin = null, int? _nRangeMax = null)
	{
		_sErrorContent = null;

		int nResult;
		if (!StringUtils.SafeTryParseInt32(_sRawValue, out nResult))
		{
			_sErrorContent = String.Format("Could not be interpreted as int(32)");
		}

		// Range checks run only after a successful parse, min before max, and both limits are
		// inclusive. For example, with limits 0 and 10, 10 passes and 11 gives "Above range max:
		// 10".
		if (null == _sErrorContent && _nRangeMin.HasValue && nResult < _nRangeMin.Value)
		{
			_sErrorContent = String.Format("Below range min: {0}", _nRangeMin.Value);
		}

		if (null == _sErrorContent && _nRangeMax.HasValue && nResult > _nRangeMax.Value)
		{
			_sErrorContent = String.Format("Above range max: {0}", _nRangeMax.Value);
		}

		return new ParameterContainer<int>(nResult);
	}


	protected static ParameterContainer<float> CompileFloat(string _sRawValue, out string _sErrorContent, float? _fAllowedDefault = null)
	{
		// With a default allowed, a null or empty cell returns that default with no error; without
		// one, an empty cell goes to the parser.
		if (_fAllowedDefault.HasValue && string.IsNullOrEmpty(_sRawValue))
		{
			_sErrorContent = null;
			return new ParameterContainer<float>(_fAllowedDefault.Value);
		}

		float fResult;
		if (!StringUtils.SafeTryParseFloat(_sRawValue, out fResult))
		{
			_sErrorContent = String.Format("Could not be interpreted as float");
		}
		else
		{
			_sErrorContent = null;
		}
		return new ParameterContainer<float>(fResult);
	}


	protected static ParameterContainer<string> CompileString(string _sRawValue)
	{
		return new ParameterContainer<string>(_sRawValue);
	}


	protected static ParameterContainer<Color> CompileHtmlColor(string _sRawValue, out string _sErrorContent)
	{
		Color c;
		if (!ColorUtility.TryParseHtmlString(_sRawValue, out c))
		{
			_sErrorContent = String.Format("Could not be interpreted as HTML Color");
		}
		else
		{
			_sErrorContent = null;
		}
		return new ParameterContainer<Color>(c);
	}


	protected static T CompileEnumValue<T>(string _sRawValue, out string _sErrorContent) where T: struct
	{
		_sErrorContent = null;

		T eResult;
		// Matching is case-sensitive. Enum.TryParse also accepts numeric text, so a number parses
		// even when no member has that value.
		if (!Enum.TryParse(_sRawValue, ignoreCase: false, out eResult))
		{
			_sErrorContent = String.Format("Could not be interpreted as {0}", typeof(T));
		}

		return eResult;
	}


	protected override void DoDispose()
	{
		// Drops every container, then the array itself, and then runs the base cleanup.
		if (null != this.m_parameterContainerArray)
		{
			int nParameterCount = this.m_parameterContainerArray.Length;
			for (int i = 0; i < nParameterCount; i++) this.m_parameterContainerArray[i] = null;
			this.m_parameterContainerArray = null;
		}
		base.DoDispose();
	}
}
