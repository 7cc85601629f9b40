/// <summary>
/// Extensions on arrays of UXEventButton.
/// </summary>
public static class UXEventButtonExtensions
{
    /// <summary>
    /// The index of the first button that counts as selected (IsSelectedForAnySelected), or -1
    /// when none does.
    /// </summary>
    public static int FirstSelectedIndex(this UXEventButton[] _buttonArray)
    {
        if (null == _buttonArray)
        {
            return -1;
        }
        for (int n = 0; n < _buttonArray.Length; n++)
        {
            if (null != _buttonArray[n] && _buttonArray[n].IsSelectedForAnySelected)
            {
                return n;
            }
        }
        return -1;
    }
}
