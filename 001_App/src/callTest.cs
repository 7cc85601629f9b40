/*
 * Moves the object between two points each frame along a selectable easing curve, using a launcher
 * cartridge that registers nine callback slots. Seven of them are lambdas that each set their own
 * flag in cf on the first call and return early on every later call. One slot is null, and one
 * forwards the frame delta to update, which recomputes the position from the accumulated time.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rensaren.GameFrame;
using UnityEngine.AddressableAssets;
using Unity.Mathematics;
using UI = UnityEngine.UI;
using UniRx;
using Rensaren.Tool.DataTable;


public class callTest : LauncherCartridgeBase<callTest>
{
    //アニメーションの時間を記録する変数
    public float m_time;
    //アニメーションの長さ
    public float m_duration = 1f;

    public Vector3 startpos = Vector3.zero;
    public Vector3 endpos = Vector3.forward;
    //Easingの種類指定
    public Rensaren.Core.Tweening.EaseType ease;

    public override void Register()
    {
        Entry((UniRx.Unit _) =>
        {
            if (cf[0])
            {
                return;
            }
            cf[0] = true;
        }
        , (bool _) =>
        {
            if (cf[1])
            {
                return;
            }
            cf[1] = true;
        }
        , (float _) =>
        {
            if (cf[2])
            {
                return;
            }
            cf[2] = true;
        }
        , (float _) =>
        {
            if (cf[3])
            {
                return;
            }
            cf[3] = true;
        }
        , (float _) =>
        {
            if (cf[4])
            {
                return;
            }
            cf[4] = true;
        }
        , null
        , (float _) =>
        {
            if (cf[5])
            {
                return;
            }
            cf[5] = true;
        }
        , (deltaTime) => update(deltaTime)
        , (float _) =>
        {
            if (cf[7])
            {
                return;
            }
            cf[7] = true;
        });
	}

    //毎フレーム呼び出される
    private void update(float dt)
    {
        // The position read here is overwritten by the ease result. That result depends only on
        // the value PingPong01 derives from m_time and m_duration, so the object's motion follows
        // elapsed time rather than accumulating steps.
        Vector3 pos = transform.position;
        //Easingの種別を指定して、2点間の数値を計算する
        pos = Rensaren.Core.Tweening.Ease(ease: ease, s: Rensaren.Core.Tweening.PingPong01(m_time, m_duration), startPosition: startpos, endPosition: endpos);
        transform.position = pos;
        m_time += dt;
        
    }

    /// <summary>
    /// One flag per callback slot, with indices 0 to 5 and 7 set by the lambdas in Register.
    /// </summary>
    bool[] cf = new bool[8];
}
