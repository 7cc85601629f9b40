/*
 * Drives the in-game camera on each frame. Each CameraType has one IInGameCameraController that
 * computes a position, look-at point and up vector. The cartridge either takes the active
 * controller's pose or, during a switch, blends from a snapshot pose toward the requested
 * controller. The result then passes through optional wall correction, zoom and shake, and is
 * written to the transform and cached for readers and for the next switch's start pose. Requests
 * arrive as GameManager packets for shake, zoom, switch and distance. The shared update runs from
 * the fixed update while unpaused and from the normal update while paused.
 */
using System.Linq;
using App.Core;
using CriWare;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Triggers;
using DG.Tweening;
using Rensaren.Core;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using UniRx;
using UnityEngine;
using UnityEngine.AI;

namespace App
{
    [AddComponentMenu("App/Launcher/Cartridge/InGameCamera")]
    public class InGameCamera : LauncherCartridgeBase<InGameCamera>
    {
        /// <summary>
        /// カメラ切り替え時、マージしない設定にした際もマージタイムを0にしないよう1へ変更したのだが、
        /// 切り替える際のステートに応じて設定変更しているため、この値で比較するのはマズいと判断しマジックナンバーを決め打ちする。
        /// </summary>
        public const float      SwitchCamera_MergeParameterY_IgnoreIfNoStateChangeValue  = 1.0f;

        /// <summary>
        /// Wall correction runs only after StartWallCare sets this flag and the controllers
        /// involved report isWallCare.
        /// </summary>
        private bool m_bAllowWallCare = false;
        public float m_lerpLockTimer = 0.0f;

        /// <summary>
        /// カメラ切り替えにかける時間
        /// </summary>
        private float m_cameraSwitchDuration = 0.0f;
        // カメラ切り替えの経過時間
        private float m_cameraSwitchTimer = 0.0f;

        /// <summary>
        /// カメラタイプの数
        /// </summary>
        private const int CameraTypeCount = 11;

        /* カメラ振動 */
        private CameraShake m_cameraShake = new CameraShake();

        // カメラズーム
        private CameraZoom m_cameraZoom = new CameraZoom();

        /// <summary>
        /// カメラ壁補正
        /// </summary>
        private CameraWallCorrection    m_cameraWallCorrection = new CameraWallCorrection();

        /* シェイクの挙動 */
        public class CameraShake
        {
            /// <summary>
            /// Shake lasts m_maxTime seconds: full strength until m_dragTime, then a linear fade to
            /// zero over the final m_dragTimeLen. All of these start at zero, so update does
            /// nothing until start has been called.
            /// </summary>
            private float m_timer = 0.0f;
            private float m_maxTime = 0.0f;
            private float m_dragTime = 0.0f;
            private float m_dragTimeLen = 0.0f;
            private float m_xz = 0.0f;
            private float m_y = 0.0f;

            public void start(float frame, float dragFrame, float xz, float y)
            {
                // Frame counts become seconds by dividing by ConstSettings.UnitFrameRate. For
                // example, frame 30 and dragFrame 10 give full strength for 20 frames' worth of
                // time and a fade over the last 10.
                m_maxTime = frame / ConstSettings.UnitFrameRate;
                m_dragTimeLen = dragFrame / ConstSettings.UnitFrameRate;
                m_dragTime = m_maxTime - m_dragTimeLen;
                // Resetting the timer makes a new request replace any shake in progress rather
                // than add to it.
                m_timer = 0.0f;

                m_xz = xz;
                m_y = y;
            }

            public void update(float deltaTime,ref Vector3 pos,ref Vector3 at)
            {
                // Once the duration is over, pos and at are left untouched.
                if(m_timer >= m_maxTime)
                {
                    return;
                }

                float attenuation = 1.0f;
                if(m_timer >= m_dragTime )
                {
                    // Attenuation falls from 1 at m_dragTime to 0 at m_maxTime, and is 0.5 halfway
                    // through the fade.
                    attenuation = 1.0f - Mathf.Clamp01((m_timer - m_dragTime) / m_dragTimeLen);
                }

                // ゆらゆら
                float sinWave = Random.Range(-1.0f, 1.0f) * attenuation;
                // Fresh random values in -1..1 are drawn on every frame and scaled by the fade. x
                // and z use the same value, so the horizontal shake runs along the world x = z
                // diagonal.
                float sinWaveY = Random.Range(-1.0f, 1.0f) * attenuation;
                float cosWave = Random.Range(-1.0f, 1.0f);

                // シェイク量
                var shake = new Vector3(m_xz * sinWave,
                                        m_y * sinWaveY,
                                        m_xz * sinWave);

                // Adding the same offset to both the position and the look-at point moves the
                // camera without changing its view direction.
                pos = pos + shake;
                at = at + shake;

                // The timer advances after the offset is applied, so the first update shakes at
                // full strength.
                m_timer += deltaTime;
            }
        }

        /* ズームの挙動 */
        public class CameraZoom
        {
            /// <summary>
            /// m_t is zoom progress in 0..1. m_timer counts down the hold time, and once it goes
            /// negative the zoom returns.
            /// </summary>
            private float   m_timer     = 0.0f;
            private float   m_speed     = 0.0f;      // ズーム速度
            private float   m_t         = 0.0f;
            private float   m_atLength  = 0.0f;      // ズーム量

            public void start(float timer, float atLength ,float speed)
            {
                m_timer    = timer;
                m_atLength = atLength;
                m_speed    = speed;

                // 最低値保存
                if(m_speed < 0.01f)
                {
                    // The 0.01 floor keeps the zoom from stalling, but even at that speed full
                    // zoom takes 100 seconds.
                    m_speed = 0.01f;
                }

                // Progress restarts at zero, so a new request eases in from no offset.
                m_t = 0.0f;
            }

