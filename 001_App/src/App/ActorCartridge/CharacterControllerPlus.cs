/*
 * Drives a character's Rigidbody by setting its velocity each physics step. It also tracks
 * grounded, stable-ground, ascending and falling states. Update runs first: it keeps the previous
 * ground flags, folds the caller's vertical speed into the step velocity when the character is not
 * on stable ground, and registers work with CharacterControllerManager. The manager resolves
 * movement through UpdateCollisionInfo, the ground/wall setters, UpdateSlidingPlanes and the
 * moving-floor methods. Then UpdateAfter writes the resolved velocity to the Rigidbody, and
 * UpdateAfterPhysicsCalculation decides whether the character is falling. The collision info
 * object and the moving-floor record are reused across steps and changed in place.
 */
using System;
using App.Core;
using Rensaren.Core;
using Rensaren.GameFrame;
using SD.Anim;
using UnityEngine;
using static Rensaren.Core.RayCast3D;

namespace App.ActorCartridge
{
    /// <summary>
    /// キャラクターコントローラー
    /// Rigidbody を速度で動かし、接地・落下の状態を持つ。
    /// 押し出しと滑り（コライダー＆スライド）、接地判定、段差・坂の処理は CharacterControllerManager が
    /// 毎ステップまとめて行う（Update で仕事を登録し、結果は SetGroundCollisionInfo などで受け取る）。
    /// </summary>
    [Serializable]
    public class CharacterControllerPlus
    {
        /// <summary>
        /// 接地と壁の接触情報
        /// </summary>
        public class CharacterCollisionInfo
        {
            public bool groundCollision;
            public Vector3 groundContactPoint;
            public Vector3 groundContactNormal;
            /// <summary>
            /// 立てる地面の法線（端っこなら上面の法線）
            /// </summary>
            public Vector3 groundStableNormal;
            public float groundSlopeAngle;
            public Collider groundCollider;
            public Rigidbody groundRigidbody;

            public bool wallCollision;
            public Vector3 wallContactNormal;
            public Collider wallCollider;

            /// <summary>
            /// The normals reset to up, not zero, so code reading them after the ground is lost
            /// still gets a usable up direction.
            /// </summary>
            public void ResetGround(Vector3 up)
            {
                groundCollision = false;
                groundContactPoint = Vector3.zero;
                groundContactNormal = up;
                groundStableNormal = up;
                groundSlopeAngle = 0f;
                groundCollider = null;
                groundRigidbody = null;
            }

            public void ResetWall()
            {
                wallCollision = false;
                wallContactNormal = Vector3.zero;
                wallCollider = null;
            }
        }

        #region serialize
        /// <summary>
        /// 立てる坂の最大角度
        /// </summary>
        [SerializeField] private float m_slopeLimit = 55f;
        /// <summary>
        /// 乗り越えられる段差の高さ
        /// </summary>
        [SerializeField] private float m_stepOffset = 0.3f;
        /// <summary>
        /// 下り段差に吸い付く距離
        /// </summary>
        [SerializeField] private float m_stepDownDistance = 0.5f;
        /// <summary>
        /// 段差を上る補間（1 で即座）
        /// </summary>
        [SerializeField] private float m_stepUpSpeed = 1f;
        /// <summary>
        /// 段差を下りる補間（1 で即座）
        /// </summary>
        [SerializeField] private float m_stepDownSpeed = 1f;
        /// <summary>
        /// 動く床に体重をかける割合（0 でかけない）
        /// </summary>
        [SerializeField] private float m_weightRatio = 1f;
        #endregion

        /// <summary>
        /// 端っこの判定に使うレイの長さ
        /// </summary>
        private const float kEdgeProbeDistance = 0.05f;
        /// <summary>
        /// この角度以上の面の違いを端っことする
        /// </summary>
        private const float kEdgeMinAngle = 0.5f;
        /// <summary>
        /// 上昇とみなす上向きの速さ
        /// </summary>
        private const float kAscendingSpeed = 0.01f;

        private Actor m_actor;
        private Rigidbody m_rb;
        private Collider m_collider;
        private BodyInformation m_bodyInformation;

