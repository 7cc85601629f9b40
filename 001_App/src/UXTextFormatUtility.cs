/*
 * Converts a duration in seconds into clock text written into a ZString builder that the caller
 * owns. DurationToFormattedText chooses between the real value and a dash placeholder. The value
 * path splits the seconds with the Split helpers and formats the parts with zero padding. Every
 * writer clears the builder first, so afterwards it holds only the newest text.
 */
using UnityEngine;

using Cysharp.Text; //https://github.com/Cysharp/ZString#users
using Rensaren.GameFrame;

using App;
using App.Core;
using Rensaren.Core;

using UniRx;

public static class UXTextFormatUtility
{
    /// <summary>
    /// Expects a duration already scaled to hundredths: 6000 make a minute and 100 make a second.
    /// For example, 12567 gives 2 minutes and 567 / 100 = 5 seconds. Integer division truncates
    /// toward zero, so a negative input gives negative parts.
    /// </summary>
    private static void SplitDurationMinutesInternal(int _nDurationAsInt, out int _nMinutes, out int _nSeconds)
    {
        _nMinutes = _nDurationAsInt / 6000;
        _nSeconds = (_nDurationAsInt % 6000) / 100;
    }

    /// <summary>
    /// Returns the part below one second, so 12567 gives 67.
    /// </summary>
    private static int SplitDurationHundredths(int _nDurationAsInt)
    {
        return _nDurationAsInt % 100;
    }

    public static void SplitDurationMinutes(float _fDuration, out int _nMinutes, out int _nSeconds)
    {
        // Scales to hundredths and truncates rather than rounds, so 125.678 s becomes about 12567.
        int nDurationAsInt = (int)((_fDuration) * 100.0f);
        SplitDurationMinutesInternal(nDurationAsInt, out _nMinutes, out _nSeconds);
    }

    public static void SplitDurationMinutesHundredths(float _fDuration, out int _nMinutes, out int _nSeconds, out int _nHundredths)
    {
        int nDurationAsInt = (int)(_fDuration * 100.0f);
        SplitDurationMinutesInternal(nDurationAsInt, out _nMinutes, out _nSeconds);
        // Minutes, seconds and hundredths all come from the same truncated integer, so they always
        // agree: 125.678 s gives 2, 5 and 67.
        _nHundredths = SplitDurationHundredths(nDurationAsInt);
    }

    public static void SplitDurationHoursMinutes(float _fDuration, out int _nHours, out int _nMinutes)
    {
        // Drops fractional seconds before splitting, so 3725.9 s becomes 3725. That gives 3725 /
        // 3600 = 1 hour and (3725 / 60) % 60 = 62 % 60 = 2 minutes.
        int nDurationAsInt = (int)(_fDuration);
        _nHours = nDurationAsInt / 3600;
        _nMinutes = ((nDurationAsInt / 60) % 60);
    }

    /// <summary>
    /// Unknown content values fall to the Value path as well. The builder is passed by ref because
    /// it is a struct, and a copy would not carry the written text back to the caller.
    /// </summary>
    public static void DurationToFormattedText(ref Utf16ValueStringBuilder _workStringBuilder, float _fDuration, eDurationFormat _eFormat, eDurationContent _eDurationContent = eDurationContent.Value)
    {
        // Update setup string buffer.
        switch (_eDurationContent)
        {
            case eDurationContent.Value:
            default:
                ValueDurationForFormat(ref _workStringBuilder, _fDuration, _eFormat);
                break;
            case eDurationContent.Max:
                MaxDurationForFormat(ref _workStringBuilder, _eFormat);
                break;
            case eDurationContent.Blank:
                BlankDurationForFormat(ref _workStringBuilder, _eFormat);
                break;
        }
    }

    public static void ValueDurationForFormat(ref Utf16ValueStringBuilder _workStringBuilder, float _fDuration, eDurationFormat _eFormat)
    {
        _workStringBuilder.Clear();
        switch (_eFormat)
        {
            case eDurationFormat.M2S2H2:
            default:
                {
                    int nTimeColumnMinutes; int nTimeColumnSeconds; int nTimeColumnHundredths;
                    SplitDurationMinutesHundredths(_fDuration, out nTimeColumnMinutes, out nTimeColumnSeconds, out nTimeColumnHundredths);
                    // Minutes are padded to at least two digits but not capped. For example,
                    // 125.678 s prints "02:05.67".
                    _workStringBuilder.AppendFormat("{0:00}:{1:00}.{2:00}", nTimeColumnMinutes, nTimeColumnSeconds, nTimeColumnHundredths);
                }
                break;
            case eDurationFormat.M2S2H3:
                {
                    int nTimeColumnMinutes; int nTimeColumnSeconds; int nTimeColumnHundredths;
                    SplitDurationMinutesHundredths(_fDuration, out nTimeColumnMinutes, out nTimeColumnSeconds, out nTimeColumnHundredths);
                    // This shows the hundredths as a three-digit fraction, so 45 hundredths prints as "450"
                    // and no millisecond precision is added.
                    _workStringBuilder.AppendFormat("{0:00}:{1:00}.{2:000}", nTimeColumnMinutes, nTimeColumnSeconds, nTimeColumnHundredths * 10);
                }
                break;
            case eDurationFormat.M2S2:
                {
                    int nMinutesRemaining; int nSecondsRemaining;
                    SplitDurationMinutes(_fDuration, out nMinutesRemaining, out nSecondsRemaining);
                    // Hundredths are dropped here, so 125.678 s prints "02:05".
                    _workStringBuilder.AppendFormat("{0:00}:{1:00}", nMinutesRemaining, nSecondsRemaining);
                }
                break;
            case eDurationFormat.H3M2:
                {
                    int nHoursRemaining; int nMinutesRemaining;
                    SplitDurationHoursMinutes(_fDuration, out nHoursRemaining, out nMinutesRemaining);
                    // Hours are not padded but minutes are, so 3725.9 s prints "1:02".
                    _workStringBuilder.AppendFormat("{0:0}:{1:00}", nHoursRemaining, nMinutesRemaining);
                }
                break;
        }
    }

    public static void MaxDurationForFormat(ref Utf16ValueStringBuilder _workStringBuilder, eDurationFormat _eFormat)
    {
        _workStringBuilder.Clear();
        // Only M2S2H3 has its own placeholder. M2S2, H3M2 and any other value take the default
        // "--:--.--".
        switch (_eFormat)
        {
            case eDurationFormat.M2S2H2:
            default:
                _workStringBuilder.Append("--:--.--");
                break;
            case eDurationFormat.M2S2H3:
                _workStringBuilder.Append("--:--.---");
                break;
        }
    }

    public static void BlankDurationForFormat(ref Utf16ValueStringBuilder _workStringBuilder, eDurationFormat _eFormat)
    {
        _workStringBuilder.Clear();
        // Writes the same placeholders as MaxDurationForFormat, with the same default for every
        // format other than M2S2H3.
        switch (_eFormat)
        {
            case eDurationFormat.M2S2H2:
            default:
                _workStringBuilder.Append("--:--.--");
                break;
            case eDurationFormat.M2S2H3:
                _workStringBuilder.Append("--:--.---");
                break;
        }
    }

    public enum eDurationContent
    {
        Value,
        Max,
        Blank
    }

    /// <summary>
    /// Selects the layout used in ValueDurationForFormat.
    /// </summary>
    public enum eDurationFormat
    {
        M2S2H2,
        M2S2H3,
        M2S2,
        H3M2,
    }
}