            /* 更新 */
            public void update(float deltaTime,ref Vector3  pos, in Vector3 at)
            {
                // ズーム状態は位置と注視点側で変わる
                Vector3     dir = (pos - at).normalized;                // 位置と注視点

                // ズーム時間が切れた際
                if (m_timer < 0.0f)
                {
                    // ズームを戻す
                    m_t -= deltaTime;
                }
                else
                {
                    // While the hold timer is non-negative, progress rises at m_speed per second.
                    // Afterwards it falls at 1 per second, so returning from full zoom takes one
                    // second whatever the speed; at speed 2, full zoom is reached after 0.5
                    // seconds.
                    m_t += deltaTime * m_speed;
                }
                m_t = Mathf.Clamp01(m_t);

                // ズーム更新
                float len = m_atLength * Mathf.Sin(Mathf.PI * 0.5f * m_t);

                // dir points from the look-at point to the camera, so subtracting moves the camera
                // toward the look-at point by atLength*sin(pi/2*m_t). At m_t 0.5 that is about
                // 0.71*atLength, and a negative atLength pushes the camera away instead.
                pos = pos - dir * len;

                // ズーム終了チェック
                m_timer -= deltaTime;
            }
        }

        /// <summary>
        /// カメラ壁補正
        /// </summary>
        public class CameraWallCorrection
        {
            /// <summary>
            /// Only colliders on the Pack_CameraRaycast layer bits block the camera.
            /// </summary>
            private readonly int kGroundLayerFlag = (int)ConstSettings.LayerBit.Pack_CameraRaycast;

            /// <summary>
            /// The sphere radius also serves as the minimum camera distance further down.
            /// </summary>
            private readonly float s_fSphereCastRadius = 0.05f;

            /// <summary>
            /// While recovering, the camera sits at m_fLastCollisionDistance. That value eases back
            /// out toward the free distance instead of jumping there.
            /// </summary>
            private bool m_bIsRecoveringFromCollision;                  // カメラが壁補正から復帰するための処理中か？
            private float m_fLastCollisionDistance;                     // 最後に衝突した距離

            public bool update(float _fDeltaTime, ref Vector3 _v3TargetPos, in Vector3 _v3At)
            {
                // The cast runs from the look-at point outward toward the desired camera position,
                // over exactly the desired distance.
                Vector3 v3CurrentDir = (_v3TargetPos - _v3At).normalized;           // カメラ位置と注視点から求めた方向
                float   fCurrentLength = (_v3TargetPos - _v3At).magnitude;          // カメラ位置と注視点から求めた離れた距離

                bool bIsHit;                                                        // 当たり判定を行い当たりが発見されたか
                float fHitLength = 0.0f;                                            // 当たり判定開始点から接触地点の距離
                bool bUpdateLastCollisionFlag = false;                              // 最後に衝突した距離を今回更新したか


                RayCast3D.HitInfo hit;
                // A positive hit count means something blocks the line of sight at hit.distance
                // from the look-at point.
                if (RayCast3D.SphereCast(out hit, 
                                         _v3At, 
                                         s_fSphereCastRadius, 
                                         v3CurrentDir, 
                                         fCurrentLength, 
                                         kGroundLayerFlag,
                                         0.0f,
                                         true) > 0)         // 球体を飛ばして当たり判定を行う
                {
                    fHitLength = hit.distance;

                    // A closer hit always pulls the camera in at once, while a farther or vanished
                    // hit is only approached gradually further down. For example, with a desired
                    // distance of 5 and a wall at 2, the camera sits at 2 on this frame.
                    if (!m_bIsRecoveringFromCollision || hit.distance < m_fLastCollisionDistance) // 復帰していない、又は発見した当たり判定の距離が復帰状態から当たり処理内で検知したものより短い
                    {
                        m_fLastCollisionDistance = fHitLength;

                        // 復帰フラグを有効にして、
                        m_bIsRecoveringFromCollision = true;        // カメラ壁補正から復帰する処理中か
                        bUpdateLastCollisionFlag = true;             // 最後に衝突した距離を更新したか
                    }

                    bIsHit = true;
                }
                else
                {
                    bIsHit = false;
                }

                // カメラ壁補正から復帰処理をしていた場合、復帰のため目標位置まで更新する
                float fNewDistance;
                if (m_bIsRecoveringFromCollision)
                {
                    if (!bUpdateLastCollisionFlag)
                    {
                        // When recovering without a new closer hit, the stored distance moves
                        // toward the nearer of the hit distance and the desired distance, at
                        // Constants.kCameraRecoverFromCollisionSpeed per second. With the wall
                        // gone, the camera therefore glides from 2 back to 5.
                        float fDestinationDistance = bIsHit ? Mathf.Min(fHitLength, fCurrentLength) : fCurrentLength;
                        m_fLastCollisionDistance = Mathf.MoveTowards(m_fLastCollisionDistance, fDestinationDistance, _fDeltaTime * Constants.kCameraRecoverFromCollisionSpeed);
                        // Within 0.01 of the desired distance, recovery ends and later frames use
                        // the desired distance directly.
                        if (MathUtils.ApproximatelyThreshold(m_fLastCollisionDistance, fCurrentLength, 0.01f))
                        {
                            m_bIsRecoveringFromCollision = false;
                        }
                    }

                    fNewDistance = m_fLastCollisionDistance;
                }
                // 前方に衝突が一切確認されていないので、判定は不要　
                else
                {
                    fNewDistance = fCurrentLength;
                }

                // カメラ位置と注視点が近すぎると計算方法が原因でエラーが発生するので値を調整
                if (fNewDistance < s_fSphereCastRadius)
                {
                    // Clamping to the radius keeps the camera at least 0.05 from the look-at
                    // point.
                    fNewDistance = s_fSphereCastRadius;
                }

                // 算出し方向とカメラと注視点から求めた距離で呼び出し元に反映する
                _v3TargetPos = (fNewDistance * v3CurrentDir) + _v3At;

                // Returns whether the cast hit on this frame, regardless of whether recovery is
                // still running.
                return bIsHit;
            }
        }

