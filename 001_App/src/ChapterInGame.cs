/*
 * On first-time initialization, starts a task that ties mission removal to scene changes and
 * initializes the mission. It then waits until every GameFrame part reports ready and places the
 * in-game camera behind the player. The scene-change subscription is bound to this object's
 * lifetime through AddTo.
 */
using UnityEngine;
using Cysharp.Threading.Tasks;
using UniRx;
using System;
using System.Threading;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using App;
using App.ActorCartridge;
using App.Core;

/// <summary>
/// ゲーム初期処理
/// </summary>
class ChapterInGame : LauncherCartridgeBase<ChapterInGame>
{
    public override void Register()
    {
        Entry(_firstTimeInitialize);
    }

    void _firstTimeInitialize(Unit a)
    {
        StartingTask(GameFrame.appCancelToken).Forget();
    }

    async UniTaskVoid StartingTask(CancellationToken token)
    {
        // Subscribed before any await, so a scene change during mission setup still reaches
        // OnInGameRemove; AddTo disposes the subscription when this GameObject is destroyed.
        SceneOrganizer.Instance.onSceneChange.Subscribe(OnInGameRemove).AddTo(this.gameObject);

        await MissionInitialize(token);
        await GameFrame.AllReadyWaitTask().WithCancellation(GameFrame.appCancelToken);

        await UniTask.DelayFrame(0, PlayerLoopTiming.Update, CancellationToken.None);

        // ミッションのアクターがそろったらカメラを置く
        CameraInitialize();
    }

    void CameraInitialize()
    {
        Actor cameraActor = WorldObjects.Instance.camera;
        Actor player = WorldObjects.Instance.player;

        // If the camera actor, the player or the InGameCamera component is missing, placement is
        // skipped without any message.
        if (cameraActor != null)
        {
            if (player != null)
            {
                // カメラをプレイヤーの後ろから戦闘カメラの距離で見る位置に置く
                InGameCamera inGameCamera = cameraActor.GetComponent<InGameCamera>();
                if (inGameCamera != null)
                {
                    Vector3 at = player.transform.position + Vector3.up * Constants.kCameraDefaultAtYOffset;
                    // The camera sits on the player's back side at the battle camera distance,
                    // looking at a point raised above the player. Example: player at the origin
                    // facing +Z, a Y offset of 1.5 and a distance of 4 give at (0,1.5,0) and
                    // position (0,1.5,-4).
                    Vector3 position = at - player.transform.forward * inGameCamera.BattleCameraDistance;
                    inGameCamera.ResetCamera(position, at);
                }
            }
        }
    }

    async UniTask MissionInitialize(CancellationToken token)
    {
        await Mission.mission.MissionInitialize();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    void OnInGameRemove(Unit obj)
    {
        Mission.mission.MissionRemove();
    }
}
