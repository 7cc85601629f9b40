/*
 * Two empty Timeline clip types, each binding CutInSimpleClipBase to one behaviour: the
 * fixed-state one or the random result one. All logic lives in those behaviours.
 */
using App;
using App.CutInPlayables;
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace RealTimeCutIn
{
    /// <summary>
    /// 野良カットイン連携
    /// カット中の音響以下自分が演出したいアニメーション全般を簡単に再生させるクリップ.
    /// アクター生成、アニメーション時間を進める処理は親から継承している.
    /// アニメーションレイヤーのブレンド速度無制御.
    /// </summary>

    [System.Serializable]
    public class RTCutInAnimatorStateClip : CutInSimpleClipBase<RTCutInAnimatorStateBehaviour>
    {
        
    }
    
    [System.Serializable]
    public class RTCutInRandomAnimatorStateClip : CutInSimpleClipBase<RTCutInRandomAnimatorStateBehaviour>
    {
        
    }
}