        #region カメラの位置、注視点、カメラアップベクトルを取得

        /* 座標変数群 */
        private Vector3 m_position = Vector3.zero;
        private Vector3 m_at = Vector3.one;
        private Vector3 m_up = Vector3.up;

        /// <summary>
        /// 位置の取得
        /// </summary>
        public Vector3 position
        {
            get { return m_position; }
            private set { m_position = value; }
        }
        /// <summary>
        /// 注視点情報の取得
        /// </summary>
        public Vector3 at
        {
            get { return m_at; }
            private set { m_at = value; }
        }
        /// <summary>
        /// アップベクトルの取得
        /// </summary>
        public Vector3 up
        {
            get { return m_up; }
            private set { m_up = value; }
        }
        #endregion

        /// <summary>
        /// カメラの切り替えタイプ(増えたら修正必要)
        /// </summary>
        public enum CameraType : int
        {
            /// <summary>
            /// These values double as indices into m_controllers, so this enum and that array must
            /// list cameras in the same order. None cannot be used as an index.
            /// </summary>
            DeadCamera = 0,             // 死亡した際のカメラ
            BattleCamera,               // バトル時のカメラ
            FreeCamera,                 // フリーカメラ(デバッグ用のバトル時カメラ)
            LockOnCamera,               // ロックオン時のカメラ
            BuddyActionACamera,         // Aバディ発動時のカメラ

            BuddyActionBCamera,         // Bバディ発動時のカメラ
            BuddyActionCCamera,         // Cバディ発動時のカメラ
            BuddyBActionHanging,        // Bバディ発動時(ハングキャンセル仕込み)のカメラ
            PostSpecialSkill,           // 必殺スキル発動時のカメラ

            KillBoss,                   // ボスを倒して終了時のカメラ

            DebugCamera,                // デバッグ用カメラ(カメラの移動にマウスを使用)
            
            None = -1                   // Noneは配列のリネームに対応できないため、ここだけ
        }

        /// <summary>
        /// None means no camera has been set up yet, and in that case ActiveCameraController
        /// returns null.
        /// </summary>
        private CameraType          m_activeCamera = CameraType.None;       // アクティブなカメラタイプ
        /// <summary>
        /// This is non-None only while a timed switch is blending; _update clears it when the blend
        /// completes.
        /// </summary>
        private CameraType          m_nextCamera = CameraType.None;         // 切り替えを行う次のカメラタイプ
        // カメラ切り替えの起点になったカメラを覚えておく
        private CameraType          m_preCamera = CameraType.None;

        /// <summary>
        /// カメラの切り替え
        /// </summary>
        private Vector3             m_cameraSwitchPosition = Vector3.zero;          // 切り替え開始位置
        /// <summary>
        /// Together with the position and up fields, this is the fixed start pose that a timed
        /// switch blends away from. RequestCameraSwitch captures it.
        /// </summary>
        private Vector3             m_cameraSwitchAt = Vector3.zero;                // 切り替え開始注視点
        private Vector3             m_cameraSwitchUp = Vector3.up;                  // 切り替え開始カメラアップベクトル

        /// <summary>
        /// カメラ各状態の挙動のための構造体
        /// </summary>
        private IInGameCameraController[] m_controllers = new IInGameCameraController[CameraTypeCount]{
            new InGameCameraControllerDead(),               // カメラ位置固定(カメラをアニメーションでの設定している)
            new InGameCameraControllerBattleMain(),         // バトルメインカメラ
            new InGameCameraControllerFree(),               // フリーカメラ(バトルメインカメラと類似)
            new InGameCameraControllerLockOn(),             // ロックオン時のカメラ
            new InGameCameraControllerBuddyAAction(),       // Aバディ動作時のカメラ(通常動作：敵が死ぬまで)
            new InGameCameraControllerBuddyBAction(),       // Bバディ動作時のカメラ(通常動作：敵が死ぬまで)
            new InGameCameraControllerBuddyCAction(),       // Cバディ動作時のカメラ(通常動作：敵が死ぬまで)
            new InGameCameraControllerBuddyBActionHanging(),// Bバディ動作時のカメラ(ハングキャンセル)
            new InGameCameraControllerPostSpecialSkill(),   // 必殺スキル時のカメラ
            new InGameCameraControllerKillBoss(),           // ボス討伐時のカメラ
            new InGameCameraControllerDebugCamera(),        // デバッグ時のカメラ
        };

        /* プロパティ */
        /// <summary>
        /// カメラ初期化
        /// </summary>
        /// <param name="position">カメラ位置</param>
        /// <param name="at">カメラの注視点</param>
        public void ResetCamera(Vector3 position, Vector3 at)
        {
            // Does nothing while no camera is active, which includes the time before _initialize
            // has run.
            IInGameCameraController controller = ActiveCameraController();
            if(controller != null)
            {
                controller.InitializeTransform(position, at);
            }
        }