        /// <summary>
        /// This is the per-step velocity. Update adds the vertical speed to it, the manager
        /// replaces it with the resolved value, and UpdateAfter copies it into the Rigidbody.
        /// </summary>
        private Vector3 m_rbVelocity = Vector3.zero;
        private Vector3 m_verticalVelocity = Vector3.zero;
        private Vector3 m_inputVelocity = Vector3.zero;

        /// <summary>
        /// The was* flags are copied from the is* flags at the start of Update, before the manager
        /// refreshes them. Comparing the two pairs shows transitions within a step.
        /// </summary>
        private bool m_isGround = false;
        private bool m_wasGround = false;
        private bool m_isStableGround = false;
        private bool m_wasStableGround = false;
        private bool m_isFall = false;
        private bool m_isAscending = false;

        /// <summary>
        /// A single instance is mutated in place. Anyone holding this reference sees each step's
        /// updates.
        /// </summary>
        private CharacterCollisionInfo m_characterCollisionInfo = new CharacterCollisionInfo();
        /// <summary>
        /// Remembers the floor Rigidbody and its last position and rotation, so
        /// ProcessDynamicGround can carry the character along with the floor.
        /// </summary>
        private DynamicGround m_dynamicGround = new DynamicGround();

        private DataTableStageGroundType.ID m_stageGroundType = DataTableStageGroundType.ID.NONE;
        private Transform m_stageWaterTransform = null;

        /// <summary>
        /// 着地した（引数は着地時のローカル速度）
        /// </summary>
        public Action<Vector3> onGroundedStateEnter;

        /// <summary>
        /// 上昇中に天井に当たった
        /// </summary>
        public Action<CollisionInfo> onHeadHit;

        #region アクセサ
        public float slopeLimit => m_slopeLimit;
        public float stepOffset => m_stepOffset;
        public float stepDownDistance => m_stepDownDistance;
        public float stepUpSpeed => m_stepUpSpeed;
        public float stepDownSpeed => m_stepDownSpeed;

        public Actor actor => m_actor;
        public Rigidbody rb => m_rb;
        public Collider collider => m_collider;
        public BodyInformation bodyInformation => m_bodyInformation;

        public Vector3 rbPosition => m_rb.position;
        public Vector3 rbUp => m_rb.transform.up;
        public bool rbIsKinematic => m_rb.isKinematic;

        /// <summary>
        /// このステップで動かしたい速度（マネージャーが解決後の速度に書き換える）
        /// </summary>
        public Vector3 rbVelocity
        {
            get => m_rbVelocity;
            set => m_rbVelocity = value;
        }

        /// <summary>
        /// 重力による縦の速度（立てる地面にいる間はマネージャーがゼロにする）
        /// </summary>
        public Vector3 verticalVelocity
        {
            get => m_verticalVelocity;
            set => m_verticalVelocity = value;
        }

        /// <summary>
        /// 押し出し前に入力された速度
        /// </summary>
        public Vector3 inputVelocity
        {
            get => m_inputVelocity;
            set => m_inputVelocity = value;
        }

        /// <summary>
        /// Removes the part of the velocity along the body's up axis. For example, velocity
        /// (3,−2,0) with up (0,1,0) gives (3,0,0).
        /// </summary>
        public Vector3 horizontalVelocity => Vector3.ProjectOnPlane(m_rbVelocity, rbUp);

        public Vector3 localVelocity => m_rb.transform.InverseTransformDirection(m_rbVelocity);

        public bool isGround => m_isGround;
        public bool wasGround => m_wasGround;
        public bool isStableGround => m_isStableGround;
        public bool wasStableGround => m_wasStableGround;
        public bool isFall => m_isFall;
        public bool isAscending => m_isAscending;

        public CharacterCollisionInfo characterCollisionInfo => m_characterCollisionInfo;

