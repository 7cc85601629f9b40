/*
 * Registers a launcher cartridge whose initialize step schedules two identical downward sphere
 * casts as one batch, waits for them to finish, checks every result slot for a collider, and then
 * releases both native buffers. The first-time-initialize and update callbacks it registers have
 * empty bodies.
 */
using Rensaren.GameFrame;
using Unity.Collections;
using UnityEngine;
using C = UnityEngine.Color;
using App;

internal class JobSystemTestRayCast : LauncherCartridgeBase<JobSystemTestRayCast> {
    const int kTestCount = 2;
    /// <summary>
    /// このテスト上で扱うコリジョンが持つジオメトリ数の上限
    /// </summary>
    const int kMaxHitCount = 2;

    public override void Register() {
        Entry(firstTimeInitialize: _firstTimeInitialize
            , initialize: _initialize
            , update: _update
        );
    }
    void _firstTimeInitialize(UniRx.Unit _) {
    }
    void _initialize(bool _) {
        /*
        ここで詰めたコマンドから計算された内容がそのままハンドルの戻り値になる。
        コマンドには一度に沢山の計算を積んでもよいが以下の条件で使い分ける
        - 戻り値になるハンドルそのが「長期的であるならなるべく複数のコマンドを詰めて渡し」
        - 戻り値になるハンドルそのが「即時的であればなるべく小さな粒度で欲しい計算結果ごとにハンドルを分ける」
        */
        // NativeArray に配置することでスレッド間で書き込みができる
        var cmdbuf = new NativeArray<SpherecastCommand>(kTestCount, Allocator.Persistent);
        // Counts the result slots as each command adds its hit allowance: 2 for the first and 2 +
        // 1 = 3 for the second give a buffer of 5 RaycastHit entries.
        int maxCount = 0;
        var layerMask = LayerMask.GetMask("Default");
        // Casts a sphere of radius 1 from 10 units above the origin straight down for 20 units,
        // ending 10 units below the origin, against the Default layer only.
        cmdbuf[0] = new SpherecastCommand(
              Vector3.up * 10
            , 1
            , Vector3.down
            , 20
            , layerMask
        );
        maxCount += kMaxHitCount; // index の 0~1
        cmdbuf[1] = new SpherecastCommand(
              Vector3.up * 10
            , 1
            , Vector3.down
            , 20
            , layerMask
        );
        maxCount += (kMaxHitCount + 1); // index の 2~4
        var hitbuf = new NativeArray<RaycastHit>(maxCount, Allocator.Persistent);
        var h = SpherecastCommand.ScheduleBatch(cmdbuf, hitbuf, maxCount);
        h.Complete(); // ハンドルの戻り値で指定した計算が終わるまで待つ

        // hit した分だけ色々できる
        for (int i = 0; i < hitbuf.Length; i++) {
            _ = hitbuf[i].collider == null ? false : true;
        }

        // native な領域はちゃんと Dispose しないとネイティブクラッシュする事がある
        if (hitbuf.IsCreated) {
            hitbuf.Dispose();
        }
        if (cmdbuf.IsCreated) {
            cmdbuf.Dispose();
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    void _update(float deltaTime) {
    }
}