        /// <summary>
        /// カメラ壁補正動作開始
        /// イベントが終わり次第、有効にすれば大丈夫。
        /// 関知しない!!
        /// </summary>
        public void StartWallCare()
        {
            m_bAllowWallCare = true;
        }

        /// <summary>
        /// カートリッジ登録
        /// </summary>
        public override void Register()
        {
            // カートリッジに対してイベント登録
            Entry(_firstTimeInitialize,                         // ファーストタイム
                  _initialize,                                  // イニシャライズ
                  null,                                         // ポストイニシャライズ
                  _updateFixed,                                 // 固定時の更新関数
                  null,                                         // 更新前
                  null,                                         // 更新後
                  null,                                         // 固定対応する遅延更新
                  _updateNormal,                                // 普通の更新
                  null                                          // 汎用延期更新
            );
        }

        /// <summary>
        /// ゲーム中カメラのファーストタイム初期化(カートリッジ機能登録)
        /// </summary>
        /// <param name="unit"></param>
        private void _firstTimeInitialize(UniRx.Unit unit)
        {
            // カメラの各動作を行う制御クラスの初期化
            foreach(IInGameCameraController iGameCamera in m_controllers)
            {
                // Every controller is initialized with this cartridge before the subscription
                // below can trigger a switch.
                iGameCamera.Initialize(this);
            }

            // ゲームマネージャー送信の使用とその操作
            GameManager.Instance.Reciver().Subscribe(packet =>
            {
                switch(packet.id)
                {
                    case DataTableMessage.ID.InGame_RequestCameraShake01:           // カメラシェイク要求
                        {
                            // Shake packets carry the frame count in argInt. In argVector3 they
                            // carry the fade frames (x), horizontal amplitude (y) and vertical
                            // amplitude (z).
                            int frame = packet.argInt;

                            float shakeDragX = packet.argVector3.x;
                            float shakeXZ = packet.argVector3.y;
                            float shakeY = packet.argVector3.z;

                            m_cameraShake.start(frame, shakeDragX, shakeXZ, shakeY);        // カメラシェイク
                        }
                        break;

                    case DataTableMessage.ID.InGame_RequestCameraZoom01:            // カメラズーム
                        {
                            // 戦闘中以外でいらない
                            if (activeCameraType != CameraType.BattleCamera) break;      // activeCameraType -> プロパティ

                            // Zoom packets pack hold time, zoom amount and speed into x, y and z.
                            // They are dropped unless the active type is BattleCamera, and a
                            // pending switch does not count toward that test.
                            float timer = packet.argVector3.x;
                            float atLength = packet.argVector3.y;
                            float speed = packet.argVector3.z;

                            m_cameraZoom.start(timer, atLength, speed);
                        }
                        break;

                    case DataTableMessage.ID.InGame_SwitchCamera:                   // カメラへの操作要求
                        {
                            // argInt is cast straight to CameraType, so it must be one of the
                            // defined non-None values to index m_controllers.
                            CameraType  requestCamera = (InGameCamera.CameraType)packet.argInt;

                            if (requestCamera == CameraType.KillBoss)
                            {
                                // 戦闘中、ロックオン時以外にボスペアカメラをリクエストされていたらおかしな動作になるので弾く
                                if (activeCameraType != CameraType.BattleCamera &&
                                    activeCameraType != CameraType.LockOnCamera)
                                {
                                    break;
                                }
                            }

                            Vector3 durationVec = packet.argVector3;
                            // 継続時間が１と同じならば切り替え動作は行わない。
                            // ただし、カメラの状態が違う場合は切り替えを行う
                            if(Mathf.Approximately(durationVec.y, SwitchCamera_MergeParameterY_IgnoreIfNoStateChangeValue) &&
                                    activeCameraType == requestCamera)
                            {
                                break;
                            }

                            // カメラの切り替わり時における位置のマージを行うか
                            bool nextCameraMerge = true;
                            // A negative z turns off merging the requested camera's start with the
                            // current pose. x is the blend duration, and zero or less switches
                            // instantly.
                            if (durationVec.z < 0.0f) { nextCameraMerge = false; }

                            RequestCameraSwitch(requestCamera,                              // リクエストするカメラ
                                                  durationVec.x,                            // カメラ切り替え時間
                                                  nextCameraMerge);                                  // リクエストするカメラと現在のカメラとして開始の地点（切り替え先）を混ぜるか
                        }
                        break;

                    case DataTableMessage.ID.InGame_SetCameraDistance:              // カメラ距離変更の要求
                        {
                            // カメラの距離変更に使う変数を受け取り、カメラ距離の変更を命令する
                            InGameCamera.CameraDistanceTransitionMethod Method = EnumUtils.IntCast<InGameCamera.CameraDistanceTransitionMethod>(packet.argInt);            // 移行方式
                            // argVector3.x is the new distance and y the interpolation time, which
                            // matches the layout that SendSetCameraDistancePacket builds.
                            TransitionCameraDistance(packet.argVector3.x, Method, packet.argVector3.y);
                        }
                        break;
                }
            }).AddTo(this.gameObject);
        }

        /// <summary>
        /// ゲーム中カメラの初期化
        /// </summary>
        /// <param name="fromPool"></param>
        private void _initialize(bool fromPool)
        {
            // カメラスイッチ要求。カメラ距離の指定でデフォルトのカメラ距離へ指定される
            RequestCameraSwitch(InGameCamera.CameraType.BattleCamera,                   // リクエストされるカメラタイプは戦闘状態
                                                  0.0f,                         // 切り替え時間
                                                  true);                               // リクエストするカメラと現在のカメラの開始地点でマージ

            // カメラ生成時に、カメラを追加するとセッター・ゲッターでエラー吐いて落ちるので遅延初期化させる
            AddDelayedCriAtomListener(GameFrame.appCancelToken).Forget();
        }

