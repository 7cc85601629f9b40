/*
 * Timed action playback: Entry binds an actor and data, PlaybackUpdate advances by time, Exit
 * ends.
 */
using App.ActorCartridge;
using UnityEngine;
using UniRx;

namespace App
{
    //Playback可能な基本機能
    public interface IActPlayback
    {

        void PlaybackUpdate(double actTime);


        void Entry(Actor actor, in ActPlaybackDataCollection collection);
        void Exit();
    }
}