        /// <summary>
        /// 立っている地面の地形タイプ（地面のコライダーの StepMaterial）
        /// </summary>
        public DataTableStageGroundType.ID stageGroundType => m_stageGroundType;
        public Transform stageWaterTransform => m_stageWaterTransform;
        #endregion

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(Actor actor, Rigidbody rigidbody, BodyInformation bodyInformation, Collider collider)
        {
            // This must run before Update. Until a Rigidbody is assigned, Update and
            // UpdateAfterPhysicsCalculation return immediately.
            m_actor = actor;
            m_rb = rigidbody;
            m_bodyInformation = bodyInformation;
            m_collider = collider;

            m_rbVelocity = Vector3.zero;
            m_verticalVelocity = Vector3.zero;
            m_inputVelocity = Vector3.zero;

            m_isGround = false;
            m_wasGround = false;
            m_isStableGround = false;
            m_wasStableGround = false;
            m_isFall = false;
            m_isAscending = false;

            m_characterCollisionInfo.ResetGround(Vector3.up);
            m_characterCollisionInfo.ResetWall();
            m_dynamicGround.Reset();

            m_stageGroundType = DataTableStageGroundType.ID.NONE;
            m_stageWaterTransform = null;
        }

        /// <summary>
        /// 物理計算前の更新：前の接地状態を残し、このステップの速度を決めてマネージャーに仕事を登録する
        /// </summary>
        public void Update(float deltaTime, in BodyInformation bodyInformation, bool gravityOff)
        {
            if (m_rb == null)
            {
                return;
            }

            m_bodyInformation = bodyInformation;

            // The previous ground state is saved before the manager overwrites the current one
            // during this step.
            m_wasGround = m_isGround;
            m_wasStableGround = m_isStableGround;

            // With gravity off, the supplied vertical speed is thrown away and not added to the
            // velocity.
            if (gravityOff)
            {
                m_verticalVelocity = Vector3.zero;
            }
            else if (!m_isStableGround)
            {
                // 立てる地面の上では縦の速度を足さない（坂で加速しないように）
                m_rbVelocity += m_verticalVelocity;
            }
            // The caller gives the running fall speed each step: it is used for that step, not kept.
            m_verticalVelocity = Vector3.zero;

            // 上向きに動くなら地面から離れる
            float upSpeed = Vector3.Dot(m_rbVelocity, rbUp);
            // Small upward drift is ignored. For example, an up speed of 0.005 is below 0.01 and
            // does not count as ascending.
            m_isAscending = upSpeed > kAscendingSpeed;

            // The second argument is true only when the character was grounded and is now moving
            // upward faster than kAscendingSpeed.
            CartridgeBase<CharacterControllerManager>.Instance.RegisterWork(this, m_isGround && m_isAscending);
        }

        /// <summary>
        /// マネージャーが位置を解決した後：解決した速度で Rigidbody を動かす
        /// </summary>
        public void UpdateAfter(float deltaTime)
        {
            // The resolved velocity goes straight to the Rigidbody, so the physics engine moves
            // the body by exactly that amount this step.
            m_rb.velocity = m_rbVelocity;

            float upSpeed = Vector3.Dot(m_rbVelocity, rbUp);
            // This is recomputed after resolution, so a grounded character never counts as
            // ascending.
            m_isAscending = !m_isGround && upSpeed > kAscendingSpeed;
        }

        /// <summary>
        /// 物理計算後：落下状態を決める
        /// </summary>
        public void UpdateAfterPhysicsCalculation()
        {
            if (m_rb == null)
            {
                return;
            }

            // A vertical speed of exactly zero in the air is not counted as falling. Only a
            // downward component sets isFall.
            m_isFall = !m_isGround && Vector3.Dot(m_rbVelocity, rbUp) < 0f;
        }

        /// <summary>
        /// 接地していない状態にする
        /// </summary>
        public void ForceNotGrounded()
        {
            m_isGround = false;
            m_isStableGround = false;
            // Falls back to world up when there is no Rigidbody, so the method can be called
            // before Initialize.
            m_characterCollisionInfo.ResetGround(m_rb != null ? rbUp : Vector3.up);
            m_stageGroundType = DataTableStageGroundType.ID.NONE;
            m_stageWaterTransform = null;
        }

