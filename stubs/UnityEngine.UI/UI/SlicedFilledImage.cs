// Stand-in for SlicedFilledImage, an outside UI component (a sliced image that fills in a direction): it holds its
// sprite, fill direction and fill amount; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

public class SlicedFilledImage : MaskableGraphic
{
	public enum FillDirection { Right, Left, Up, Down, LeftToUp, UpToLeft, RightToDown, DownToRight }

	[SerializeField] Sprite m_Sprite;
	[SerializeField] FillDirection m_FillDirection;
	[SerializeField] float m_FillAmount = 1f;

	public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
	public FillDirection fillDirection { get => m_FillDirection; set => m_FillDirection = value; }
	public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
}