        /// <summary>
        /// カメラにCriAtomListenerを追加
        /// </summary>
        /// <param name="_cancellationToken"></param>
        /// <returns></returns>
        private async UniTaskVoid AddDelayedCriAtomListener(System.Threading.CancellationToken _cancellationToken)
        {
            // After the app-wide ready wait, a fixed 120-frame delay runs before the
            // CriAtomListener component is attached.
            await GameFrame.AllReadyWaitTask().WithCancellation(GameFrame.appCancelToken);

            await UniTask.DelayFrame(120, Cysharp.Threading.Tasks.PlayerLoopTiming.Update, default(System.Threading.CancellationToken));
            gameObject.AddComponent<CriAtomListener>();
        }

        /// <summary>
        /// _updateNormal
        /// ポーズ
        /// 特殊(カメラ停止機能使用時カメラだけ動く必要があるため常に動作する)
        /// </summary>
        /// <param name="deltaTime"></param>
        private void _updateNormal(float deltaTime)
        {
            // ポーズ中のみ有効
            if (!CartridgeBase<TimeKeeper>.Instance.isPause)
            {
                // Only one of _updateNormal and _updateFixed runs for a given pause state, so the
                // camera keeps moving while paused without being updated twice.
                return;
            }

            _update(deltaTime);
        }
        /// <summary>
        /// _updateFixed
        /// ポーズ中無効
        /// </summary>
        /// <param name="deltaTime"></param>
        private void _updateFixed(float deltaTime)
        {
            // ポーズ中は無効
            if (CartridgeBase<TimeKeeper>.Instance.isPause)
            {
                return;
            }

            _update(deltaTime);
        }
        /// <summary>
        /// On each call, the distance transition and lerp-lock timer advance first. The controller
        /// pose is then taken or blended, wall correction, zoom and shake are applied in that
        /// order, and the transform and cached pose are written. A zero delta, as when game time is
        /// stopped, is replaced by the unscaled frame time so that the timers still advance.
        /// Because shake is applied last, wall correction never damps it, and the cached pose
        /// includes zoom and shake.
        /// </summary>
        private void _update(float deltaTime)
        {
            // DeltaTimeが０なら普通の時間経過に補正
            if (deltaTime == 0.0f) { deltaTime = Time.unscaledDeltaTime; }

            // The distance eases from its value at request time to the target, using SmootherStep
            // of the timer's progress. When the timer stops, the distance is set exactly to the
            // target so no easing remainder is left.
            if (m_interpolateCameraDistanceTimer.Active)
            {
                // 距離変更時間の計測
                m_interpolateCameraDistanceTimer.DeltaTick(deltaTime);

                // 戦闘時のカメラ距離を入れ替え時間でカメラ距離離変更する
                m_fBattleCameraDistance = Mathf.Lerp(
                    m_fInterpolateCameraDistancePrevious,
                    m_fInterpolateCameraDistanceTarget,
                    MathUtils.SmootherStep(m_interpolateCameraDistanceTimer.Prop));

                // 距離変更時間計測中
                if (!m_interpolateCameraDistanceTimer.Active)
                {
                    // 指定した距離で指定した時間でカメラ距離を変更
                    m_fBattleCameraDistance = m_fInterpolateCameraDistanceTarget;
                }
            }

            /* カメラ位置情報を出力する変数 */
            Vector3 at = Vector3.one;
            Vector3 position = Vector3.zero;
            Vector3 up = Vector3.up;

            // 補間ロック時間の更新
            updateLerpLockTimer(deltaTime);

            // カメラ壁補正を行うかフラグ
            bool bIsApplyCameraWallCare = false;

            // カメラ切り替え作業中
            if (m_nextCamera != CameraType.None)
            {
                // The duration is above zero here because RequestCameraSwitch sets m_nextCamera
                // only for positive durations. The timer advances after t is computed, so the
                // first blended frame shows the pure start pose. With duration 0.5 and steps of
                // 0.1, t runs 0, 0.2, 0.4 and onward, and the switch completes around the sixth
                // frame.
                float t = Mathf.Clamp01(m_cameraSwitchTimer / m_cameraSwitchDuration);              // 切り替えを行っている際の割合を計算
                                                                                                    // リクエストされたカメラの更新
                var request = m_controllers[(int)m_nextCamera];
                // During a switch only the requested controller is updated; the previously active
                // controller is not advanced.
                request.Update(deltaTime);

                // リクエストされたカメラに移行している際の割合を計算
                float moveT = MathUtils.SmootherStep(t);

                // 開始地点からリクエストされたカメラへ補間
                at = Vector3.Lerp(m_cameraSwitchAt, request.at, moveT);
                // Each point blends from the fixed snapshot toward the requested controller's live
                // pose, so the target may still be moving during the blend.
                position = Vector3.Lerp(m_cameraSwitchPosition, request.position, moveT);
                up = Vector3.Lerp(m_cameraSwitchUp, request.up, moveT);

                // カメラ切り替え終了
                if (t >= 1.0f)
                {
                    // Once t reaches 1 the request becomes active, and from the next frame the
                    // normal branch runs it alone.
                    m_activeCamera = m_nextCamera;                  // 現在のカメラをリクエストカメラに変更
                    Debug.Log($"m_activeCamera set: {m_activeCamera}");
                    m_nextCamera = CameraType.None;                 // 次のカメラを無にする
                    Debug.Log($"m_nextCamera set: {m_nextCamera}");
                }

                // カメラ切り替え中に
                m_cameraSwitchTimer += deltaTime;                   // カメラ切り替え経過時間を更新
                // active is read after a possible promotion, so on the completing frame it is the
                // requested controller. On other frames, wall correction needs both cameras to
                // allow it.
                var active = m_controllers[(int)m_activeCamera];
                bIsApplyCameraWallCare = request.isWallCare && active.isWallCare;
            }

            // いつもの動作
            else
            {
                // 事前作成した、構造体からカメラ位置操作を引き出す。
                var active = m_controllers[(int)m_activeCamera];
                // Outside a switch, only the active controller updates, and its pose is used
                // unchanged.
                active.Update(deltaTime);                                       // カメラの動きを更新(連続)

                // 位置を投げ
                position = active.position;
                at = active.at;
                up = active.up;
                bIsApplyCameraWallCare = active.isWallCare;
            }

            if (bIsApplyCameraWallCare && m_bAllowWallCare)
            {
                // The correction only shortens or restores the distance along the same direction
                // and never moves the look-at point.
                m_cameraWallCorrection.update(deltaTime, ref position, at);     // カメラ壁補正を行う
            }

            // Zoom runs on every frame. Before any request, or after a zoom has returned to
            // progress 0, it adds no offset.
            m_cameraZoom.update(deltaTime, ref position, at);       // ズーム

            m_cameraShake.update(deltaTime, ref position, ref at);  // カメラの振動を行う

            // カメラ位置と注視点と現在の方向からカメラアップベクトルを求めて反映
            transform.position = position;
            transform.rotation = Quaternion.LookRotation((at - position), up);

            // 取得する際の位置にもカメラ位置情報を連携しておく
            this.position = position;
            // These cached values become the start pose of the next RequestCameraSwitch.
            // Interrupting a switch therefore starts the new blend from the pose last shown, not
            // from either controller.
            this.at = at;
            this.up = up;
        }

                               
        /// <summary>
        /// カメラの切り替え
        /// </summary>
        /// <param name="requestCamera">リクエストするカメラ</param>
        /// <param name="duration">切り替えにかける時間</param>
        /// <param name="nextCameraMerge">リクエストするカメラと現在のカメラとして開始の地点（切り替え先）を混ぜるか</param>
        private void RequestCameraSwitch(CameraType requestCamera, float duration, bool nextCameraMerge = true)
        {
            // 切り替え先ステータスが割り当てられていなかったら
            if (nextCameraType == CameraType.None)
            {
                // アクティブステータスを開始時のステータスとする
                m_preCamera = activeCameraType;
            }
            else
            {
                // 次のカメラ状態をカメラ切り替え開始地点にする
                m_preCamera = nextCameraType;
            }

            /* カメラ状態の構造体 */
            IInGameCameraController active = null;          // アクティブ状態の構造体
            // m_preCamera, set above, records the camera a switch departs from: the pending target
            // if a switch was already running, otherwise the active camera.
            IInGameCameraController next = null;            // 次の状態の構造体
            IInGameCameraController request = null;         // リクエストしたカメラの構造体

            // アクティブなカメラタイプが割り当てられていたら
            if (m_activeCamera != CameraType.None)
            {
                active = m_controllers[(int)m_activeCamera];
            }
            // 切り替え先のカメラタイプが割り当てられていたら、
            if (m_nextCamera != CameraType.None)
            {
                next = m_controllers[(int)m_nextCamera];
            }

            // リクエストしたカメラの構造体
            request = m_controllers[(int)requestCamera];

            // -1 でなければ（割り当てられていれば
            if (m_activeCamera != CameraType.None)
            {
                // カメラ切り替え開始地点の設定
                m_cameraSwitchPosition = position;          // カメラ位置を設定
                // With a camera active, the switch starts from the last output pose, which
                // includes that frame's zoom and shake.
                m_cameraSwitchAt = at;                      // 注視点を設定
                m_cameraSwitchUp = up;                      // アップベクトルを設定
            }
            else
            {
                // カメラ切り替えの開始地点を定義
                m_cameraSwitchPosition = Vector3.up * 1.5f + -Vector3.forward;                        // カメラ位置を設定
                // Before any camera is active, the start pose is fixed at 1.5 up and 1 back from
                // the origin, looking at a point 1 up.
                m_cameraSwitchAt = Vector3.up;                                                        // 注視点を設定
                m_cameraSwitchUp = Vector3.up;                                                        // アップベクトルを設定   
            }

            // 構造体の変数が設定されていればその構造体の状態を終わらせる
            if (active != null)
            {
                // カメラメインの終了
                active.Exit();
            }
            // Exit is called on both the active controller and an interrupted pending target. On
            // the active controller it runs even when that controller is the one requested, before
            // InitializeSwitch prepares it again; active is null when no camera was active yet.
            if (next != null)
            {
                // カメラ移動先の終了
                next.Exit();
            }

            // 終了時間が０以下なら
            if (duration <= 0.0f)
            {
                // リクエストするカメラと現在のカメラの開始地点でマージ
                request.InitializeSwitch(active, m_cameraSwitchPosition, m_cameraSwitchAt, nextCameraMerge);

                // 即座にアクティブカメラをリクエストしたカメラを割り当て、終時間を０に
                m_activeCamera = requestCamera;
                Debug.Log($"m_activeCamera set: {m_activeCamera}");
                m_nextCamera = CameraType.None;
                Debug.Log($"m_nextCamera set: {m_nextCamera}");
                // An instant switch leaves no pending camera, so _update never divides by this
                // zero duration.
                m_cameraSwitchDuration = 0.0f;
            }
            else
            {
                // リクエストするカメラと現在のカメラの開始地点でマージ
                request.InitializeSwitch(active, m_cameraSwitchPosition, m_cameraSwitchAt, nextCameraMerge);

                // 次のカメラをリクエストしたカメラ、そしてカメラ交換タイムをリセットする。
                m_nextCamera = requestCamera;
                Debug.Log($"m_nextCamera set: {m_nextCamera}");
                // A pending switch restarts the blend clock from zero. m_activeCamera stays the
                // old camera until _update promotes the request.
                m_cameraSwitchTimer = 0.0f;
                m_cameraSwitchDuration = duration;
            }
        }