        /// <summary>
        /// 接地情報をセット（当たっていなければ接地していない）
        /// </summary>
        public void SetGroundCollisionInfo(in CollisionInfo collisionInfo)
        {
            if (!collisionInfo.collision)
            {
                // A miss clears the ground flags, the ground info and the terrain type together.
                ForceNotGrounded();
                return;
            }

            Vector3 up = rbUp;
            float slopeAngle = collisionInfo.contactSlopeAngle;
            Vector3 stableNormal = collisionInfo.hitInfo.normal;

            // 立てる端っこは上面の法線で立つ
            if (IsAStableEdge(collisionInfo))
            {
                slopeAngle = collisionInfo.edgeUpperSlopeAngle;
                stableNormal = collisionInfo.edgeUpperNormal;
            }

            m_isGround = true;
            // Steep ground still counts as grounded but not stable. For example, on a 60° slope
            // Update keeps adding the vertical speed, so the character slides.
            m_isStableGround = slopeAngle <= m_slopeLimit;

            var info = m_characterCollisionInfo;
            info.groundCollision = true;
            info.groundContactPoint = collisionInfo.hitInfo.point;
            info.groundContactNormal = collisionInfo.hitInfo.normal;
            // On unstable ground the stable normal is replaced with up, so nothing aligns to the
            // steep face.
            info.groundStableNormal = m_isStableGround ? stableNormal : up;
            info.groundSlopeAngle = slopeAngle;
            info.groundCollider = collisionInfo.hitInfo.collider;
            info.groundRigidbody = collisionInfo.hitInfo.rigidbody;

            // 地形タイプは地面のコライダーの StepMaterial から
            StepMaterial stepMaterial = info.groundCollider != null ? info.groundCollider.GetComponent<StepMaterial>() : null;
            if (stepMaterial != null)
            {
                m_stageGroundType = stepMaterial.colliderStepMaterial;
                m_stageWaterTransform = stepMaterial.waterTransform;
            }
            else
            {
                m_stageGroundType = DataTableStageGroundType.ID.NONE;
                m_stageWaterTransform = null;
            }
        }

        /// <summary>
        /// 壁の接触情報をセット
        /// </summary>
        public void SetWallCollisionInfo(in CollisionInfo collisionInfo)
        {
            var info = m_characterCollisionInfo;
            // Only contacts steeper than slopeLimit count as walls. For example, a 90° face is a
            // wall, while a 30° floor hit clears the wall info.
            if (!collisionInfo.collision || collisionInfo.contactSlopeAngle <= m_slopeLimit)
            {
                info.ResetWall();
                return;
            }

            info.wallCollision = true;
            info.wallContactNormal = collisionInfo.hitInfo.normal;
            info.wallCollider = collisionInfo.hitInfo.collider;
        }

        /// <summary>
        /// キャストの結果から接触情報を作る
        /// displacement は当たった所から skinWidth 手前まで（キャストを手前に戻して始めたときは負にもなる）、
        /// 当たらなければキャストの長さから skinWidth を引いた分
        /// </summary>
        public void UpdateCollisionInfo(out CollisionInfo collisionInfo, Vector3 position, in HitInfo hitInfo, Vector3 castDisplacement, float skinWidth, LayerMask layerMask)
        {
            // A fresh struct is built each call, so the edge fields keep their defaults (not an
            // edge) unless UpdateEdgeInfo fills them.
            collisionInfo = new CollisionInfo();
            collisionInfo.hitInfo = hitInfo;

            Vector3 direction = castDisplacement.normalized;

            if (!hitInfo.isHit)
            {
                collisionInfo.collision = false;
                // The unblocked distance is kept skinWidth short. For example, a 1.0 cast with
                // skin 0.05 allows 0.95, and a cast shorter than the skin is clamped to 0.
                collisionInfo.displacement = direction * Mathf.Max(castDisplacement.magnitude - skinWidth, 0f);
                return;
            }

            Vector3 up = rbUp;

            collisionInfo.collision = true;
            // 始点で重なっている当たり（距離 0）は動かさない
            collisionInfo.displacement = hitInfo.distance > 0f ? direction * (hitInfo.distance - skinWidth) : Vector3.zero;
            // This is measured against the body's up axis: 0° for a flat floor, 90° for a vertical
            // wall, and 180° for a flat ceiling.
            collisionInfo.contactSlopeAngle = Vector3.Angle(up, hitInfo.normal);

            UpdateEdgeInfo(ref collisionInfo, up, layerMask);
        }

