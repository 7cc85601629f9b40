/*
 * Holds the in-game camera behaviours. Each controller keeps a position, look-at point and up
 * vector exposed through IInGameCameraController, and recomputes them on each Update. It finds the
 * player and lock target through the WorldObjects cartridge, and keyframed cameras interpolate
 * CameraControllerAnimPack keys relative to the target's facing. Battle-based controllers read
 * settings from the InGameCamera given to Initialize, so Initialize must run before their first
 * Update. InitializeSwitch receives the outgoing camera's pose and a merge flag when a controller
 * becomes active. The mission event enum reuses camera type numbers, so an event's int can be cast
 * straight to a camera type.
 */
using App.ActorCartridge;
using App.Core;
using Rensaren.Core;
using Rensaren.GameFrame;
using UnityEngine;

namespace App
{
    /// <summary>
    /// ミッション中のカメライベント：InGame_SwitchCamera の argInt として送り、InGameCamera.CameraType として受け取る
    /// </summary>
    public static class MissionCameraController
    {
        /// <summary>
        /// Each member takes its number from a camera type, so casting an event to int and then to
        /// InGameCamera.CameraType gives the matching camera. Renumbering the camera types changes
        /// these values as well.
        /// </summary>
        public enum CameraEvent
        {
            /// <summary>
            /// 戦闘カメラに戻す
            /// </summary>
            RevertToBattle = (int)InGameCamera.CameraType.BattleCamera,
            /// <summary>
            /// バディ A のアクション（忍具）のカメラ
            /// </summary>
            RequestBuddyItem = (int)InGameCamera.CameraType.BuddyActionACamera,
            /// <summary>
            /// バディ B のアクションのカメラ
            /// </summary>
            RequestBuddyB = (int)InGameCamera.CameraType.BuddyActionBCamera,
            /// <summary>
            /// バディ C のアクションのカメラ
            /// </summary>
            RequestBuddyC = (int)InGameCamera.CameraType.BuddyActionCCamera,
            /// <summary>
            /// 必殺スキルのカメラ
            /// </summary>
            ReplaceSpSkill = (int)InGameCamera.CameraType.PostSpecialSkill,
        }
    }

    /// <summary>
    /// カメラアニメーションのキー：時間、注視対象の向きからの水平角度・垂直角度（度）、距離、注視点の高さ
    /// </summary>
    public readonly struct CameraControllerAnimPack
    {
        public readonly float time;
        public readonly float yaw;
        public readonly float pitch;
        public readonly float distance;
        public readonly float atHeight;

        public CameraControllerAnimPack(float time, float yaw, float pitch, float distance, float atHeight)
        {
            this.time = time;
            this.yaw = yaw;
            this.pitch = pitch;
            this.distance = distance;
            this.atHeight = atHeight;
        }

        /// <summary>
        /// キーの列を time で補間する（範囲外は端のキー）
        /// </summary>
        public static CameraControllerAnimPack Evaluate(CameraControllerAnimPack[] keys, float time)
        {
            // Keys must be non-empty and sorted by ascending time. Before the first key, the first
            // pose is returned unchanged.
            if (time <= keys[0].time)
            {
                return keys[0];
            }

            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    var a = keys[i - 1];
                    var b = keys[i];
                    // Fraction between the two bracketing keys. Example: keys at 0 s (yaw 0) and 2
                    // s (yaw 90), queried at 0.5 s, give t = 0.25 and yaw 22.5. Two keys at the
                    // same time give t = 1, so the later key wins.
                    float t = b.time > a.time ? Mathf.Clamp01((time - a.time) / (b.time - a.time)) : 1f;
                    // The result carries the queried time, not the time of either key.
                    return new CameraControllerAnimPack(time,
                        Mathf.Lerp(a.yaw, b.yaw, t),
                        Mathf.Lerp(a.pitch, b.pitch, t),
                        Mathf.Lerp(a.distance, b.distance, t),
                        Mathf.Lerp(a.atHeight, b.atHeight, t));
                }
            }

