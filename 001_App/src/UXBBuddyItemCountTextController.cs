using UnityEngine;

/// <summary>
/// \~english.
/// Generic controller of count text of buddy item.
/// \~japanese.
/// バディ・アイテム個数のテキスト制御クラス。
/// </summary>
public sealed class UXBBuddyItemCountTextController : UXFormattedText
{
    public void SetCountText(int _nCount)
	{
		// Writes the count as a plain integer, for example 12 becomes "12".
		SetTextFormatted("{0}", _nCount);
	}
}
