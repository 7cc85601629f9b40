/*
 * Simulates trailing secondary motion for chains of transforms hanging under each root bone, using
 * a Verlet step per bone with springs, drag, wind, gravity, inertia from root movement, and sphere
 * and capsule collisions. Start walks each root's hierarchy, or copies prebuilt lists, into one
 * persistent NativeArray of Bone per root, and stores raw pointers and sizes so a Burst parallel
 * job can process each root's chain by index. Each LateUpdate first completes the job scheduled on
 * the previous frame and copies its rotations onto the transforms. It then builds per-root forces
 * and collider snapshots and schedules the next job, so what is shown always lags the simulation
 * by one frame. Reset, collider changes, ForceStop and OnDestroy call JobComplete before touching
 * the native memory the job reads or writes. After Reset, or at start when m_waitSec is positive,
 * forces are zeroed and bones use stiffness 100 and drag 0 until the wait runs out.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Jobs;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Burst;
using Unity.Mathematics;

/// <summary>
/// PhysicsBone
/// </summary>
[DefaultExecutionOrder(1000)]
public class PhysicsBone : MonoBehaviour
{
    #region 保持データ
    /// <summary>
    /// Per-bone state lives in native memory and the job edits it in place through a raw pointer.
    /// It is serializable so SerializeBonePack can hold prebuilt copies.
    /// </summary>
    [System.Serializable]
    public struct Bone
    {
        /// <summary>
        /// Anchor point computed by the job as the parent position plus the rotated, scaled
        /// localPosition. It becomes the parent position for the next bone in the same chain.
        /// </summary>
        public float3 globalPosition;                   //計算途中＆計算結果一時キャッシュ_ワールド位置
        /// <summary>
        /// LateUpdate copies this onto the transform once the job completes. It is also the parent
        /// rotation used for the next bone.
        /// </summary>
        public quaternion globalRotation;               //計算途中＆計算結果一時キャッシュ_ワールド回転

        /// <summary>
        /// Captured once when the bone is created and never re-read from the transform. Any later
        /// change to the transform's local position has no effect on the simulation.
        /// </summary>
        public float3 localPosition;                    //計算前_ローカル位置
        public quaternion localRotation;                //計算前_ローカル回転

        /// <summary>
        /// Starts in world space, as set by the constructor and by Reset. After each job step it
        /// holds the tip as an offset from the root transform's position, which is the same frame
        /// the colliders are shifted into.
        /// </summary>
        public float3 currTipPos;                       //計算途中_ボーンの尻尾
        /// <summary>
        /// The job stores the pre-step tip here, so currTipPos minus prevTipPos is the per-step
        /// velocity.
        /// </summary>
        public float3 prevTipPos;                       //1フレーム前のボーンの尻尾
        /// <summary>
        /// Unit direction from this bone toward its tip, in the bone's own local space. Rotating it
        /// by the anchor rotation gives the rest direction.
        /// </summary>
        public float3 boneAxis;                         //ボーンの向き（子供のボーンの方向）
        public float boneLength;                        //ボーンの長さ

        public float radius;                            //当たり判定半径
        public float stiffness;                         //硬さ
        public float drag;                              //ボーン減衰率
        /// <summary>
        /// The job only applies a limit when this is greater than zero. rotLimit -1 gives a
        /// negative tangent and 0 gives 0, so both leave the bone unlimited.
        /// </summary>
        public float rotMaxTan;                         //ボーンの回転限界タンジェント値

        /// <summary>
        /// Both tip fields start at the child position, so the first step has zero velocity.
        /// </summary>
        public Bone(Vector3 globalPosition, Quaternion globalRotation, Vector3 localPosition, Quaternion localRotation, Vector3 childPosition, Vector3 boneAxis, float boneLength, float radius, float stiffness, float drag, float rotMaxTan)
        {
            this.globalPosition = globalPosition;
            this.globalRotation = globalRotation;
            this.localPosition = localPosition;
            this.localRotation = localRotation;
            currTipPos = childPosition;
            prevTipPos = childPosition;
            this.boneAxis = boneAxis;
            this.boneLength = boneLength;
            this.radius = radius;
            this.stiffness = stiffness;
            this.drag = drag;
            this.rotMaxTan = rotMaxTan;
        }

        /// <summary>
        /// Overwrites only the tuning values and leaves the positions and tip history alone.
        /// </summary>
        public void SetBoneParam(float radius, float stiffness, float drag, float rotMaxTan)
        {
            this.radius = radius;
            this.stiffness = stiffness;
            this.drag = drag;
            this.rotMaxTan = rotMaxTan;
        }
    }

    /// <summary>
    /// Snapshot of a sphere collider, copied each LateUpdate so the job never touches managed
    /// objects. A radius of negative infinity makes the radius sum negative, so that slot never
    /// registers a hit.
    /// </summary>
    private struct BoneCollider
    {
        public float radius;                            //コライダーの半径
        public float3 position;                         //コライダーの座標
    }

    /// <summary>
    /// Snapshot of a capsule collider. The capsule's axis is its local up direction, rotated by the
    /// rotation field.
    /// </summary>
    private struct BoneColliderCapsule
    {
        public float radius;                            //コライダーの半径
        public float height;                            //コライダーの長さ
        public float3 position;                         //コライダーの座標
        public quaternion rotation;                     //コライダーの方向
    }

    /// <summary>
    /// One array per root. Element j simulates transform m_childBones[i][j] and uses
    /// m_childBones[i][j + 1] as its tip.
    /// </summary>
    private NativeArray<Bone>[] m_bones;                //ボーン

    [SerializeField] private Transform[] m_rootBones;   //親の配列（キャラクターごとに異なる可能性があるので配列）
    private int m_rootLength;                           //親ボーンの数
    /// <summary>
    /// Written only by the rotLimit setter, which Start calls so that this matches the serialized
    /// m_rotLimit.
    /// </summary>
    private float m_rotMaxTan;                          //ボーンの回転限界タンジェント値
    [SerializeField] private bool m_wind = false;       //風による影響を受けるか（個別）
    /// <summary>
    /// While false, LateUpdate zeroes every external force, and bones keep their reset stiffness
    /// and drag.
    /// </summary>
    private bool m_waitEnd = false;                     //リセット後の待ち時間終了
    private const float WAIT_SEC = 0.1f;                //リセット後の待ち時間
    private const float RESET_STIFFNESS = 100f;         //リセット時の硬さ
    private const float RESET_DRAG = 0f;                //リセット時の減衰率
    /// <summary>
    /// LateUpdate divides deltaTime by this value to scale forces. A deltaTime of 0.0333 gives a
    /// rate of 1, and a deltaTime of 0.0167 gives about 0.5.
    /// </summary>
    private const float EXTERNAL_FORCE_CORRECT = 0.0333f; //外力を60fpsのときと同じくらいに調整する
    /// <summary>
    /// LateUpdate counts this down. A serialized value above zero makes the simulation start inside
    /// the wait window.
    /// </summary>
    [SerializeField] private float m_waitSec = 0.1f;    //リセット後の残り待ち時間

    private Transform m_transform;                      //ルートトランスフォーム
    private Vector3 m_startLocalPosition;               //開始時のローカル位置
    private Vector3 m_currPosition;                     //現在の位置
    private Vector3 m_prevPosition;                     //1フレーム前の位置
    /// <summary>
    /// Transforms in GetComponentsInChildren order, or the serialized list. Each root's list has
    /// one more entry than its bone array.
    /// </summary>
    private Transform[][] m_childBones;                 //親ボーンごとの子ボーン

    /// <summary>
    /// Raw address of each root's bone array, which lets one parallel index write a variable number
    /// of bones. It is valid only while the matching m_bones entry is alive and not reallocated.
    /// </summary>
    private NativeArray<System.IntPtr> m_bonesPtr;      //親ボーンの数分あるボーンのポインタ
    /// <summary>
    /// Stays zero for roots that were null at creation. LateUpdate skips those roots and the job
    /// loops zero times for them.
    /// </summary>
    private NativeArray<int> m_boneSize;                //親ボーンの数分あるボーンの配列数
    /// <summary>
    /// Per-root inputs to the job, rewritten in LateUpdate just before scheduling.
    /// </summary>
    private NativeArray<float3> m_externalForce;        //外力
    private NativeArray<float3> m_parentPosition;       //親の位置
    private NativeArray<quaternion> m_parentRotation;   //親の回転
    private NativeArray<float3> m_parentScale;          //親のスケール
    private NativeArray<BoneCollider> m_boneColliders;                  //球コライダー
    private NativeArray<BoneColliderCapsule> m_boneCapsuleColliders;    //カプセルコライダー
    #endregion

    #region 各種パラメータ
    /// <summary>
    /// When this list is non-empty, Start copies bones from it instead of walking the hierarchy.
    /// Entry i must line up with m_rootBones[i].
    /// </summary>
    [SerializeField] List<SerializeBonePack> m_serializeBones = new List<SerializeBonePack>(); //デバッグ用

    //Bone
    [Range(0.01f, 0.1f)]
    [SerializeField] private float m_radius = 0.02f;              //ボーンの半径
    /// <summary>
    /// Each curve is evaluated at j / boneCount, starting at 0 for the bone nearest the root. The
    /// default radius curve keeps the radius constant along the chain.
    /// </summary>
    [SerializeField] private AnimationCurve m_radiusCurve = UnityEngine.AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f); //ボーンの半径（カーブでさらに減衰可能）
    [Range(0.01f, 5.0f)]
    [SerializeField] private float m_stiffness = 1f;              //ボーンの硬さ
    /// <summary>
    /// The default falls linearly from 0.9 to 0.5. For a 4-bone chain the rates are 0, 0.25, 0.5
    /// and 0.75, so with m_stiffness 1 the bones get 0.9, 0.8, 0.7 and 0.6.
    /// </summary>
    [SerializeField] private AnimationCurve m_stiffnessCurve = UnityEngine.AnimationCurve.Linear(0.0f, 0.9f, 1.0f, 0.5f); //ボーンの硬さ（カーブでさらに減衰可能）
    [Range(0f, 1f)]
    [SerializeField] private float m_drag = 0.5f;                 //ボーンの減衰率
    [SerializeField] private AnimationCurve m_dragCurve  = UnityEngine.AnimationCurve.Linear(0.0f, 0.9f, 1.0f, 0.5f); //ボーンの減衰率（カーブでさらに減衰可能）

    //Bone Param
    [Range(-0.0001f, -0.01f)]
    [SerializeField] private float m_gravity = -0.0001f;            //上向きの移動に対して抵抗する力
    [Range(0f, 10f)]
    [SerializeField] private float m_forceLimit = 10f;              //上方向の力の制限
    [Range(-1f, 89f)]
    [SerializeField] private float m_rotLimit = -1f;                //回転制限
    /// <summary>
    /// Scaled by m_windPower and by Perlin noise over time only when m_wind is true. m_windSpeed
    /// sets how fast the noise is sampled.
    /// </summary>
    [SerializeField] private Vector3 m_windDirection = Vector3.back;//風向き
    [Range(0.01f, 0.1f)]
    [SerializeField] private float m_windPower = 0.01f;             //風力
    [Range(0.1f, 10f)]
    [SerializeField] private float m_windSpeed = 1f;                //風速
    #endregion

    public Transform[] rootBones
    {
        get { return m_rootBones; }
        set { m_rootBones = value; }
    }

    public float radius
    {
        get { return m_radius; }
        set { m_radius = value; }
    }

    /// <summary>
    /// Like drag and forceLimit, this setter clamps to the inspector range, while the radius setter
    /// does not clamp. Bones only pick up new stiffness and drag values when they are recomputed,
    /// which happens once the post-reset wait ends.
    /// </summary>
    public float stiffness
    {
        get { return m_stiffness; }
        set { m_stiffness = math.clamp(value, 0.01f, 5f); }
    }

    public float drag
    {
        get { return m_drag; }
        set { m_drag = math.clamp(value, 0f, 1f); }
    }

    public float forceLimit
    {
        get { return m_forceLimit; }
        set { m_forceLimit = math.clamp(value, 0f, 10f); }
    }

    /// <summary>
    /// Bones keep the rotMaxTan copied when they were created. Changing the limit here only reaches
    /// bones built afterwards.
    /// </summary>
    public float rotLimit
    {
        get { return m_rotLimit; }
        set
        {
            m_rotLimit = math.clamp(value, -1f, 89f);
            m_rotMaxTan = Mathf.Tan(m_rotLimit * Mathf.Deg2Rad);
        }
    }

    private bool m_useUnscaledTime = false;     //Time.unscaledDeltaTimeを使うか Timeの影響を受けたくないときにtrue
    public bool useUnscaledTime
    {
        get { return m_useUnscaledTime; }
        set { m_useUnscaledTime = value; }
    }

    private bool m_calcSkip = false;            //計算のスキップ trueの間は計算を止め、falseに戻すとリセットして計算を再開させる
    public bool calcSkip
    {
        get { return m_calcSkip; }
        // Setting true takes effect on the next LateUpdate, which still applies the pending job's
        // result and then disables the component. Setting false resets the bones and re-enables
        // the component.
        set
        {
            m_calcSkip = value;
            if (!m_calcSkip)
            {
                Reset();
                enabled = true;
            }
        }
    }


    #region Colliders
    [SerializeField] private PhysicsBoneCollider[] m_colliders;
    [SerializeField] private PhysicsBoneColliderCapsule[] m_capsuleColliders;

    /// <summary>
    /// OnDestroy uses these flags to put the arrays back to null when they were null at Awake,
    /// which drops any colliders added through SetColliders.
    /// </summary>
    private bool m_collidersIsNull = false;         //Awake()でColliderがnullかどうか保存しておく
    private bool m_capsuleCollidersIsNull = false;  //Awake()でColliderCapsuleがnullかどうか保存しておく

    /// <summary>
    /// Awake
    /// Colliderがnullかどうか保存しておく
    /// </summary>
    private void Awake()
    {
        m_collidersIsNull = m_colliders == null;
        m_capsuleCollidersIsNull = m_capsuleColliders == null;
    }
    #endregion

    /// <summary>
    /// 動的パラメータの初期化
    /// 動的に変えたパラメータを初期化
    /// </summary>
    public void InitParam(float stiffness, float drag, float rotLimit)
    {
        // A non-positive stiffness or drag, or a rotLimit below -1, means keep the current value.
        // Drag therefore cannot be set to 0 through this method. Accepted values pass through the
        // clamping setters.
        if (stiffness > 0f)
        {
            this.stiffness = stiffness;
        }

        if (drag > 0f)
        {
            this.drag = drag;
        }

        if (rotLimit >= -1f)
        {
            this.rotLimit = rotLimit;
        }
    }

    private bool m_updateBoneParam = false; //ボーンのパラメータの更新
    /// <summary>
    /// LateUpdate raises this by deltaTime * 0.5 per frame, so it reaches 1 about two seconds after
    /// Start or Reset.
    /// </summary>
    private float m_dynamicRatio = 0;       //glodalRotation更新の際に使用 0:0% 1: 100%
    /// <summary>
    /// Per-root offsets into the Perlin noise lookups. Both arrays are allocated in Start with one
    /// entry per root.
    /// </summary>
    private float[] m_windSeed;             //PerlinNoise用(風)
    private float[] m_fluctuationSeed;      //PerlinNoise用(ゆらぎ)

    /// <summary>
    /// NativeArray<Bone>の作成
    /// </summary>
    private unsafe void CreateNativeArrayBone()
    {
        // Builds bones from the live hierarchy. Null roots are skipped and leave their array,
        // pointer and size at default values.
        for (int i = 0; i < m_rootLength; i++)
        {
            if (m_rootBones[i] == null)
            {
                Debug.LogWarning($"*** {gameObject.name} : m_rootBones[{i}] is null !!! ***");
                continue;
            }

            //ボーン
            m_childBones[i] = m_rootBones[i].GetComponentsInChildren<Transform>();
            // The result lists the root first and then its descendants depth-first. The last
            // transform only serves as a tip, so 4 transforms give 3 bones. In a branching
            // hierarchy the tip of bone j is the next transform in this order, which need not be
            // its child.
            int length = m_childBones[i].Length - 1;
            float lengthF = length;

            // Persistent allocation that OnDestroy disposes.
            m_bones[i] = new NativeArray<Bone>(length, Allocator.Persistent);

            // ポインタ取得
            // 最初のボーン配列のポインタを取得する
            m_boneSize[i] = length;
            // The pointer is taken once here, and the job and Reset rely on it.
            m_bonesPtr[i] = (System.IntPtr)m_bones[i].GetUnsafePtr();

            // The result is the same on every pass, and it decides whether new bones start in the
            // reset state.
            m_waitEnd = !(m_waitSec > 0f);

            for (int j = 0; j < length; j++)
            {
                Transform localBone = m_childBones[i][j];
                Transform childBone = m_childBones[i][j + 1];
                Vector3 globalPosition = localBone.position;
                Quaternion globalRotation = localBone.rotation;
                Vector3 localPosition = localBone.localPosition;
                Quaternion localRotation = localBone.localRotation;
                Vector3 childPosition = childBone.position;
                // Measured in the bone's local space, so it stays valid as the bone's rotation
                // changes.
                Vector3 boneAxis = localBone.InverseTransformDirection(childPosition - globalPosition).normalized;
                float boneLength = math.length(childPosition - globalPosition);
                float rate = j / lengthF;

                if (float.IsNaN(rate))
                {
                    rate = 0f;
                }

                float radius = m_radius * m_radiusCurve.Evaluate(rate);
                float stiffness = m_stiffness * m_stiffnessCurve.Evaluate(rate);
                float drag = m_drag * m_dragCurve.Evaluate(rate);

                // Bones created during the wait start stiff and undamped. LateUpdate swaps in the
                // curve values once the wait ends.
                if(!m_waitEnd)
                {
                    stiffness = RESET_STIFFNESS;
                    drag = RESET_DRAG;
                }

                m_bones[i][j] = new Bone(globalPosition, globalRotation, localPosition, localRotation, childPosition, boneAxis, boneLength, radius, stiffness, drag, m_rotMaxTan);
            }
        }
    }

    [System.Serializable]
    public struct SerializeBonePack
    {
        [SerializeField]
        public List<Bone> boneList;
        [SerializeField]
        public Transform[] transforms;
    }

    /// <summary>
    /// NativeArray<Bone>の作成
    /// </summary>
    private unsafe void CreateNativeArrayFromSerializedBone()
    {
        // Copies prebuilt Bone values as they were saved. transforms must hold boneList.Count + 1
        // entries, because Reset reads index boneIndex + 1 and LateUpdate reads the parent of
        // entry 0.
        for (int i = 0; i < m_rootLength; i++)
        {
            if (m_rootBones[i] == null)
            {
                Debug.LogWarning($"*** {gameObject.name} : m_rootBones[{i}] is null !!! ***");
                continue;
            }

            //ボーン
            m_childBones[i] = m_serializeBones[i].transforms;
            List<Bone> bone = m_serializeBones[i].boneList;
            int length = bone.Count;

            m_bones[i] = new NativeArray<Bone>(length, Allocator.Persistent);

            // ポインタ取得
            // 最初のボーン配列のポインタを取得する
            m_boneSize[i] = length;
            m_bonesPtr[i] = (System.IntPtr)m_bones[i].GetUnsafePtr();

            m_waitEnd = !(m_waitSec > 0f);

            for (int j = 0; j < length; j++)
            {
                m_bones[i][j] = bone[j];
            }
        }
    }

    /// <summary>
    /// Start
    /// </summary>
    private void Start()
    {
        // m_rootBones must be assigned, because its length sizes every per-root array.
        m_rootLength = m_rootBones.Length;
        m_windSeed = new float[m_rootLength];
        m_fluctuationSeed = new float[m_rootLength];
        m_dynamicRatio = 0f;
        // Runs the setter so the serialized limit is clamped and m_rotMaxTan is computed before
        // any bone is created.
        rotLimit = m_rotLimit;

        m_childBones = new Transform[m_rootLength][];
        m_bones = new NativeArray<Bone>[m_rootLength];
        m_bonesPtr = new NativeArray<System.IntPtr>(m_rootLength, Allocator.Persistent);
        m_boneSize = new NativeArray<int>(m_rootLength, Allocator.Persistent);
        m_externalForce = new NativeArray<float3>(m_rootLength, Allocator.Persistent);
        m_parentPosition = new NativeArray<float3>(m_rootLength, Allocator.Persistent);
        m_parentRotation = new NativeArray<quaternion>(m_rootLength, Allocator.Persistent);
        m_parentScale = new NativeArray<float3>(m_rootLength, Allocator.Persistent);

        //ボーン設定
        if(m_serializeBones.Count == 0)
        {
            CreateNativeArrayBone();
        }
        else
        {
            CreateNativeArrayFromSerializedBone();
        }

        //ルートトランスフォーム
        m_transform = transform;
        // Setting the previous position equal to the current one means the first frame carries no
        // inertial force.
        m_currPosition = m_prevPosition = m_transform.position;
        m_startLocalPosition = m_transform.localPosition;

        //コライダー設定
        if (!m_boneColliders.IsCreated) { setColliders(); }
        // Skipped when SetColliders or SetColliderCapsule has already built the array before
        // Start.
        if (!m_boneCapsuleColliders.IsCreated) { setCapsuleColliders(); }
    }

    /// <summary>
    /// コライダーを追加する
    /// </summary>
    /// <param name="colliders"></param>
    public void SetColliders(PhysicsBoneCollider[] colliders)
    {
        // When nothing is stored yet, the given array is kept as passed, nulls and duplicates
        // included. Otherwise the existing entries without nulls are merged with new non-null
        // entries that are not already present by reference. For example, existing [A, null] plus
        // [B, A] gives [A, B].
        if (m_colliders == null || m_colliders.Length == 0)
        {
            m_colliders = colliders;
        }
        else
        {
            List<PhysicsBoneCollider> newPackArray = new List<PhysicsBoneCollider>();

            //既存のコライダーからnullを除いて追加
            for (int i = 0; i < m_colliders.Length; i++)
            {
                if (m_colliders[i] == null)
                {
                    continue;
                }

                newPackArray.Add(m_colliders[i]);
            }


            //重複しないものだけ追加
            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i] == null)
                {
                    continue;
                }

                bool isAdd = false;

                for (int j = 0; j < newPackArray.Count; j++)
                {

                    if (newPackArray[j] == colliders[i])
                    {
                        isAdd = true;
                        break;
                    }
                }
                if (!isAdd)
                {
                    newPackArray.Add(colliders[i]);
                }
            }

            m_colliders = newPackArray.ToArray();
        }

        // The running job reads the collider array, so it must finish before that array is
        // disposed.
        JobComplete();
        // The rebuilt array holds zeroed entries until the next LateUpdate copies the real
        // collider positions into it.
        setColliders();
    }

    /// <summary>
    /// カプセルコライダーを追加する
    /// </summary>
    /// <param name="capsuleColliders"></param>
    public void SetColliderCapsule(PhysicsBoneColliderCapsule[] capsuleColliders)
    {
        // Same merge rules as SetColliders, applied to capsules.
        if (m_capsuleColliders == null || m_capsuleColliders.Length == 0)
        {
            m_capsuleColliders = capsuleColliders;
        }
        else
        {
            List<PhysicsBoneColliderCapsule> newPackArray = new List<PhysicsBoneColliderCapsule>();

            //既存のコライダーからnullを除いて追加
            for (int i = 0; i < m_capsuleColliders.Length; i++)
            {
                if (m_capsuleColliders[i] == null)
                {
                    continue;
                }

                newPackArray.Add(m_capsuleColliders[i]);
            }

            //重複しないものだけ追加
            for (int i = 0; i < capsuleColliders.Length; i++)
            {
                if (capsuleColliders[i] == null)
                {
                    continue;
                }

                bool isAdd = false;

                for (int j = 0; j < newPackArray.Count; j++)
                {

                    if (newPackArray[j] == capsuleColliders[i])
                    {
                        isAdd = true;
                        break;
                    }
                }

                if (!isAdd)
                {
                    newPackArray.Add(capsuleColliders[i]);
                }
            }

            m_capsuleColliders = newPackArray.ToArray();
        }

        // The running job reads the capsule array, so it must finish before that array is
        // disposed.
        JobComplete();
        setCapsuleColliders();
    }

    /// <summary>
    /// NativeArray<BoneCollider>の作成
    /// </summary>
    private void setColliders()
    {
        // Sized to match m_colliders so that LateUpdate can write one entry per slot.
        int length = m_colliders != null ? m_colliders.Length : 0;

        if (m_boneColliders.IsCreated)
        {
            m_boneColliders.Dispose();
        }

        m_boneColliders = new NativeArray<BoneCollider>(length, Allocator.Persistent);
        for (int i = 0; i < length; i++)
        {
            m_boneColliders[i] = new BoneCollider();
        }
    }

    /// <summary>
    /// NativeArray<BoneColliderCapsule>の作成
    /// </summary>
    private void setCapsuleColliders()
    {
        int length = m_capsuleColliders != null ? m_capsuleColliders.Length : 0;

        if (m_boneCapsuleColliders.IsCreated)
        {
            m_boneCapsuleColliders.Dispose();
        }

        m_boneCapsuleColliders = new NativeArray<BoneColliderCapsule>(length, Allocator.Persistent);
        for (int i = 0; i < length; i++)
        {
            m_boneCapsuleColliders[i] = new BoneColliderCapsule();
        }
    }

    /// <summary>
    /// リセット
    /// </summary>
    unsafe public void Reset()
    {
        // Does nothing before Start has created the transform reference and the bone arrays.
        if (m_transform == null || m_bones == null) { return; }

        // The job writes bones through raw pointers, so it must finish before they are edited
        // here.
        JobComplete();

        for (int rootIndex = 0; rootIndex < m_rootLength; rootIndex++)
        {
            //ボーン
            Bone* boneArray = (Bone*)m_bonesPtr[rootIndex];
            int length = m_bones[rootIndex].Length;

            for (int boneIndex = 0; boneIndex < length; boneIndex++)
            {
                boneArray->stiffness = RESET_STIFFNESS;
                boneArray->drag = RESET_DRAG;
                // Places tips at the child transforms' current world positions and clears their
                // velocity.
                boneArray->currTipPos = m_childBones[rootIndex][boneIndex + 1].position;
                boneArray->prevTipPos = boneArray->currTipPos;
                boneArray++;
            }
        }

        // Restarts the wait window. At 60 fps, 0.1 seconds ends after six frames.
        m_waitSec = WAIT_SEC;
        m_waitEnd = false;

        // Moves the root back to its starting local position and sets both position samples to
        // match, so the jump adds no inertial force.
        m_transform.localPosition = m_startLocalPosition;
        m_currPosition = m_prevPosition = m_transform.position;
        // Rotation blending starts again from 0, so bones follow the animation exactly at first.
        m_dynamicRatio = 0f;
    }

    private JobHandle m_jobHandle;  //ジョブの実行を管理するクラス
    /// <summary>
    /// True between scheduling and completion. Clearing it in JobComplete stops Complete being
    /// called twice on one handle.
    /// </summary>
    private bool m_startJob = false;  //ジョブの実行を許可

    /// <summary>
    /// ジョブの完了を待つ
    /// </summary>
    public void JobComplete()
    {
        if (m_startJob)
        {
            m_jobHandle.Complete();
            m_startJob = false;
        }
    }

    /// <summary>
    /// LateUpdate
    /// </summary>
    unsafe public void LateUpdate()
    {
        // With scaled time, a paused game gives a delta of 0, and the job then leaves bones
        // untouched.
        float deltaTime = m_useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;

        //ジョブの完了待ちフラグが立っていたら完了待機してから結果を書き換える
        if (m_startJob)
        {
            // Applies the previous frame's result now, after animation has run this frame.
            m_jobHandle.Complete();
            m_startJob = false;

            for (int rootIndex = 0; rootIndex < m_rootLength; rootIndex++)
            {
                Bone* boneArray = (Bone*)m_bonesPtr[rootIndex];
                int length = m_bones[rootIndex].Length;

                for (int boneIndex = 0; boneIndex < length; boneIndex++)
                {
                    // Only rotations are written. Bone positions follow from the hierarchy.
                    m_childBones[rootIndex][boneIndex].rotation = boneArray->globalRotation;
                    boneArray++;
                }
            }
        }

        //Reset時の待ち処理
        if (!m_waitEnd)
        {
            // Counts down the wait. On the frame it reaches zero or below, it flags the parameter
            // restore.
            m_waitSec -= deltaTime;

            if (m_waitSec <= 0f)
            {
                m_updateBoneParam = true;
                m_waitEnd = true;
            }
        }

        //リセット後、stiffnessやdragを一時的に歪めている状態から戻す処理
        if (m_updateBoneParam)
        {
            // Restores curve-based stiffness and drag from the current m_stiffness and m_drag, so
            // runtime changes take effect here. Radius is left as it is.
            for (int rootIndex = 0; rootIndex < m_rootLength; rootIndex++)
            {
                Bone* boneArray = (Bone*)m_bonesPtr[rootIndex];
                int length = m_bones[rootIndex].Length;
                float lengthF = length;

                for (int boneIndex = 0; boneIndex < length; boneIndex++)
                {
                    float rate = boneIndex / lengthF;
                    if (float.IsNaN(rate))
                    {
                        rate = 0f;
                    }

                    boneArray->stiffness = m_stiffness * m_stiffnessCurve.Evaluate(rate);
                    boneArray->drag = m_drag * m_dragCurve.Evaluate(rate);
                    boneArray++;
                }
            }

            m_updateBoneParam = false;
        }

        //計算をスキップする場合はここで終了
        if (m_calcSkip)
        {
            // Stops further LateUpdate calls. Setting calcSkip back to false resets and re-enables
            // the component.
            enabled = false; //コンポーネントを無効化してLateUpdateを止める
            return;
        }

        //外力係数
        //60fpsのときを基準にして補正
        float externalForceRate = deltaTime / EXTERNAL_FORCE_CORRECT;

        // externalForceRate scales every force by the frame's length relative to 0.0333 seconds.
        float time = Time.time;
        m_currPosition = m_transform.position;

        // Ramps the blend between animated and simulated rotation. Half a second after Start or
        // Reset it is 0.25.
        m_dynamicRatio = math.clamp(m_dynamicRatio + deltaTime * 0.5f, 0f, 1f);

        //重力減衰力と風による振動
        float3 distance = math_clampMagnitude(m_prevPosition - m_currPosition, m_forceLimit * externalForceRate);
        // distance is the previous position minus the current one, pointing against the root's
        // motion so bones trail behind. A root move of +0.5 in x gives (-0.5, 0, 0) when the cap
        // is larger.
        m_prevPosition = m_currPosition;

        for (int rootIndex = 0; rootIndex < m_rootLength; rootIndex++)
        {
            // Skips roots that were null at creation, whose transform lists were never filled.
            if (m_boneSize[rootIndex] == 0) { continue; }
            // Perlin noise gives roughly 0 to 1, so the wind force ranges from about 0 to twice
            // m_windPower along m_windDirection.
            float3 f = m_wind ? (float3)m_windDirection * (m_windPower * Mathf.PerlinNoise(time * m_windSpeed + (1f - m_fluctuationSeed[rootIndex]), m_windSeed[rootIndex]) * 2f) : float3.zero;

            f.y += m_gravity * externalForceRate;
            // The inertial term, also modulated by noise so the response flickers rather than
            // holding steady.
            f += distance * Mathf.PerlinNoise(time * 4f + (1f - m_windSeed[rootIndex]), m_fluctuationSeed[rootIndex]) * EXTERNAL_FORCE_CORRECT;

            //リセット後は動かさないよう固定
            if (!m_waitEnd)
            {
                f = float3.zero;
            }

            m_externalForce[rootIndex] = f;
            // The root bone's parent anchors the whole chain, so every root bone needs a parent
            // transform.
            m_parentPosition[rootIndex] = m_childBones[rootIndex][0].parent.position;
            m_parentRotation[rootIndex] = m_childBones[rootIndex][0].parent.rotation;
            // Scales the stored local positions so bone spacing follows the root's world scale.
            m_parentScale[rootIndex] = m_rootBones[rootIndex].lossyScale;
        }

        //脇や太もも用の球系コライダー
        if (m_colliders != null)
        {
            // Writes one snapshot per slot, using the same length as m_colliders.
            BoneCollider* colliderArray = (BoneCollider*)m_boneColliders.GetUnsafePtr();
            int length = m_colliders.Length;

            for (int i = 0; i < length; i++)
            {
                if (m_colliders[i] == null)
                {
                    //このスロットは当たり判定に使わない
                    colliderArray->radius = float.NegativeInfinity;
                    colliderArray++;
                    continue;
                }

                PhysicsBoneCollider col = m_colliders[i];
                colliderArray->position = col.m_transform.position;
                colliderArray->radius = col.radius;
                colliderArray++;
            }
        }

        //胸　お尻の膨らみ用のカプセルコライダー
        if (m_capsuleColliders != null)
        {
            // Copies each capsule's current transform and size into the native snapshot the job
            // reads.
            BoneColliderCapsule* colliderCapsuleArray = (BoneColliderCapsule*)m_boneCapsuleColliders.GetUnsafePtr();
            int length = m_capsuleColliders.Length;

            for (int i = 0; i < length; i++)
            {
                if (m_capsuleColliders[i] == null)
                {
                    continue;
                }

                PhysicsBoneColliderCapsule col = m_capsuleColliders[i];
                colliderCapsuleArray->position = col.m_transform.position;
                colliderCapsuleArray->rotation = col.m_transform.rotation;
                colliderCapsuleArray->radius = col.radius;
                colliderCapsuleArray->height = col.height;
                colliderCapsuleArray++;
            }
        }

        //ジョブ開始
        UpdateBone updateBoneJob = new UpdateBone()
        {
            bonesPtr = m_bonesPtr,
            boneSize = m_boneSize,
            deltaTime = deltaTime,
            currPosition = m_currPosition,
            dynamicRatio = m_dynamicRatio,
            externalForce = m_externalForce,
            position = m_parentPosition,
            rotation = m_parentRotation,
            parentScale = m_parentScale,
            colliders = m_boneColliders,
            capsuleColliders = m_boneCapsuleColliders
        };
        // Schedules one Execute per root. Each Execute works through its whole chain in order.
        m_jobHandle = updateBoneJob.Schedule(m_rootLength, 0);

        // Starts worker threads now instead of waiting for another batch to flush.
        JobHandle.ScheduleBatchedJobs();

        // Tells the next LateUpdate or JobComplete that a handle is pending.
        m_startJob = true;
    }

    /// <summary>
    /// math.clampMagnitude
    /// </summary>
    /// <param name="vector"></param>
    /// <param name="maxLength"></param>
    /// <returns></returns>
    private float3 math_clampMagnitude(float3 vector, float maxLength)
    {
        // Compares squared lengths so the square root is only taken when clamping. (3, 4, 0) with
        // a maximum of 2 has length 5 and becomes (1.2, 1.6, 0). A zero vector comes back
        // unchanged.
        float cache = math.lengthsq(vector);

        if (cache > maxLength * maxLength)
        {
            float length = math.sqrt(cache);
            float normalizedX = vector.x / length;
            float normalizedY = vector.y / length;
            float normalizedZ = vector.z / length;
            return new float3(normalizedX * maxLength, normalizedY * maxLength, normalizedZ * maxLength);
        }

        return vector;
    }

    #region ジョブ定義
    /// <summary>
    /// ボーンのジョブ定義
    /// </summary>
    [BurstCompile]
    private struct UpdateBone : IJobParallelFor
    {
        /// <summary>
        /// Not marked ReadOnly, because each Execute writes bones through the pointer stored at its
        /// own index.
        /// </summary>
        public NativeArray<System.IntPtr> bonesPtr;         //親ボーンの数分あるボーンのポインタ
        [ReadOnly] public NativeArray<int> boneSize;        //親ボーンの数分あるボーンの配列数
        [ReadOnly] public float deltaTime;                  //Time.deltaTime
        [ReadOnly] public float3 currPosition;              //現在のトランスフォーム座標
        [ReadOnly] public float dynamicRatio;               //glodalRotation更新の際に使用 0:0% 1: 100%
        [ReadOnly] public NativeArray<float3> externalForce;//外力
        [ReadOnly] public NativeArray<float3> position;
        [ReadOnly] public NativeArray<quaternion> rotation;
        [ReadOnly] public NativeArray<float3> parentScale;
        /// <summary>
        /// Lets every parallel index read the full collider arrays, not just the element at its own
        /// index.
        /// </summary>
        [NativeDisableParallelForRestriction] [ReadOnly] public NativeArray<BoneCollider> colliders;
        [NativeDisableParallelForRestriction] [ReadOnly] public NativeArray<BoneColliderCapsule> capsuleColliders;

        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="index"></param>
        public unsafe void Execute(int index)
        {
            // A zero delta leaves all bones, including their tip history, unchanged.
            if (deltaTime == 0f)
            {
                return;
            }

            // Starts at the root bone's parent and is replaced by each bone's result, so every
            // bone anchors to the bone before it in the array.
            float3 position = this.position[index];
            quaternion rotation = this.rotation[index];
            int boneSize = this.boneSize[index];
            float3 parentScale = this.parentScale[index];

            for (int i = 0; i < boneSize; i++)
            {
                Bone* boneTop = (Bone*)bonesPtr[index];
                Bone bone = *(boneTop + i);

                //localPositionは親ボーンのスケールが適用されると影響が出てる可能性があるので、親のRootBoneのScale値を計算で補正する
                
                //計算
                float3 localPosition = bone.localPosition * parentScale;
                quaternion localRotation = bone.localRotation;
                // The anchor is computed the same way as globalPosition further down.
                float3 currPosition = position + math.mul(rotation, localPosition);// Anchor position
                quaternion quat = math.mul(rotation, localRotation);       // Current rotation

                // Spring pull toward the rest direction, sized by stiffness * deltaTime and
                // rotated into world orientation.
                float3 stiffness = math.mul(quat, bone.boneAxis * bone.stiffness * deltaTime);

                // Added to the Verlet step, this gives newTip = curr + (1 - drag)(curr - prev).
                // Drag 1 removes all velocity, while drag 0.5 keeps half of it.
                stiffness += (bone.prevTipPos - bone.currTipPos) * bone.drag;

                stiffness += externalForce[index];

                // Holds the pre-step tip, which becomes prevTipPos once collisions are resolved.
                float3 newTipPos = bone.currTipPos;

                //ルートからの相対位置
                float3 offsetPosition = currPosition - this.currPosition;

                //現在の座標 - 1フレーム前の座標 + 現在の座標 + 計算
                bone.currTipPos = bone.currTipPos - bone.prevTipPos + bone.currTipPos + stiffness;

                //正規化 = 単位ベクトル化
                bone.currTipPos = math.normalize(bone.currTipPos - offsetPosition) * bone.boneLength;

                // The tip is now relative to the anchor and sits exactly boneLength away from it
                // after the Verlet step and normalisation.
                float boneRotMaxTan = bone.rotMaxTan;

                //回転制限がある場合
                if (boneRotMaxTan > 0f)
                {
                    // The rest tip relative to the anchor, with axis as the current deviation from
                    // it. If the deviation exceeds tan(limit) * length, the tip is pulled to rest
                    // + direction * maxTan and then set back to boneLength.
                    float3 boneAxis = math.mul(quat, bone.boneAxis * bone.boneLength);
                    float3 axis = bone.currTipPos - boneAxis;
                    float maxTan = boneRotMaxTan * bone.boneLength;
                    float maxRange = maxTan * maxTan;

                    float boneAxisLengthsq = math.lengthsq(axis);

                    // For length 1 and a 45 degree limit, maxTan is 1, so deviations longer than 1
                    // unit are cut back.
                    if (maxRange < boneAxisLengthsq)
                    {
                        boneAxis += math.normalize(axis) * maxTan;
                        bone.currTipPos = math.normalize(boneAxis) * bone.boneLength;
                    }
                }

                // Converts the tip back to the root-relative frame that the colliders and
                // prevTipPos use.
                bone.currTipPos = bone.currTipPos + offsetPosition;

                //球コライダーとの当たり判定
                int length;
                {
                    // Colliders are moved into the same root-relative frame by subtracting the
                    // root position.
                    length = colliders.Length;

                    for (int i2 = 0; i2 < length; i2++)
                    {
                        BoneCollider collider = colliders[i2];
                        float3 colliderPosition = collider.position - this.currPosition;

                        float sumRadius = bone.radius + collider.radius;

                        // On overlap, the tip is pushed out to the sum of the two radii along the
                        // line from the collider centre. It is then set back to boneLength from
                        // the anchor, so it may still overlap.
                        if (math.length(colliderPosition - bone.currTipPos) <= sumRadius)
                        {
                            float3 diffNormal = math.normalize(bone.currTipPos - colliderPosition);
                            bone.currTipPos = colliderPosition + diffNormal * sumRadius;
                            bone.currTipPos = math.normalize(bone.currTipPos - offsetPosition) * bone.boneLength + offsetPosition;
                        }
                    }
                }

                //カプセルコライダーとの当たり判定
                {
                    length = capsuleColliders.Length;

                    for (int i2 = 0; i2 < length; i2++)
                    {
                        float3 hitPos = float3.zero;
                        float3 normal = float3.zero;
                        BoneColliderCapsule collider = capsuleColliders[i2];
                        // The capsule centre is shifted into the root-relative frame. On a hit,
                        // the tip is placed one bone radius outside the surface point and set back
                        // to boneLength.
                        if(checkHitCapsule(collider, collider.position - this.currPosition, bone.currTipPos, bone.radius, ref hitPos, ref normal))
                        {
                            bone.currTipPos = hitPos + normal * bone.radius;
                            bone.currTipPos = math.normalize(bone.currTipPos - offsetPosition) * bone.boneLength + offsetPosition;
                        }

                    }
                }

                //ボーンの設定が終わってから1フレーム前の位置を登録
                bone.prevTipPos = newTipPos;

                //回転
                float3 a = math.mul(quat, bone.boneAxis);
                // a is the rest direction and b is the simulated direction. The rotation from a to
                // b bends the animated rotation toward the simulation.
                float3 b = bone.currTipPos - offsetPosition;
                float magnitude = math.length(a - b);
                // NaN fails both comparisons and infinity fails the second, so either case falls
                // back to the identity rotation.
                quaternion rot = magnitude > float.MinValue && magnitude < float.MaxValue
                    ? (quaternion)Quaternion.FromToRotation(a, b) : quaternion.identity;

                bone.globalPosition = position + math.mul(rotation, localPosition);
                // dynamicRatio 0 keeps the animated rotation and 1 uses the full simulated
                // rotation. Values in between are normalised linear blends.
                bone.globalRotation = math.nlerp(quat, math.mul(rot, quat), dynamicRatio);

                // This bone's result anchors the next bone in the array.
                position = bone.globalPosition;
                rotation = bone.globalRotation;

                //保存
                *(boneTop + i) = bone;

            }
        }

        /// <summary>
        /// checkHitCapsule
        /// </summary>
        /// <param name="capsule"></param>
        /// <param name="capsule_pos"></param>
        /// <param name="bone_pos"></param>
        /// <param name="bone_rad"></param>
        /// <param name="hitPos"></param>
        /// <param name="normal"></param>
        /// <returns></returns>
        private bool checkHitCapsule(BoneColliderCapsule capsule, float3 capsule_pos, float3 bone_pos, float bone_rad, ref float3 hitPos, ref float3 normal)
        {
            float3 up = new float3(0, 1, 0);
            float3 capsule_dir = math.mul(capsule.rotation, up);
            float height = capsule.height * 0.5f;
            float3 capsule_p0 = capsule_pos + capsule_dir * height;
            float3 capsule_p1 = capsule_pos + capsule_dir * capsule.height;
            float3 dir = capsule_p1 - capsule_p0;
            float3 pos = bone_pos - capsule_p0;
            // round is the projection of the bone onto dir, clamped to [-1, 1]. For height 2, p0
            // is the centre plus 1 up and dir is 1 up, so the closest point ranges from the centre
            // to the centre plus 2 up.
            float round = math.dot(dir, pos) / math.lengthsq(dir);
            if (round < -1)
                round = -1;
            if (round > 1)
                round = 1;
            float3 v3 = capsule_p0 + dir * round;
            float sumRadius = capsule.radius + bone_rad;

            float x = math.lengthsq(v3 - bone_pos);
            // When the distance from the axis point to the bone is within the combined radius,
            // normal points from the axis toward the bone and hitPos lies on the capsule surface.
            if (x < sumRadius * sumRadius)
            {
                normal = math.normalize(bone_pos - v3);
                hitPos = v3 + normal * capsule.radius;
                return true;
            }

            return false;
        }
    }
    #endregion

    /// <summary>
    /// OnDestroy
    /// </summary>
    private void OnDestroy()
    {
        //ジョブ完了待ち
        JobComplete();

        // The job must finish before any array it reads or writes is freed. The IsCreated checks
        // allow this to run even when Start never did.
        if (m_bonesPtr.IsCreated) { m_bonesPtr.Dispose(); }//Self-managed memory release
        if (m_boneSize.IsCreated) { m_boneSize.Dispose(); }//Self-managed memory release
        if (m_externalForce.IsCreated) { m_externalForce.Dispose(); }//Self-managed memory release
        if (m_parentPosition.IsCreated) { m_parentPosition.Dispose(); }//Self-managed memory release
        if (m_parentRotation.IsCreated) { m_parentRotation.Dispose(); }//Self-managed memory release
        if (m_parentScale.IsCreated) { m_parentScale.Dispose(); }//Self-managed memory release

        if (m_boneColliders.IsCreated) { m_boneColliders.Dispose(); }//Self-managed memory release
        if (m_boneCapsuleColliders.IsCreated) { m_boneCapsuleColliders.Dispose(); }//Self-managed memory release

        // Entries for null roots were never allocated and are skipped by IsCreated.
        if (m_bones != null)
        {
            foreach (var t in m_bones)
            {
                if (t.IsCreated)
                {
                    t.Dispose(); //ネイティブメモリ解放
                }
            }
        }

        // Puts back the null state recorded in Awake.
        if (m_collidersIsNull) { m_colliders = null; }
        if (m_capsuleCollidersIsNull) { m_capsuleColliders = null; }
    }

    /// <summary>
    /// 強制的に完全終了する
    /// </summary>
    public void ForceStop()
    {
        // Stops LateUpdate and waits for any pending job. That job's rotations are not copied back
        // to the transforms, because the pending flag is cleared.
        enabled = false;
        JobComplete();
    }
}
