/// <summary>
/// Position parent with exactly three camera slots; the static PositionCount exposes that count
/// without an instance.
/// </summary>
public sealed class TalkEventFixedCameraPositionParent : TalkEventPositionParentBase
{
    private const int c_nPositionCount = 3;

    public static int PositionCount
    {
        get
        {
            return c_nPositionCount;
        }
    }

    protected override int PositionCountInternal
    {
        get
        {
            return PositionCount;
        }
    }
}
