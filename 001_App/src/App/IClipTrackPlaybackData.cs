/*
 * Moves parameters between an object and a playback collection, read by in and written by ref;
 * both return an int.
 */
using UnityEngine;
using UniRx;

namespace App
{
    // ClipやTrackから取得するPlayback情報を管理するクラスが保持する、パラメータクラスに実装される
    public interface IClipTrackPlaybackData
    {
        int ReadClipParameters(in ActPlaybackDataCollection collection);
        int WriteClipParameters(ref ActPlaybackDataCollection collection, int trackCount);
    }
}
