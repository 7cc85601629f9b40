/// <summary>フォトモードの編集で使われるリストアイテム。</summary>
public sealed class UXBPhotoModeEditListItem : UXJKSModalSelectorOrSliderListItem
{
	//--------
	// インスペクタパラメータ
	
	//--------
	// 非公開props

	/// <inheritdoc/>
    protected override int ModeCount
    {
	    // Fixed at two modes for every photo edit item; any code sizing per-mode data must match
	    // this count.
	    get { return 2; }
    }
	//--------
	// 非公開定数
		
	//--------
	// MonoBehaviourイベント関数

	//--------
	// 公開メソッド

	//--------
	// 非公開メソッド
}