        /// <summary>
        /// 接触点が端っこ（段差の角）か調べる：接触点の上側と外側の面を別に取り、法線が違えば端っこ
        /// </summary>
        private void UpdateEdgeInfo(ref CollisionInfo collisionInfo, Vector3 up, LayerMask layerMask)
        {
            Vector3 point = collisionInfo.hitInfo.point;
            // The outward direction is the horizontal part of the contact normal, pointing away
            // from the surface.
            Vector3 outward = Vector3.ProjectOnPlane(collisionInfo.hitInfo.normal, up).normalized;

            // 真上を向いた面は端っこではない
            if (outward == Vector3.zero)
            {
                return;
            }

            // 上面：接触点の少し内側の上から下へ
            Vector3 upperOrigin = point + up * kEdgeProbeDistance - outward * kEdgeProbeDistance;
            // The ray starts 0.05 above and 0.05 inward from the contact and is 0.1 long, so it
            // only finds a top face within 0.05 of the contact height.
            RayCast3D.Raycast(out HitInfo upperHit, upperOrigin, -up * (kEdgeProbeDistance * 2f), layerMask);

            // 下面：接触点の少し下の外から内へ
            Vector3 lowerOrigin = point - up * kEdgeProbeDistance + outward * kEdgeProbeDistance;
            RayCast3D.Raycast(out HitInfo lowerHit, lowerOrigin, -outward * (kEdgeProbeDistance * 2f), layerMask);

            // If either face is missing, the contact is not treated as an edge, and isAnEdge stays
            // false.
            if (!upperHit.isHit || !lowerHit.isHit)
            {
                return;
            }

            collisionInfo.edgeUpperNormal = upperHit.normal;
            collisionInfo.edgeLowerNormal = lowerHit.normal;
            collisionInfo.edgeUpperSlopeAngle = Vector3.Angle(up, upperHit.normal);
            collisionInfo.edgeLowerSlopeAngle = Vector3.Angle(up, lowerHit.normal);
            collisionInfo.edgeAngle = Vector3.Angle(upperHit.normal, lowerHit.normal);

            // Faces that differ by more than half a degree count as separate faces.
            collisionInfo.isAnEdge = collisionInfo.edgeAngle > kEdgeMinAngle;
            // 上面に立てて下面が立てない端っこは段差
            collisionInfo.isAStep = collisionInfo.isAnEdge &&
                                    collisionInfo.edgeUpperSlopeAngle <= m_slopeLimit &&
                                    collisionInfo.edgeLowerSlopeAngle > m_slopeLimit;
        }

        /// <summary>
        /// 上面に立てる端っこか
        /// </summary>
        public bool IsAStableEdge(in CollisionInfo collisionInfo)
        {
            // This is the same test SetGroundCollisionInfo and UpdateSlidingPlanes use to decide
            // that a steep contact can be stood on.
            return collisionInfo.isAnEdge && collisionInfo.edgeUpperSlopeAngle <= m_slopeLimit;
        }

