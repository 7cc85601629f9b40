using App;
using App.Core;
using Rensaren.GameFrame;
using UnityEngine;

/// <summary>
/// 画面下のステートメント表示。
/// Shows one voiced statement during battle: its text slides in while its voice plays and slides
/// out when the voice ends. One statement at a time.
/// </summary>
public sealed class UXBStatementDisplayPane : UXFormattedComponent
{
	[SerializeField]
	private UXPlayOnOffAnimator m_animator;

	[SerializeField]
	private UXFormattedText m_statementText;

	private DataTableVoicedStatement m_voicedStatementTable;

	private SingleConcurrentSoundController m_singleVoiceController;

	private DataTableVoicedStatement.ID m_eCachedStatementID = DataTableVoicedStatement.ID.NONE;

	public DataTableVoicedStatement.ID CachedStatementID => m_eCachedStatementID;

	/// <summary>
	/// True while the voice plays or the text is still on screen.
	/// </summary>
	public bool IsInUse
	{
		get
		{
			if (null == m_animator)
			{
				return false;
			}

			if (!m_singleVoiceController.IsSoundOver)
			{
				return true;
			}

			return m_animator.IsPlaying;
		}
	}

	/// <summary>
	/// Refused (false) for NONE, while another statement is in use, or when its voice cannot play.
	/// </summary>
	public bool RequestStatement(DataTableVoicedStatement.ID _eStatementID)
	{
		if (DataTableVoicedStatement.ID.NONE == _eStatementID)
		{
			Debug.LogError("Called with _eStatementID: NONE!");
			return false;
		}

		if (IsInUse)
		{
			return false;
		}

		var row = m_voicedStatementTable.Data(_eStatementID);
		if (!m_singleVoiceController.StartPlayingSound((DataTableSE.ID)row.voiceSEID))
		{
			return false;
		}

		m_eCachedStatementID = _eStatementID;
		m_statementText.SetTextBasic(_eStatementID.GetLocalizedText());
		m_animator.IsPlaying = true;

		return true;
	}

	/// <summary>
	/// Stops the voice and slides the text out.
	/// </summary>
	public void RequestCancelStatement()
	{
		m_singleVoiceController.CancelCurrent();
		m_animator.IsPlaying = false;
		m_eCachedStatementID = DataTableVoicedStatement.ID.NONE;
	}

	private void CompleteStatementVoice()
	{
		m_animator.IsPlaying = false;
		m_eCachedStatementID = DataTableVoicedStatement.ID.NONE;
	}

	protected override bool RunCreateOnAwake => false;

	protected override void OnCreate()
	{
		base.OnCreate();

		m_voicedStatementTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableVoicedStatement>();
		m_singleVoiceController = new SingleConcurrentSoundController(CompleteStatementVoice);

		m_animator.Create();
		m_statementText.Create();
	}

	protected override void DoDispose()
	{
		m_voicedStatementTable = null;

		if (null != m_singleVoiceController)
		{
			m_singleVoiceController.Dispose();
			m_singleVoiceController = null;
		}

		if (null != m_statementText)
		{
			m_statementText.Dispose();
			m_statementText = null;
		}

		m_animator = null;

		base.DoDispose();
	}
}