        /// <summary>
        /// カメラの切り替え
        /// </summary>
        private void updateCameraSwitch()
        {

        }

        /// <summary>
        /// アクティブカメラの取得
        /// </summary>
        /// <returns></returns>
        public IInGameCameraController ActiveCameraController()
        {
            if(activeCameraType == CameraType.None) 
            {
                return null;
            }

            return m_controllers[(int)m_activeCamera];

        }

        /// <summary>
        /// カメラの切り替えがあるか判定
        /// </summary>
        public bool isCameraSwitching
        {
            get 
            {
                // True from a timed RequestCameraSwitch until the frame its blend reaches t = 1.
                // Instant switches never set it.
                if (nextCameraType != CameraType.None)
                {
                    return true;
                }

                return false;
            }
        }

        #region カメラを固定する時間

        public bool isLerpLock
        {
            get
            {
                // Locked while any time remains.
                if(m_lerpLockTimer <= 0.0f)
                {
                    return false;
                }

                return true;
            }
        }

        public void SetLerpLockTimer(float t)
        {
            m_lerpLockTimer = t;
        }

        void updateLerpLockTimer(float deltaTime)
        {
            m_lerpLockTimer -= deltaTime;
            // The clamp caps the lock at one second. For example, SetLerpLockTimer(3) followed by
            // an update with delta 0.1 gives 2.9, which is clamped to 1, and the lower bound keeps
            // the value from going negative.
            m_lerpLockTimer = Mathf.Clamp(m_lerpLockTimer, 0.0f, 1.0f);
        }
        #endregion
        #region アクティブカメラ
        public CameraType  activeCameraType
        {
            get
            {
                return m_activeCamera;
            }
        }
        #endregion