        /// <summary>
        /// 当たった面に沿って残りの移動量を曲げる
        /// 立てる面なら地面として面に沿わせ、立てない面（壁）なら地面との交線（2 枚目の壁なら壁同士の交線）に沿わせる
        /// </summary>
        public void UpdateSlidingPlanes(bool isDynamicGround, in CollisionInfo collisionInfo, ref Vector3 slidingPlaneNormal, ref Vector3 groundPlaneNormal, ref Vector3 displacement)
        {
            Vector3 normal = collisionInfo.hitInfo.normal;
            Vector3 up = rbUp;

            // With nothing left to move, the plane normals from earlier hits are also left
            // unchanged.
            if (displacement == Vector3.zero)
            {
                return;
            }

            // A contact is walkable if its own slope is within the limit, or if it is the corner
            // of a walkable top face.
            bool isStable = collisionInfo.contactSlopeAngle <= m_slopeLimit || IsAStableEdge(collisionInfo);

            if (isStable)
            {
                if (m_isGround || isDynamicGround)
                {
                    // 地面の上では移動の向きを保ったまま新しい地面に沿わせる
                    displacement = CustomUtilities.ProjectVectorOnPlane(displacement, normal, Vector3.Cross(displacement, up).normalized, true);
                }
                else
                {
                    // In the air the move is simply flattened onto the surface, which can shorten
                    // it.
                    displacement = Vector3.ProjectOnPlane(displacement, normal);
                }
                // The ground normal is recorded and the wall normal cleared, so a later wall hit
                // is deflected along the ground/wall line.
                groundPlaneNormal = normal;
                slidingPlaneNormal = Vector3.zero;
            }
            else
            {
                if (slidingPlaneNormal != Vector3.zero)
                {
                    // 2 枚の壁の間：交線に沿う
                    displacement = CustomUtilities.DeflectVector(displacement, slidingPlaneNormal, normal);
                }
                else if (m_isGround)
                {
                    // 地面と壁の交線に沿う
                    displacement = CustomUtilities.DeflectVector(displacement, groundPlaneNormal, normal);
                }
                else
                {
                    // 空中：壁を上に押し上げない面で滑る
                    Vector3 wallNormal = Vector3.ProjectOnPlane(normal, up).normalized;
                    // Using only the horizontal part keeps a sloped wall from lifting the
                    // character. A ceiling has no horizontal part, so its own normal is used
                    // instead.
                    displacement = Vector3.ProjectOnPlane(displacement, wallNormal != Vector3.zero ? wallNormal : normal);
                }
                // The wall normal is remembered, so a second wall hit in the same resolution is
                // deflected along the line where the two walls meet.
                slidingPlaneNormal = normal;
            }
        }

        /// <summary>
        /// 動く床に乗っているなら、前のステップからの床の移動と回転でこの位置が動く量を返す
        /// </summary>
        public Vector3 ProcessDynamicGround(in Vector3 position, float deltaTime)
        {
            // This returns zero unless UpdateDynamicGround has recorded a floor Rigidbody.
            if (!m_dynamicGround.isActive || m_dynamicGround.rigidbody == null)
            {
                return Vector3.zero;
            }

            Rigidbody ground = m_dynamicGround.rigidbody;
            // This is the floor's rotation since it was last recorded: current rotation times the
            // inverse of the previous one.
            Quaternion deltaRotation = ground.rotation * Quaternion.Inverse(m_dynamicGround.prevRotation);

            // 床の前の位置から見た自分の位置を、床の回転分回して床の今の位置に置く
            Vector3 localFromGround = position - m_dynamicGround.prevPosition;
            // For example, with the floor previously at the origin, the character at (2,0,0), and
            // the floor now at (0,0,1) after a 90° yaw, the new position is (0,0,−1) and the
            // returned offset is (−2,0,−1).
            Vector3 newPosition = ground.position + deltaRotation * localFromGround;

            // 床の縦回り（Y 軸）の回転だけ向きにも乗せる
            float yaw = deltaRotation.eulerAngles.y;
            if (yaw != 0f)
            {
                m_rb.transform.rotation = Quaternion.Euler(0f, yaw, 0f) * m_rb.transform.rotation;
            }

            return newPosition - position;
        }

        /// <summary>
        /// 乗っている床を覚え直す（床の今の位置と回転は次のステップの差分に使う）
        /// </summary>
        public void UpdateDynamicGround()
        {
            // Moving floors are only followed while grounded. In the air the record is reset, so
            // landing again starts a new baseline.
            Rigidbody groundRigidbody = m_isGround ? m_characterCollisionInfo.groundRigidbody : null;
            if (groundRigidbody == null)
            {
                m_dynamicGround.Reset();
                return;
            }

            m_dynamicGround.Update(groundRigidbody);
        }

        /// <summary>
        /// 乗っている物理で動く床に体重をかける（接触点は回転をかけないので使わない）
        /// </summary>
        public void ApplyWeight(Vector3 contactPoint)
        {
            Rigidbody ground = m_characterCollisionInfo.groundRigidbody;
            // There is nothing to push when there is no floor Rigidbody, the floor is kinematic,
            // or the weight ratio is zero or less.
            if (ground == null || ground.isKinematic || m_weightRatio <= 0f)
            {
                return;
            }

            // For example, mass 60, ratio 1 and gravity (0,−9.81,0) push the floor with
            // (0,−588.6,0) on each call.
            ground.AddForce(Physics.gravity * (m_bodyInformation.mass * m_weightRatio));
        }
    }
}
