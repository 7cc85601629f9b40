/*
 * Keeps a NavMesh path from this object to a target and recomputes it only when the target's
 * position changes, then draws it as editor gizmos. Update writes the path's corners into a fixed
 * 18-slot array and stores their count. OnDrawGizmos reads both to draw red segments from corner
 * to corner, and adds a green line when a NavMesh raycast toward the target is blocked.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using Unity.Mathematics;
using Rensaren.GameFrame;

public class navtestEnemy : MonoBehaviour
{
    //敵を捉えるオブジェクト
    public GameObject target;
    //NavMeshPath = 計算された経路情報を保持。
    NavMeshPath navPath;//ナビゲーションメッシュから取得する

    //曲がり角のカウント
    int cornerCount;

    void Start()
    {
        //空のパスを初期化
        navPath = new NavMeshPath();
    }

    Vector3 lastpos = Vector3.zero;
    Vector3[] corners = new Vector3[18];
    // 更新処理
    void Update()
    {
        // lastpos starts at zero, so a target placed exactly at the origin gets no path until it
        // moves; any other starting position triggers the first calculation.
        if (lastpos != target.transform.position)
        {
            // 自身の位置を起点に目標位置までのパスを計算
            NavMesh.CalculatePath(transform.position, target.transform.position, NavMesh.AllAreas, navPath);
            // 曲がり角のコーナー配列にパスの曲がり角を出力
            cornerCount = navPath.GetCornersNonAlloc(corners);
            lastpos = target.transform.position;
        }
    }

    // Gizmos
    //曲がり角の配列から線を引くメソッド
    private void OnDrawGizmos()
    {
        // 現在の座標
        var start = transform.position;

        // 曲がり角ごとにループ
        for (int i = 0; i < cornerCount; i++)
        {
            // 曲がり角の地点
            var end = corners[i];

            // (曲がり角 - 直前の地点) を赤で表示
            Gizmos.color = Color.red;
            Gizmos.DrawLine(end, start);
            Gizmos.DrawSphere(end, 0.05f);

            start = end;
        }

        // 最後の曲がり角から 目標位置 の間に線を表示
        if (cornerCount > 0)
        {
            Gizmos.DrawLine(corners[cornerCount - 1], target.transform.position);
        }

        // 目標位置までの道のりに障害物がある場合は、現在位置から目標位置までを緑で表示
        NavMeshHit navMeshHit;
        if (NavMesh.Raycast(transform.position, target.transform.position, out navMeshHit, NavMesh.AllAreas))
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(transform.position, target.transform.position);
        }
    }
}