        #region リクエストカメラ
        public CameraType  nextCameraType
        {
            get
            {
                return m_nextCamera;
            }
        }
        #endregion
        #region 呼び出し元のカメラ
        /// <summary>
        /// Only RequestCameraSwitch updates this value.
        /// </summary>
        public CameraType preCameraType
        {
            get
            {
                return m_preCamera;
            }
        }

        #endregion

        //======================================================================
        /// <summary>
        /// 右スティックの水平・垂直ウエイトの値をゲット
        /// </summary>
        public static void OptionSettingRAxisWeight(out Vector2 rWeight)
        {
            // Copies the normalized horizontal and vertical camera sensitivities from the saved
            // options into x and y.
            OptionsData optionsData = CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData;           // この位置のみ、SaveOrganizerの使用を許可
            {
                // 水平方向のカメラ感度 
                rWeight.x = optionsData.CameraHorizontalStrengthNormalized;

                // 垂直方向のカメラ感度
                rWeight.y = optionsData.CameraVerticalStrengthNormalized;
            }
        }

        /// <summary>
        /// 右スティックの方向性込みの値を取得
        /// </summary>
        /// <param name="rAxis"></param>
        public static Vector2 OptionSettingConvertRAxis(Vector2 rAxis)
        {
            // Each axis sign is flipped independently according to the invert options. For
            // example, (0.3, -0.5) with only vertical inversion becomes (0.3, 0.5).
            OptionsData optionsData = CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData;

            {
                // 水平方向のカメラの向きを反転
                if (optionsData.IsCameraInvertedHorizontal)
                {
                    rAxis.x = -rAxis.x;
                }

                // 垂直方向のカメラの向きを反転
                if (optionsData.IsCameraInvertedVertical)
                {
                    rAxis.y = -rAxis.y;
                }
            }

            return rAxis;
        }

        /// <summary>
        /// コントローラースティックによる右軸移動を取得
        /// </summary>
        public static Vector2 RAxisStick()
        {
            // Returns zero until the GFCInput cartridge exists. Otherwise it returns the raw right
            // axis, with no inversion or sensitivity applied.
            if (CartridgeBase<GFCInput>.isInstancing == false) { return Vector2.zero; }

            return CartridgeBase<GFCInput>.Instance.Axis(GFCInput.AxisType.RightAxis);
        }

        /// <summary>
        /// マウスによる右軸移動を取得
        /// </summary>
        public static Vector2 RAxisMouse()
        {
            if (CartridgeBase<GFCInput>.isInstancing == false) { return Vector2.zero; }

            // マウスの位置
            Vector2 HV = GFCInput.MouseDelta();

            // The mouse delta is scaled by the saved trackball sensitivity; the stick value is
            // never scaled by it.
            float value = CartridgeBase<SaveDataOrganizer>.Instance.saveData.steamData.MouseTrackballSensitivityNormalized;

            return HV * value;
        }

