/// <summary>
/// A text that shows one integer, starting at DefaultValue once created. It redraws only when
/// IntValue is set to a different number.
/// </summary>
public class UXIntValueText : UXFormattedText
{
    protected virtual int DefaultValue => 0;
    private int m_nIntValue = default;
    protected int IntValue
    {
        set
        {
            if ( m_nIntValue == value )
                return;

            m_nIntValue = value;
            ReflectIntValue();
        }
    }

    private void ReflectIntValue()
    {
        SetTextUnformattedInt(m_nIntValue);
    }

    protected override void OnCreate()
    {
        base.OnCreate();
        
        m_nIntValue = DefaultValue;
        ReflectIntValue();
    }
}