            // Past the last key the final pose is held, so an animation that runs long stops on
            // it.
            return keys[keys.Length - 1];
        }

        /// <summary>
        /// 注視対象の位置と向きからカメラの位置と注視点を出す
        /// </summary>
        public void Apply(Vector3 targetPosition, Quaternion targetRotation, out Vector3 position, out Vector3 at)
        {
            at = targetPosition + Vector3.up * atHeight;
            // Key angles are applied in the target's frame. With yaw 0 and pitch 0 the camera sits
            // distance units straight ahead of the target at atHeight, and yaw 90 moves it to the
            // target's right side.
            Quaternion rotation = targetRotation * Quaternion.Euler(pitch, yaw, 0f);
            // 注視対象の前（yaw 0）から注視点を見る
            position = at + rotation * Vector3.forward * distance;
        }
    }

    /// <summary>
    /// ゲーム中カメラの動作の共通部分：位置・注視点・アップを持ち、切り替え時の開始位置を受け取る
    /// </summary>
    public abstract class InGameCameraControllerBase : IInGameCameraController
    {
        /// <summary>
        /// Set only by Initialize and null until then. Subclasses that read camera settings in
        /// Update depend on it.
        /// </summary>
        protected InGameCamera camera { get; private set; }

        protected Vector3 m_position = Vector3.zero;
        /// <summary>
        /// Defaults to one unit ahead of the origin, so position and look-at differ before any
        /// transform is set.
        /// </summary>
        protected Vector3 m_at = Vector3.forward;
        protected Vector3 m_up = Vector3.up;

        public Vector3 position => m_position;
        public Vector3 at => m_at;
        public Vector3 up => m_up;
        /// <summary>
        /// True by default. The dead, animation and debug controllers override it to false.
        /// </summary>
        public virtual bool isWallCare => true;

        /// <summary>
        /// プレイヤー（いなければ null）
        /// </summary>
        protected static Actor player => CartridgeBase<WorldObjects>.isInstancing ? CartridgeBase<WorldObjects>.Instance.player : null;

        /// <summary>
        /// プレイヤーの注視点（足元から基本の高さ）
        /// </summary>
        protected static Vector3 PlayerAt(Actor actor)
        {
            // Adds the shared default height to the actor's feet position, so the follow cameras
            // all aim at the same body height.
            return actor.transform.position + Vector3.up * Constants.kCameraDefaultAtYOffset;
        }

        public virtual void Initialize(InGameCamera inGameCamera)
        {
            camera = inGameCamera;
        }

        public virtual void InitializeTransform(in Vector3 _position, in Vector3 _at)
        {
            m_position = _position;
            m_at = _at;
            m_up = Vector3.up;
        }

        /// <summary>
        /// Without merge the controller keeps whatever pose it held from its last use, or its
        /// defaults.
        /// </summary>
        public virtual void InitializeSwitch(IInGameCameraController activeCamera, in Vector3 init_position, in Vector3 init_at, bool nextCameraMerge)
        {
            // マージする場合は切り替え元の位置から始める
            if (nextCameraMerge)
            {
                InitializeTransform(init_position, init_at);
            }
        }

        public abstract void Update(float deltaTime);

        public virtual void Exit()
        {
        }
    }

    /// <summary>
    /// 死亡時のカメラ：切り替えた位置に止まり、プレイヤーを見続ける
    /// </summary>
    public class InGameCameraControllerDead : InGameCameraControllerBase
    {
        public override bool isWallCare => false;

        public override void InitializeSwitch(IInGameCameraController activeCamera, in Vector3 init_position, in Vector3 init_at, bool nextCameraMerge)
        {
            // Always starts from the outgoing camera's pose and ignores the merge flag. The view
            // stays where the switch happened and only the look-at point keeps tracking the
            // player.
            InitializeTransform(init_position, init_at);
        }

        public override void Update(float deltaTime)
        {
            var p = player;
            if (p != null)
            {
                m_at = PlayerAt(p);
            }
        }
    }

    /// <summary>
    /// 戦闘カメラ：プレイヤーの周りを右スティックで回り、戦闘カメラの距離で追いかける
    /// </summary>
    public class InGameCameraControllerBattleMain : InGameCameraControllerBase
    {
        /// <summary>
        /// Pitch range in degrees. Positive pitch raises the camera so it looks down on the player.
        /// </summary>
        protected const float kPitchMin = -30.0f;
        protected const float kPitchMax = 60.0f;
        protected const float kDefaultPitch = 15.0f;
        /// <summary>
        /// スティックを倒し切ったときの回転速度（度/秒）
        /// </summary>
        protected const float kRotateSpeed = 180.0f;
        /// <summary>
        /// 注視点が追いかける速さ
        /// </summary>
        protected const float kFollowSpeed = 10.0f;

        protected float m_yaw = 0.0f;
        protected float m_pitch = kDefaultPitch;

        /// <summary>
        /// 注視点を補間で追いかける
        /// </summary>
        protected virtual bool isFollowLerp => true;

        public override void InitializeTransform(in Vector3 _position, in Vector3 _at)
        {
            base.InitializeTransform(_position, _at);
            // Recomputes yaw and pitch from the new pose, so the next Update keeps the same view
            // direction instead of snapping back to old angles.
            SetAngleFromTransform();
        }

        public override void InitializeSwitch(IInGameCameraController activeCamera, in Vector3 init_position, in Vector3 init_at, bool nextCameraMerge)
        {
            // Angles come from the incoming pose even when merge is false, so in that case only
            // the view direction carries over.
            base.InitializeSwitch(activeCamera, init_position, init_at, nextCameraMerge);
            // 切り替え元の向きを引き継ぐ
            Vector3 dir = init_at - init_position;
            // Directions shorter than 0.01 are skipped because their angle is meaningless, and the
            // previous angles are kept.
            if (dir.sqrMagnitude > 0.0001f)
            {
                SetAngleFromDirection(dir);
            }
        }

        private void SetAngleFromTransform()
        {
            Vector3 dir = m_at - m_position;
            if (dir.sqrMagnitude > 0.0001f)
            {
                SetAngleFromDirection(dir);
            }
        }

        private void SetAngleFromDirection(Vector3 dir)
        {
            Vector3 flat = new Vector3(dir.x, 0.0f, dir.z);
            // Yaw is measured from +Z toward +X, so a direction of (1, 0, 1) gives 45 degrees.
            m_yaw = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
            // Pitch is the negated elevation: a direction of (0, -1, 1) gives 45, which looks
            // down. The result is clamped to the allowed range, so a pose from a steeper camera is
            // flattened.
            m_pitch = Mathf.Clamp(-Mathf.Atan2(dir.y, flat.magnitude) * Mathf.Rad2Deg, kPitchMin, kPitchMax);
        }

        protected virtual Vector2 InputAxis() => InGameCamera.RAxis();

        public override void Update(float deltaTime)
        {
            var p = player;
            if (p == null)
            {
                return;
            }

            Vector2 axis = InputAxis();
            // A fully tilted stick turns 180 degrees per second. Pushing the stick up lowers
            // pitch, so the camera drops and looks more upward.
            m_yaw += axis.x * kRotateSpeed * deltaTime;
            m_pitch = Mathf.Clamp(m_pitch - axis.y * kRotateSpeed * deltaTime, kPitchMin, kPitchMax);

            Vector3 targetAt = PlayerAt(p);
            if (isFollowLerp && !camera.isLerpLock)
            {
                // Moves a fraction of the remaining gap each frame. At 60 fps the factor is about
                // 0.17, and at 0.1 s or more it reaches 1 and snaps. The camera's lerp lock also
                // forces a snap.
                m_at = Vector3.Lerp(m_at, targetAt, Mathf.Clamp01(kFollowSpeed * deltaTime));
            }
            else
            {
                m_at = targetAt;
            }

            Quaternion rotation = Quaternion.Euler(m_pitch, m_yaw, 0.0f);
            // The camera sits behind the smoothed look-at point along the view direction, at the
            // distance the InGameCamera supplies.
            m_position = m_at - rotation * Vector3.forward * camera.BattleCameraDistance;
            m_up = Vector3.up;
        }
    }

    /// <summary>
    /// フリーカメラ：戦闘カメラと同じ動きで、注視点を補間しない
    /// </summary>
    public class InGameCameraControllerFree : InGameCameraControllerBattleMain
    {
        /// <summary>
        /// The only difference from the battle camera: the look-at point jumps straight to the
        /// player every frame.
        /// </summary>
        protected override bool isFollowLerp => false;
    }

    /// <summary>
    /// ロックオンカメラ：プレイヤーの後ろからロックオン対象を見る
    /// </summary>
    public class InGameCameraControllerLockOn : InGameCameraControllerBattleMain
    {
        public override void Update(float deltaTime)
        {
            var p = player;
            Actor target = CartridgeBase<WorldObjects>.isInstancing ? CartridgeBase<WorldObjects>.Instance.lockTarget : null;
            if (p == null || target == null)
            {
                // With no player or no lock target, this behaves exactly like the battle camera,
                // stick input included.
                base.Update(deltaTime);
                return;
            }

            Vector3 playerAt = PlayerAt(p);
            // Aims at the middle of the target's body, half its height above its origin.
            Vector3 targetAt = target.transform.position + Vector3.up * (target.bodyInformation.height * 0.5f);

            // 注視点はプレイヤーと対象の間
            Vector3 nextAt = Vector3.Lerp(playerAt, targetAt, 0.5f);
            m_at = Vector3.Lerp(m_at, nextAt, Mathf.Clamp01(kFollowSpeed * deltaTime));

            // プレイヤーから対象への向きの後ろに回る
            Vector3 toTarget = targetAt - playerAt;
            // Flattened so that only the horizontal direction sets yaw. Pitch is eased separately
            // below.
            toTarget.y = 0.0f;
            if (toTarget.sqrMagnitude > 0.0001f)
            {
                float yaw = Mathf.Atan2(toTarget.x, toTarget.z) * Mathf.Rad2Deg;
                // 近い回りで回す
                float delta = Mathf.Repeat(yaw - m_yaw + 180.0f, 360.0f) - 180.0f;
                m_yaw += delta * Mathf.Clamp01(kFollowSpeed * deltaTime);
            }
            m_pitch = Mathf.Lerp(m_pitch, kDefaultPitch, Mathf.Clamp01(kFollowSpeed * deltaTime));

            Quaternion rotation = Quaternion.Euler(m_pitch, m_yaw, 0.0f);
            // The offset is taken from the player, not from the midpoint. The camera stays behind
            // the player while its look-at point moves toward the target, and stick input has no
            // effect in this mode.
            m_position = playerAt - rotation * Vector3.forward * camera.BattleCameraDistance;
            m_up = Vector3.up;
        }
    }

    /// <summary>
    /// バディアクションのカメラ：プレイヤーの肩越しにプレイヤーの前方を見る
    /// </summary>
    public abstract class InGameCameraControllerBuddyActionBase : InGameCameraControllerBase
    {
        /// <summary>
        /// プレイヤーから見たカメラの位置（右、上、後ろ）
        /// </summary>
        protected abstract Vector3 cameraOffset { get; }

        /// <summary>
        /// プレイヤーの前方の注視距離
        /// </summary>
        protected virtual float lookDistance => 5.0f;

        /// <summary>
        /// Can be overridden to follow another actor; by default it is the player. With no actor,
        /// Update leaves the pose unchanged.
        /// </summary>
        protected virtual Actor followActor => player;

        public override void Update(float deltaTime)
        {
            var a = followActor;
            if (a == null)
            {
                return;
            }

            // Only the actor's heading is used, so tilting or rolling the actor does not tilt the
            // camera.
            Quaternion rotation = Quaternion.Euler(0.0f, a.transform.rotation.eulerAngles.y, 0.0f);
            Vector3 basePosition = PlayerAt(a);
            // The offset is in the actor's yawed frame. For example, (0.6, 0.4, -2) puts the
            // camera 0.6 to the right, 0.4 above the look height and 2 behind.
            m_position = basePosition + rotation * cameraOffset;
            m_at = basePosition + rotation * Vector3.forward * lookDistance;
            m_up = Vector3.up;
        }
    }

    /// <summary>
    /// バディ A のアクション（忍具を構える）
    /// </summary>
    public class InGameCameraControllerBuddyAAction : InGameCameraControllerBuddyActionBase
    {
        protected override Vector3 cameraOffset => new Vector3(0.6f, 0.4f, -2.0f);
        protected override float lookDistance => 10.0f;
    }

    /// <summary>
    /// バディ B のアクション（鉤縄で引き寄せる）
    /// </summary>
    public class InGameCameraControllerBuddyBAction : InGameCameraControllerBuddyActionBase
    {
        protected override Vector3 cameraOffset => new Vector3(0.8f, 0.6f, -3.0f);
    }

    /// <summary>
    /// バディ C のアクション（持ち上げて投げる）
    /// </summary>
    public class InGameCameraControllerBuddyCAction : InGameCameraControllerBuddyActionBase
    {
        protected override Vector3 cameraOffset => new Vector3(0.0f, 1.2f, -3.5f);
    }

    /// <summary>
    /// バディ B のアクション中にぶら下がったとき：高めの後ろから見下ろす
    /// </summary>
    public class InGameCameraControllerBuddyBActionHanging : InGameCameraControllerBuddyActionBase
    {
        protected override Vector3 cameraOffset => new Vector3(0.0f, 2.0f, -4.0f);
        protected override float lookDistance => 3.0f;
    }

    /// <summary>
    /// キーのアニメーションで注視対象を映すカメラ
    /// </summary>
    public abstract class InGameCameraControllerAnimation : InGameCameraControllerBase
    {
        private float m_time = 0.0f;

        public override bool isWallCare => false;

        protected abstract CameraControllerAnimPack[] keys { get; }

        protected virtual Actor target => player;

        public override void InitializeSwitch(IInGameCameraController activeCamera, in Vector3 init_position, in Vector3 init_at, bool nextCameraMerge)
        {
            base.InitializeSwitch(activeCamera, init_position, init_at, nextCameraMerge);
            // Each switch restarts the animation from its first key.
            m_time = 0.0f;
        }

        public override void Update(float deltaTime)
        {
            var t = target;
            if (t == null)
            {
                return;
            }

            var key = CameraControllerAnimPack.Evaluate(keys, m_time);
            // Only the target's heading orients the keys; its tilt is ignored.
            Quaternion rotation = Quaternion.Euler(0.0f, t.transform.rotation.eulerAngles.y, 0.0f);
            // Writes straight into the exposed position and look-at fields.
            key.Apply(t.transform.position, rotation, out m_position, out m_at);
            m_up = Vector3.up;

            // Time advances after evaluating, so the first frame after a switch shows the pose at
            // time zero.
            m_time += deltaTime;
        }
    }

    /// <summary>
    /// 必殺スキルの後：プレイヤーの正面から寄る
    /// </summary>
    public class InGameCameraControllerPostSpecialSkill : InGameCameraControllerAnimation
    {
        protected override CameraControllerAnimPack[] keys => Constants.kPostSpecialSkillCamaraAnimation;
    }

    /// <summary>
    /// ボス撃破：プレイヤーの斜め後ろの下から見上げる（左右はどちらか）
    /// </summary>
    public class InGameCameraControllerKillBoss : InGameCameraControllerAnimation
    {
        /// <summary>
        /// Starts with variant A until the first switch picks one.
        /// </summary>
        private CameraControllerAnimPack[] m_keys = Constants.kKillBossCamaraAnimationA;

        protected override CameraControllerAnimPack[] keys => m_keys;

        public override void InitializeSwitch(IInGameCameraController activeCamera, in Vector3 init_position, in Vector3 init_at, bool nextCameraMerge)
        {
            base.InitializeSwitch(activeCamera, init_position, init_at, nextCameraMerge);
            // Integer Random.Range excludes its upper bound, so 0 and 1 each pick one variant
            // about half the time. The choice is made after the base has reset the time.
            m_keys = Random.Range(0, 2) == 0 ? Constants.kKillBossCamaraAnimationA : Constants.kKillBossCamaraAnimationB;
        }
    }

    /// <summary>
    /// デバッグカメラ：マウスで向きを変え、右スティックで前後左右に動く
    /// </summary>
    public class InGameCameraControllerDebugCamera : InGameCameraControllerBase
    {
        private const float kMoveSpeed = 10.0f;
        private const float kRotateSpeed = 90.0f;

        private float m_yaw = 0.0f;
        private float m_pitch = 0.0f;

        /// <summary>
        /// デバッグメニューでデバッグカメラにしているか
        /// </summary>
        public static bool IsDebugCamera { get; set; } = false;

        public override bool isWallCare => false;

        /// <summary>
        /// Always takes the outgoing pose, whatever the merge flag. Angles are copied unclamped
        /// here and are clamped from the first Update on.
        /// </summary>
        public override void InitializeSwitch(IInGameCameraController activeCamera, in Vector3 init_position, in Vector3 init_at, bool nextCameraMerge)
        {
            InitializeTransform(init_position, init_at);
            Vector3 dir = init_at - init_position;
            if (dir.sqrMagnitude > 0.0001f)
            {
                m_yaw = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
                m_pitch = -Mathf.Atan2(dir.y, new Vector3(dir.x, 0.0f, dir.z).magnitude) * Mathf.Rad2Deg;
            }
        }

        public override void Update(float deltaTime)
        {
            Vector2 mouse = InGameCamera.RAxisMouse();
            m_yaw += mouse.x * kRotateSpeed * deltaTime;
            // Pitch stays just short of 90 degrees, so the view never points straight up or down,
            // where yaw would become ambiguous.
            m_pitch = Mathf.Clamp(m_pitch - mouse.y * kRotateSpeed * deltaTime, -89.0f, 89.0f);

            Quaternion rotation = Quaternion.Euler(m_pitch, m_yaw, 0.0f);
            Vector2 move = InGameCamera.RAxisStick();
            // Movement follows the full view rotation including pitch, so moving forward while
            // looking down also descends. Stick values scale a speed of 10 units per second.
            m_position += rotation * new Vector3(move.x, 0.0f, move.y) * (kMoveSpeed * deltaTime);
            // The look-at point is kept one unit ahead along the view.
            m_at = m_position + rotation * Vector3.forward;
            m_up = Vector3.up;
        }
    }
}
