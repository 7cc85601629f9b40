/*
 * Playback parameter exposing its start time and receiving start, end and track index.
 */
using App.ActorCartridge;
using UnityEngine;
using UniRx;

namespace App
{
    //Playback用のParameterクラスに実装される
    public interface IActPlaybackParameter
    {
        double startTime { get; }

        void SetSystemData(double start, double end, int trackIndex);
    }
}
