/*
 * Drives a full-screen image fade through a single executer held in m_fadeExecuter.
 * FadeFromExecuter starts it, and _update advances it each frame until it reports completion. The
 * colour helpers build a FadeColorExecuter towards black or white at alpha 0 (fade in) or alpha 1
 * (fade out). Starting any fade first finishes the running one. While that happens, a ban flag
 * drops fades started from its finish callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Rensaren.GameFrame.Cartridge;
using App;

public class UXFader : UXFormattedImage, IFader
{
	private Rensaren.GameFrame.Cartridge.Fader.FadeExecuterBase m_fadeExecuter = null;
	/// <summary>
	/// True only while CancelFinish calls OnFinish on the replaced executer.
	/// </summary>
	private bool m_bFadeStartCallBan = false;

	public void FadeColor(float _time, UnityEngine.Color _targetColor, Action _onFinish = null, bool _isTimeUnscaled = false)
	{
		// The finish callback goes into the executer itself. FadeFromExecuter therefore receives
		// its own _onFinish as null on this path.
		Rensaren.GameFrame.Cartridge.Fader.FadeColorExecuter executer = new Rensaren.GameFrame.Cartridge.Fader.FadeColorExecuter(_time, _targetColor, Image, _onFinish, _isTimeUnscaled);
		FadeFromExecuter(executer);
	}

	public void FadeInBlack(float time, Action onFinish = null, bool isTimeUnscaled = false)
	{
		FadeColor(time, new Color(0, 0, 0, 0), onFinish, isTimeUnscaled);
	}

	public void FadeInWhite(float time, Action onFinish = null, bool isTimeUnscaled = false)
	{
		FadeColor(time, new Color(1, 1, 1, 0), onFinish, isTimeUnscaled);
	}

	public void FadeOutBlack(float time, Action onFinish = null, bool isTimeUnscaled = false)
	{
		FadeColor(time, new Color(0, 0, 0, 1), onFinish, isTimeUnscaled);
	}

	public void FadeOutWhite(float time, Action onFinish = null, bool isTimeUnscaled = false)
	{
		FadeColor(time, new Color(1, 1, 1, 1), onFinish, isTimeUnscaled);
	}

	/// <summary>
	/// The WithReset variants finish the running fade, then start the filler from the fade's
	/// opposite end (opaque for a fade-in, clear for a fade-out) in the fade's colour.
	/// </summary>
	public void FadeInBlackWithReset(float time, Action onFinish = null, bool isTimeUnscaled = false)
	{
		CancelFinish();
		Image.color = new Color(0, 0, 0, 1);
		FadeInBlack(time, onFinish, isTimeUnscaled);
	}

	public void FadeInWhiteWithReset(float time, Action onFinish = null, bool isTimeUnscaled = false)
	{
		CancelFinish();
		Image.color = new Color(1, 1, 1, 1);
		FadeInWhite(time, onFinish, isTimeUnscaled);
	}

	public void FadeOutBlackWithReset(float time, Action onFinish = null, bool isTimeUnscaled = false)
	{
		CancelFinish();
		Image.color = new Color(0, 0, 0, 0);
		FadeOutBlack(time, onFinish, isTimeUnscaled);
	}

	public void FadeOutWhiteWithReset(float time, Action onFinish = null, bool isTimeUnscaled = false)
	{
		CancelFinish();
		Image.color = new Color(1, 1, 1, 0);
		FadeOutWhite(time, onFinish, isTimeUnscaled);
	}

	public void FadeFromExecuter(Rensaren.GameFrame.Cartridge.Fader.FadeExecuterBase executer, Action _onFinish = null)
	{
		// Ignores the request when it comes from a cancelled fade's finish callback.
		if(m_bFadeStartCallBan)
		{
			return;
		}
		CancelFinish();
		Image.gameObject.SetActive(false);
		m_fadeExecuter = executer;
		// Adds the extra callback to any finish callback the executer already holds.
		m_fadeExecuter.m_onFinish += _onFinish;
		m_fadeExecuter.OnFirstUpdate();
	}

	public bool IsFadeExec()
	{
		if(m_fadeExecuter != null)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Yields once per frame until no executer remains, either because it completed or was
	/// force-finished.
	/// </summary>
	public IEnumerator FadeEndWait()
	{
		while(IsFadeExec() == true)
		{
			yield return null;
		}

		yield break;
	}

	/// <summary>
	/// Unlike CancelFinish, this sets no ban and logs no warning. The field is cleared after
	/// OnFinish returns.
	/// </summary>
	public void FadeForceFinish()
	{
		if(m_fadeExecuter != null)
		{
			m_fadeExecuter.OnFinish();
		}
		m_fadeExecuter = null;
	}

	private void CancelFinish()
	{
		if(m_fadeExecuter != null)
		{
			Debug.LogWarning("UXFader: フェード処理がキャンセルされ新たなフェードが実行されました");

			// The flag is raised around OnFinish so a new fade the callback starts is ignored, not
			// stacked on the one being replaced.
			m_bFadeStartCallBan = true;
			m_fadeExecuter.OnFinish();
			m_bFadeStartCallBan = false;
		}

		m_fadeExecuter = null;
	}

	// ==================

	public Color	FillerColor
	{
		get
		{
			return Image.color;
		}

		set
		{
			Image.color = value;
		}
	}

	public bool		IsFillerActive
	{
		get
		{
			// A missing Image reads as inactive, and setting the flag then does nothing.
			if(null == Image)
			{
				return false;
			}
			return Image.gameObject.activeSelf;
		}

		set
		{
			if(null == Image)
			{
				return;
			}
			Image.gameObject.SetActive(value);
		}
	}

	// ==================

	protected override bool RunCreateOnAwake
	{
		get
		{
			return	false;
		}
	}

	// ==================

	protected override Action<float> UpdateAction
	{
		get
		{
			return	_update;
		}
	}

	protected virtual void _update(float _fDeltaTime)
	{
		if(m_fadeExecuter != null)
		{
			// Captured before OnUpdate so the check below can tell whether the update replaced the
			// executer.
			var current = m_fadeExecuter;
			if(current.OnUpdate(_fDeltaTime) == true && m_fadeExecuter == current)
			{
				// OnUpdate returns true once the fade is complete; dropping the executer makes
				// IsFadeExec false. A fade its finish started stays.
				m_fadeExecuter = null;	//Execution done
			}
		}
	}

	// ==================

	protected override void OnDestroy()
	{
		base.OnDestroy();

		m_fadeExecuter	= null;
	}
}
