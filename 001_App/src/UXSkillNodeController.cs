/*
 * UI node that shows an integer in its serialized TextMeshPro label; create does not run on Awake,
 * so the node waits for an explicit create, and disposal drops the label reference.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using Cysharp.Threading.Tasks;

using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;

using App.Core;



public class UXSkillNodeController
:	UXFormattedComponent
{
	protected override bool			RunCreateOnAwake	{ get { return false; } }

	protected override void			OnCreate()
	{
		base.OnCreate();
		
	}
	
	protected override void			DoDispose()
	{
		base.DoDispose();

		m_numberText					= null;
	}
	
	public void						SetNumber(int _nNumber)
	{
		m_numberText.text				= _nNumber.ToString();
	}
	

	[SerializeField]
	private TextMeshProUGUI			m_numberText					= null;
}
