/*
 * Shows the player's HP and SP gauges and a face image whose state index is the current facial
 * expression. Create stores the manager and player parameter before the base Create, then OnCreate
 * resets the face to NORMAL and hands this pane and the player's hp parameter to the HP gauge.
 * DoDispose detaches the gauge from that parameter before disposing it.
 */
using App;
using App.Core;
using UnityEngine;

/// <summary>
/// The player's HP and SP gauges and face. The face follows the facial expression the HP gauge
/// asks for (danger at low HP).
/// </summary>
public sealed class UXBPlayerStatusPane : UXFormattedComponent
{
	[SerializeField]
	private UXBPlayerHPGauge m_hpGauge;

	[SerializeField]
	private UXBPlayerSPGauge m_spGauge;

	[SerializeField]
	private UXSpriteSetStateImage m_faceSpriteSetImage;

	private GameManager m_gameManager;
	private ParameterCollectionPlayer m_playerParameter;

	private AppConsts.UI.eFacialExpression m_eFacialExpression = AppConsts.UI.eFacialExpression.NORMAL;

	public AppConsts.UI.eFacialExpression FacialExpression => m_eFacialExpression;

	public UXBPlayerHPGauge HPGauge => m_hpGauge;
	public UXBPlayerSPGauge SPGauge => m_spGauge;

	public void RequestFacialExpression(AppConsts.UI.eFacialExpression _eFacialExpression)
	{
		// Count is the enum's size, not an expression; it is rejected so the face never gets an
		// out-of-range state, and the stored expression stays as it was.
		if (AppConsts.UI.eFacialExpression.Count == _eFacialExpression)
		{
			Debug.LogError("Unsupported _eFacialExpression: Count!");
			return;
		}

		// Stored even without a face image, so FacialExpression still reports the request.
		m_eFacialExpression = _eFacialExpression;

		if (null != m_faceSpriteSetImage)
		{
			m_faceSpriteSetImage.State = (int)_eFacialExpression;
		}
	}

	protected override bool RunCreateOnAwake => false;

	public void Create(GameManager _gameManager, ParameterCollectionPlayer _playerParameter)
	{
		m_gameManager = _gameManager;
		m_playerParameter = _playerParameter;
		Create();
	}

	protected override void OnCreate()
	{
		base.OnCreate();

		if (null != m_faceSpriteSetImage)
		{
			m_faceSpriteSetImage.Create();
		}
		// Each creation starts from NORMAL, whatever expression was held before.
		RequestFacialExpression(AppConsts.UI.eFacialExpression.NORMAL);

		// The gauge follows the player's HP from here on.
		m_hpGauge.Create(this, m_playerParameter);
		m_hpGauge.SetTargetActorParameter(m_playerParameter.hp);

		m_spGauge.Create(m_gameManager, m_playerParameter);
	}

	protected override void DoDispose()
	{
		if (null != m_hpGauge)
		{
			// Detached from hp before the dispose, undoing SetTargetActorParameter from OnCreate.
			m_hpGauge.ClearTargetActorParameter();
			m_hpGauge.Dispose();
			m_hpGauge = null;
		}

		if (null != m_spGauge)
		{
			m_spGauge.Dispose();
			m_spGauge = null;
		}

		if (null != m_faceSpriteSetImage)
		{
			m_faceSpriteSetImage.Dispose();
			m_faceSpriteSetImage = null;
		}

		m_gameManager = null;
		m_playerParameter = null;

		base.DoDispose();
	}
}