        /// <summary>
        /// 右軸移動を取得
        /// </summary>
        /// <returns></returns>
        public static Vector2 RAxis()
        {
            if(CartridgeBase<GFCInput>.isInstancing == false) { return Vector2.zero; }

            Vector2 stickHV = CartridgeBase<GFCInput>.Instance.Axis(GFCInput.AxisType.RightAxis);
            Vector2 mouseHV = GFCInput.MouseDelta();

            float value = CartridgeBase<SaveDataOrganizer>.Instance.saveData.steamData.MouseTrackballSensitivityNormalized;

            // Stick input and scaled mouse input are summed. For example, stick (0.5, 0), mouse
            // delta (4, 2) and sensitivity 0.25 give (1.5, 0.5); option inversion and weights are
            // not applied here.
            return stickHV + (mouseHV * value);
        }

        //==========================================================
        // カメラの距離
        /// <summary>
        /// カメラの距離を取得
        /// </summary>
        public float BattleCameraDistance => m_fBattleCameraDistance;

        /// <summary>
        /// カメラ距離変更する
        /// </summary>
        /// <param name="_fNewValue">変更後のカメラ距離</param>
        /// <param name="_eMethod">変更方式</param>
        /// <param name="_fInterpolationDuration">カメラ距離変更にかける時間</param>
        private void TransitionCameraDistance(float _fNewValue, CameraDistanceTransitionMethod _eMethod, float _fInterpolationDuration = Constants.kCameraDistanceDefaultInterpolateDuration)
        {
            // 距離が0or0以下の場合はエラー
            if (_fNewValue <= 0)
            {
                // A zero or negative distance is rejected with an error, and the current distance
                // is left unchanged.
                Debug.LogError($"Unsuitable camera distance value: {_fNewValue}");
                return;
            }

            // 補間する方式
            if (_eMethod == CameraDistanceTransitionMethod.Interpolated)
            {
                // The start value is the current distance, so a request made during a running
                // transition continues from the point it has reached.
                m_fInterpolateCameraDistancePrevious = m_fBattleCameraDistance;         // 変更するカメラ距離を設定
                m_fInterpolateCameraDistanceTarget = _fNewValue;                        // 変更先のカメラ距離を設定
                // _update advances this timer and eases the distance for as long as the timer
                // reports Active.
                m_interpolateCameraDistanceTimer.ResetWithLimit(_fInterpolationDuration);   // カメラ距離変更の時間を設定して、強制更新する
            }
            // 補間しない方式
            else if (_eMethod== CameraDistanceTransitionMethod.Instant)
            {
                m_fBattleCameraDistance = _fNewValue;           // 指定したカメラ距離を直反映
            }
            // バグ
            else
            {
                Debug.LogError($"Unsupported _eMethod: {_eMethod}");
            }
        }
        /// <summary>
        /// カメラ距離変更をパケットで送信する関数。
        /// 任意のタイミングでカメラ距離を変更したい場合此方を使用する。
        /// </summary>
        /// <param name="_fNewDistance">変更したいカメラ距離</param>
        /// <param name="_fInterpolationDuration">補完先カメラ距離にかかる時間</param>
        public static void SendSetCameraDistancePacket(float _fNewDistance, float _fInterpolationDuration = 0.0f)
        {
            // Negative durations and durations at or near zero choose Instant; any other positive
            // duration chooses Interpolated. For example, (8, 0.5) sends Interpolated with vector
            // (8, 0.5, 0), which the InGame_SetCameraDistance handler unpacks into
            // TransitionCameraDistance.
            CameraDistanceTransitionMethod Method;                                                                              // カメラ切り替え方式
            //* 補間時間が-以下もしくは0なら
            if (_fInterpolationDuration < 0.0f || Mathf.Approximately(_fInterpolationDuration, 0.0f))
            {
                Method = CameraDistanceTransitionMethod.Instant;                                                                // 切り替え用の要素にInstantを突っ込む
            }
            //* 切り替え時間が0.0f以上ならば
            else
            {
                Method = CameraDistanceTransitionMethod.Interpolated;                                                           // 切り替え用のメソッドにInterpolatedを突っ込む
            }

            // TransitionCameraDistance is private, so outside callers reach it only through this
            // message.
            CartridgeBase<GameManager>
                .Instance
                .Send(
            new GameManagerMessage.Packet(
                DataTableMessage.ID.InGame_SetCameraDistance,                                                                   // 送りたいメッセージの要素
                 (int)Method,                                                                                                   // 切り替えのメソッドをintに切り替えて引数に渡す
                 new Vector3(_fNewDistance,                                                                                     // 切り替え先の距離を引数(V3)のｘに代入
                 _fInterpolationDuration,                                                                                       // 切り替え時間を引数(V3)のｙに代入
                 0.0f),                                                                                                         // 引数のz軸に代入
                 null, null));                                                                                                  // ActionとObjectは要らない
        }

        /// <summary>
        /// カメラ切り替え方式
        /// </summary>
        enum CameraDistanceTransitionMethod
        {
            /// <summary>
            /// Packets carry this enum's integer value in argInt, so reordering the entries changes
            /// what sent packets mean.
            /// </summary>
            Interpolated,                       // 補間して切り替え
            Instant,                            // 即時切り替え
        }
        /// <summary>
        /// 補間元・補間先カメラ距離
        /// </summary>
        float m_fInterpolateCameraDistancePrevious;          // 切り替え元のカメラ距離
        float m_fInterpolateCameraDistanceTarget;            // 切り替え先のカメラ距離
        /// <summary>
        /// カメラ距離の補間時間
        /// </summary>
        Timer m_interpolateCameraDistanceTimer = new Timer(Constants.kCameraDistanceDefaultInterpolateDuration, true); // 補完する時間を計測するタイマー

        /// <summary>
        /// 戦闘カメラのカメラ距離を保存して残す
        /// </summary>
        float m_fBattleCameraDistance = Constants.kCameraDefaultTargetDistance;                     // 戦闘カメラのカメラ距離
    }
}
