/*
 * Drives a character rig's secondary animation on top of its Animator pose. It handles
 * per-character material instances, an aim system that turns spine, chest, neck, head and eye-look
 * bones toward a delayed target, table-based eyeball offsets, expressions, blinking and lip sync.
 * It also runs additive accent and speak layers, plus shader-driven effects such as blush, tears,
 * dirt, damage and sweat. Start caches instance materials and shader and animator IDs. While the
 * character is visible, Update pushes Animator parameters and material values before the Animator
 * evaluates, and LateUpdate adjusts bones after it. Many behaviours are steered by float
 * parameters read back from the body Animator, and public fields and base-class overrides let
 * other code set expressions, effect levels and the aim target.
 */
using UnityEngine;
using App;

/// <summary>
/// キャラの各種アニメーション制御
/// </summary>
public class SecondaryAnimation_char : App.SecondaryAnimation
{
    //----------------------------------------------------------------
    //### 参照データ --------------------------------------------------
    [SerializeField, Header("<( メッシュを登録 )>")]
    private GameObject mesh_skin;
    /// <summary>
    /// Start calls GetComponent&lt;Renderer&gt;().material on mesh_skin, mesh_cstm, mesh_ling,
    /// mesh_face, mesh_eyes, mesh_hair and mesh_acce without a null check, so each must be assigned
    /// and carry a Renderer. The three item meshes are only read when not null.
    /// </summary>
    [SerializeField]
    private GameObject mesh_cstm;
    [SerializeField]
    private GameObject mesh_ling;
    [SerializeField]
    private GameObject mesh_face;
    [SerializeField]
    private GameObject mesh_eyes;
    [SerializeField]
    private GameObject mesh_hair;
    [SerializeField]
    private GameObject mesh_acce;
    [SerializeField]
    private GameObject mesh_itemL;
    [SerializeField]
    private GameObject mesh_itemR;
    [SerializeField]
    private GameObject mesh_itemH;
    /// <summary>
    /// Optional object whose active state follows partsHide1 in partsHide_Set; it is skipped when
    /// null.
    /// </summary>
    [SerializeField]
    private GameObject L_H_Item;
    [SerializeField]
    private GameObject mesh_Hide;

    /// <summary>
    /// Besides playing the body, this Animator is the source of per-frame control values read back
    /// with GetFloat: aim weights and limits, wind, effect overrides and layer weights. It also
    /// hosts the Add_Accent and Add_Speak layers.
    /// </summary>
    [SerializeField, Header("<( 体のアニメーターを登録 )>")]
    private Animator animator_body;

    /// <summary>
    /// In LateUpdate each joint listed here has its world rotation replaced by a blend of the head
    /// and chest rotations, so its own animated rotation is discarded.
    /// </summary>
    [Header("<( 頭と逆回転する髪の根元を登録 )>")]
    [SerializeField]
    private Transform[] reverseHairJoint;

    /// <summary>
    /// Wind sway only runs when this array is not null. It is paired by index with windJointRotate,
    /// which needs at least as many entries.
    /// </summary>
    [Header("<( 風で揺らす骨を登録 )>")]
    [SerializeField]
    private Transform[] windJoint = null;
    [SerializeField]
    private Vector3[] windJointRotate = null;

    /// <summary>
    /// Paired by index with drivenHairJoint. The copy loop takes its count from this array, so
    /// drivenHairJoint must be at least as long and both arrays must be assigned.
    /// </summary>
    [Header("<( 同期させる顔と髪の骨を登録 )>")]
    [SerializeField]
    private Transform[] driverFaceJoint = null;
    [SerializeField]
    private Transform[] drivenHairJoint = null;

    /// <summary>
    /// Per-renderer material instances, obtained through Renderer.material in Start and destroyed
    /// in OnDestroy. All shader values set by this component go to these instances, so other
    /// renderers using the source material are unaffected.
    /// </summary>
    private Material mat_skin;
    private Material mat_ling;
    private Material mat_cstm;
    private Material mat_face;
    private Material mat_eyes;
    private Material mat_hair;
    private Material mat_acce;
    private Material mat_itemL;
    private Material mat_itemR;
    private Material mat_itemH;

    /// <summary>
    /// Filled by Shader.PropertyToID in Start and then used in every SetFloat and SetVector call on
    /// the materials.
    /// </summary>
    private int propId_WorldObjectRoot; // Shader
    private int propId_Stature; // Shader
    private int propId_WindSpeed; // Shader
    private int propId_WinkPower; // Shader
    private int propId_PartsHide1; // Shader
    private int propId_PartsHide2; // Shader

    /// <summary>
    /// Precomputed integers used directly as parameter IDs in GetFloat on the body Animator.
    /// Nothing here recomputes them from names, so they have to match the hashes of the
    /// controller's parameters.
    /// </summary>
    private int animParam_material_value_02 = 1451855324; // Animator
    private int animParam_material_value_03 = 563002698; // Animator
    private int animParam_material_value_05 = -923985793; // Animator
    private int animParam_material_value_06 = 1373915589; // Animator
    private int animParam_material_value_07 = 652441939; // Animator

    /// <summary>
    /// The value each override parameter had on the previous frame. This lets facial_Update write
    /// one final value to the material when an Animator override drops back to zero; after that the
    /// faded value is left alone.
    /// </summary>
    private float animParam_material_value_05_pre;
    private float animParam_material_value_06_pre;
    private float animParam_material_value_07_pre;

    //----------------------------------------------------------------
    //### 体制御 ------------------------------------------------
    [SerializeField, Header("<( キャラの身長 ---------------------------------------------)>"), Space(20)]
    private float stature = 1.55f;

    /// <summary>
    /// Both flags start true. Changing them through PartsHide1 or PartsHide2 pushes the new state
    /// to the costume material at once, and Start applies them once at the end.
    /// </summary>
    [Space(20), Header("<( パーツの有無 ---------------------------------------------)>")]
    private bool partsHide1 = true;
    private bool partsHide2 = true;
    /// <summary>
    /// Read-only. Stature reaches the shaders only in material_Start and the item material setters,
    /// so the value in effect at those moments is what the materials keep.
    /// </summary>
    public float Stature { get { return stature; } }
    public bool PartsHide1 { get { return partsHide1; } set { partsHide1 = value; partsHide_Set(); } }
    public bool PartsHide2 { get { return partsHide2; } set { partsHide2 = value; partsHide_Set(); } }

    /// <summary>
    /// Within this class hp is only read and written through hitPoint; none of the effect code here
    /// uses it.
    /// </summary>
    [SerializeField, Space(20), Header("<( ダメージ演出 ---------------------------------------------)>")]
    public float hp = 1f;
    public override float hitPoint { set { this.hp = value; } get { return this.hp; } }

    //----------------------------------------------------------------
    //### 目玉制御 ------------------------------------------------
    private int animLayer_accent;
    /// <summary>
    /// Holds the hash of a body Animator float. addMotion_Update sets the Add_Accent layer weight
    /// to one minus that float, so 1 switches the accent layer off and 0 switches it fully on.
    /// </summary>
    private int animParam_layer_weight_Body1;
    /// <summary>
    /// Seven full-path state hashes on Add_Accent. Index 0 is the state that triggers a new pick,
    /// and indices 1 to 6 are the accents chosen from.
    /// </summary>
    private int[] animStat_accent;

    // Aim -------------------------------
    [SerializeField, Space(20), Header("<( エイム ---------------------------------------------------)>")]
    private bool aim_enable = true;

    /// <summary>
    /// Recomputed in every aim_Update from aim_stop and the target's angles. While it is false,
    /// every aimed bone eases back toward its animated rotation instead of toward the target.
    /// </summary>
    private bool aim_on;

    /// <summary>
    /// When this is null at aim_Start or aim_Update, it is replaced with the main camera's
    /// transform, so aiming defaults to the camera.
    /// </summary>
    [Header("----エイムのターゲット（ランタイムで設定）")]
    public Transform node_Target;

    [SerializeField, Header("----動かすノード（プレハブで設定）")]
    private Transform node_Root;
    [SerializeField]
    private Transform node_Spine;
    [SerializeField]
    private Transform node_Chest;
    [SerializeField]
    private Transform node_Neck;
    [SerializeField]
    private Transform node_Head;
    [SerializeField]
    private Transform node_EyeLookL;
    [SerializeField]
    private Transform node_EyeLookR;
    [SerializeField]
    private Transform node_eye_L;
    [SerializeField]
    private Transform node_eye_R;

    /// <summary>
    /// Pivots for the eyes. The eye look direction is measured from these positions to the target,
    /// not from the eye-look nodes themselves.
    /// </summary>
    [SerializeField, Header("----目玉のピボット（プレハブで設定）")]
    private Transform node_AimRootL;
    [SerializeField]
    private Transform node_AimRootR;

    /// <summary>
    /// True lets aiming run: aim_on can only become true while this is set, and the aimStart
    /// override reads and writes this field.
    /// </summary>
    [Header("----エイムの一時停止")]
    public bool aim_stop = true;

    /// <summary>
    /// Like the material parameters above, these are fixed integers passed straight to GetFloat on
    /// the body Animator.
    /// </summary>
    private int animParam_aim_weight_Body = 199485982; // Animator
    private int animParam_aim_weight_Head = 2008553264; // Animator
    private int animParam_aim_weight_Eyes = 2001851706; // Animator
    private int animParam_aim_limit_B_XU = -29300535; // Animator
    private int animParam_aim_limit_B_XD = -1796159429; // Animator
    private int animParam_aim_limit_B_YL = -2093977272; // Animator
    private int animParam_aim_limit_B_YR = 2034191403; // Animator
    private int animParam_aim_limit_H_XU = -1858562861; // Animator
    private int animParam_aim_limit_H_XD = -74927071; // Animator
    private int animParam_aim_limit_H_YL = -330822318; // Animator
    private int animParam_aim_limit_H_YR = 373764145; // Animator

    /// <summary>
    /// Initial values only. aim_Update overwrites every weight and limit from the body Animator
    /// before using them, so at run time the controller decides them.
    /// </summary>
    private float aim_weight_Body = 0.25f;
    private float aim_weight_Head = 0.5f;
    private float aim_weight_Eyes = 1f;
    private float aim_limit_B_XU = 30f;
    private float aim_limit_B_XD = -60f;
    private float aim_limit_B_YL = -45f;
    private float aim_limit_B_YR = 45f;
    private float aim_limit_H_XU = 45f;
    private float aim_limit_H_XD = -30f;
    private float aim_limit_H_YL = -45f;
    private float aim_limit_H_YR = 45f;
    /// <summary>
    /// These rates split the body weight between spine and chest, and the head weight between neck
    /// and head. For example, a body weight of 0.25 gives the spine a per-frame blend factor of
    /// 0.25 × 0.6 = 0.15, and the chest 0.25 × 0.4 = 0.1.
    /// </summary>
    private const float aim_rate_Spine = 0.6f;
    private const float aim_rate_Chest = 0.4f;
    private const float aim_rate_Neck = 0.6f;
    private const float aim_rate_Head = 0.4f;
    /// <summary>
    /// Thresholds that switch aim off. X is compared with a pitch kept in radians, so ±1.5 is about
    /// ±86 degrees. Y is a yaw in degrees, so the target must be less than 150 degrees from the
    /// root's forward.
    /// </summary>
    private const float aim_stopAng_X = 1.5f;
    private const float aim_stopAng_Y = 150f;
    /// <summary>
    /// Follow rates per second for body, head and eyes. Multiplied by Time.deltaTime they become
    /// the Slerp factor for one frame; at 60 fps the body covers about 7/60 ≈ 0.117 of the
    /// remaining turn each frame.
    /// </summary>
    private const float aim_followSpeed_B = 7f;
    private const float aim_followSpeed_H = 14f;
    private const float aim_followSpeed_E = 21f;

    //```````````````````````````````````````````````````````````````````````````````````````````````
    //### 固有アクセッサ
    public Vector3 node_TargetWorldOffset = Vector3.zero;

    //```````````````````````````````````````````````````````````````````````````````````````````````
    //### 追従
    const float aim_followInterval = 0.035f;
    /// <summary>
    /// The delayed target point taken from the ring buffer in each aim_Update. X0Z and XZ are the
    /// same point flattened to the ground plane and are used for yaw and horizontal distance.
    /// </summary>
    private Vector3 aim_targetPos;
    private Vector3 aim_targetPos_X0Z;
    private Vector2 aim_targetPos_XZ;
    private float aim_followCount;
    /// <summary>
    /// Five-slot ring buffer of sampled target positions. A sample is taken roughly every 0.035 s,
    /// so the aimed point trails the real target by four samples, about 0.14 s or more at low frame
    /// rates.
    /// </summary>
    private Vector3[] aim_targetLog = new Vector3[5];
    private int aim_targeLogCurrentIndex;
    private Vector3 aim_beforeAngle_Spine;
    /// <summary>
    /// Smoothed world rotations kept between frames. Each chases its goal at the follow speed and
    /// is then blended into the animated bone, which gives the aim its lag and inertia.
    /// </summary>
    private Quaternion aim_rot_Spine;
    private Quaternion aim_rot_Chest;
    private Quaternion aim_rot_Neck;
    private Quaternion aim_rot_Head;
    private Quaternion aim_rot_EyeL;
    private Quaternion aim_rot_EyeR;

    // Looking -------------------------------
    [Header("<( 目玉制御 ------------------------------------------------)>"), Space(20), SerializeField]
    [Header("----目が泳ぐ回転量のふり幅（縦回転/横回転）")]
    private float swim_rotation_X_max = 2f;
    /// <summary>
    /// Swim amplitudes in degrees. Each new swim draws a pitch offset within ±X and a yaw offset
    /// within ±Y.
    /// </summary>
    [SerializeField]
    private float swim_rotation_Y_max = 3f;
    [SerializeField, Header("----目が泳ぐ間隔のふり幅（最短～最長）")]
    private float swim_interval_min = 0.4f;
    [SerializeField]
    private float swim_interval_max = 0.8f;
    /// <summary>
    /// These are inspector values that look_Start rescales once: positions are multiplied by 0.01,
    /// and X positions and Y rotations also have their sign flipped. After Start the fields hold
    /// the converted numbers, so edits made while running skip that conversion.
    /// </summary>
    [Header("----node_EyeLookのY回転が60,-60,30,-30度時点でのnode_eyeのX移動、Z移動、Y回転")]
    [SerializeField]
    private float look_L_p60_posX = 1.2f;
    [SerializeField]
    private float look_L_p60_posZ = -0.8f;
    [SerializeField]
    private float look_L_p60_rotY = 24;
    [SerializeField]
    private float look_R_p60_posX = 0.89f;
    [SerializeField]
    private float look_R_p60_posZ = 0.14f;
    [SerializeField]
    private float look_R_p60_rotY = 18;

    [SerializeField]
    private float look_L_m60_posX = -0.89f;
    [SerializeField]
    private float look_L_m60_posZ = 0.14f;
    [SerializeField]
    private float look_L_m60_rotY = -18;
    [SerializeField]
    private float look_R_m60_posX = -1.2f;
    [SerializeField]
    private float look_R_m60_posZ = -0.8f;
    [SerializeField]
    private float look_R_m60_rotY = -24;

    [SerializeField]
    private float look_L_p30_posX = 0.914f;
    [SerializeField]
    private float look_L_p30_posZ = -0.52f;
    [SerializeField]
    private float look_L_p30_rotY = 18.05f;
    [SerializeField]
    private float look_R_p30_posX = 0.689f;
    [SerializeField]
    private float look_R_p30_posZ = 0.14f;
    [SerializeField]
    private float look_R_p30_rotY = 13.5f;

    [SerializeField]
    private float look_L_m30_posX = -0.689f;
    [SerializeField]
    private float look_L_m30_posZ = 0.14f;
    [SerializeField]
    private float look_L_m30_rotY = -13.5f;
    [SerializeField]
    private float look_R_m30_posX = -0.914f;
    [SerializeField]
    private float look_R_m30_posZ = -0.52f;
    [SerializeField]
    private float look_R_m30_rotY = -18.05f;

    /// <summary>
    /// Pitch table: p20/p40 are used for positive pitch and m20/m40 for negative pitch. posY and
    /// posZ are scaled by 0.01 in look_Start, while rotX is used as entered.
    /// </summary>
    [Header("-----node_EyeLookのX回転が20,40,-20,-40度時点でのnode_eyeのY移動、Z移動、X回転")]
    [SerializeField]
    private float look_L_p40_posY = -0.578f;
    [SerializeField]
    private float look_L_p40_posZ = -0.27f;
    [SerializeField]
    private float look_L_p40_rotX = 3.41f;
    [SerializeField]
    private float look_R_p40_posY = -0.578f;
    [SerializeField]
    private float look_R_p40_posZ = -0.27f;
    [SerializeField]
    private float look_R_p40_rotX = 3.41f;

    [SerializeField]
    private float look_L_m40_posY = 0.8f;
    [SerializeField]
    private float look_L_m40_posZ = 0.31f;
    [SerializeField]
    private float look_L_m40_rotX = -5f;
    [SerializeField]
    private float look_R_m40_posY = 0.8f;
    [SerializeField]
    private float look_R_m40_posZ = 0.31f;
    [SerializeField]
    private float look_R_m40_rotX = -5f;

    [SerializeField]
    private float look_L_p20_posY = -0.375f;
    [SerializeField]
    private float look_L_p20_posZ = -0.181f;
    [SerializeField]
    private float look_L_p20_rotX = 2.6f;
    [SerializeField]
    private float look_R_p20_posY = -0.375f;
    [SerializeField]
    private float look_R_p20_posZ = -0.181f;
    [SerializeField]
    private float look_R_p20_rotX = 2.6f;

    [SerializeField]
    private float look_L_m20_posY = 0.432f;
    [SerializeField]
    private float look_L_m20_posZ = 0.189f;
    [SerializeField]
    private float look_L_m20_rotX = -2.7f;
    [SerializeField]
    private float look_R_m20_posY = 0.432f;
    [SerializeField]
    private float look_R_m20_posZ = 0.189f;
    [SerializeField]
    private float look_R_m20_rotX = -2.7f;

    /// <summary>
    /// Eye rest positions captured in look_Start. look_Update sets each eye's local position to
    /// this value plus the table offset every frame, overwriting any other local movement of those
    /// nodes.
    /// </summary>
    private Vector3 node_eye_L_DefaultPos = Vector3.zero;
    private Vector3 node_eye_R_DefaultPos = Vector3.zero;
    //```````````````````````````````````````````````````````````````````````````````````````````````
    //### 目パチ
    private float swim_X;
    /// <summary>
    /// The current random swim offsets and their timer. swim_interval starts at 0, so the first
    /// look_Update draws offsets straight away.
    /// </summary>
    private float swim_Y;
    private float swim_count;
    private float swim_interval;

    //----------------------------------------------------------------
    //### 表情制御 ------------------------------------------------
    [SerializeField, Space(20), Header("<( 表情制御 ------------------------------------------------)>")]
    private Animator animator_head;

    /// <summary>
    /// Layer indices looked up by name in facial_Start: the eye and mouth layers on the head
    /// Animator and the speak layer on the body Animator.
    /// </summary>
    private int animLayer_eyes;
    private int animLayer_mouth;
    private int animLayer_speak;

    private int animParam_layer_weight_Eyes; // Animator
    private int animParam_layer_weight_Mouth; // Animator
    private int animParam_lipSync_A; // Animator
    private int animParam_lipSync_I; // Animator
    private int animParam_lipSync_U; // Animator
    private int animParam_lipSync_E; // Animator
    private int animParam_lipSync_O; // Animator
    private int animParam_lipSync_N; // Animator
    private int animParam_layer_weight_Body2; // Animator

    /// <summary>
    /// Expression state hashes. animStat_mouth holds 10 idle mouth states followed by 10 speaking
    /// variants, so index id + 10 selects the speaking version of expression id.
    /// </summary>
    private int[] animStat_eyes;
    private int[] animStat_mouth;
    private int[] animStat_speak;

    /// <summary>
    /// Used as an index into animStat_eyes and animStat_mouth, so it must stay within 0..9. A
    /// larger value runs past the 10-entry eye array and, with the +10 offset, past the mouth
    /// array.
    /// </summary>
    [SerializeField, Header("----表情モーションＩＤ（0.苦 1.喜 2.怒 3.哀 4.楽 5.驚 6.真剣 7.疲労 8.呆れ 9.恐怖）")]
    public int facial_id_eyes = 0;

    [SerializeField]
    public int facial_id_mouth = 0;

    /// <summary>
    /// The last applied ids. When the current id differs from these, facial_Update starts a
    /// cross-fade.
    /// </summary>
    private int facial_id_pre_eyes = 0;
    private int facial_id_pre_mouth = 0;

    /// <summary>
    /// Effect levels 0..3 index a four-entry table of target strengths; for blush, dark, tear and
    /// dirt, levels 0 and 1 both target 0. A level change starts a 0.4 s fade.
    /// </summary>
    [SerializeField, Header("----表情エフェクト（0.デフォルト 1.なし 2.弱 3.弱）"), Range(0, 3)]
    public int facial_effect_blush = 0;
    private int facial_effect_blush_pre = 0;
    private float facial_effect_blush_st = 0f;
    private float facial_effect_blush_ed = 0f;
    private float facial_effect_blush_mag = 1f;

    [SerializeField, Range(0, 3)]
    public int facial_effect_dark = 0;
    private int facial_effect_dark_pre = 0;
    private float facial_effect_dark_st = 0f;
    private float facial_effect_dark_ed = 0f;
    private float facial_effect_dark_mag = 1f;

    [SerializeField, Range(0, 3)]
    public int facial_effect_tear = 0;
    private int facial_effect_tear_pre = 0;
    private float facial_effect_tear_st = 0f;
    private float facial_effect_tear_ed = 0f;
    private float facial_effect_tear_mag = 1f;

    [SerializeField, Range(0, 3)]
    public int facial_effect_excited = 0;
    private int facial_effect_excited_pre = 0;
    private float facial_effect_excited_st = 0f;
    private float facial_effect_excited_ed = 0f;
    private float facial_effect_excited_mag = 1f;

    /// <summary>
    /// Not set from outside. It is recomputed as the larger of the tear and excited levels whenever
    /// either changes, and it drives the eye SphereAnime fade.
    /// </summary>
    private int facial_effect_eyesAnim = 0;
    private int facial_effect_eyesAnim_pre = 0;
    private float facial_effect_eyesAnim_st = 0f;
    private float facial_effect_eyesAnim_ed = 0f;
    private float facial_effect_eyesAnim_mag = 1f;

    [SerializeField, Range(0, 3)]
    public int facial_effect_dirt = 0;
    private int facial_effect_dirt_pre = 0;
    private float facial_effect_dirt_st = 0f;
    private float facial_effect_dirt_ed = 0f;
    /// <summary>
    /// Dirt, damage and sweat keep their current strength in these fields rather than reading it
    /// back from a material, because each writes the same value to several materials.
    /// </summary>
    private float facial_effect_dirt_val = 0;
    private float facial_effect_dirt_mag = 1f;

    [SerializeField, Range(0, 3)]
    public int facial_effect_damage = 0;
    private int facial_effect_damage_pre = 0;
    private float facial_effect_damage_st = 0f;
    private float facial_effect_damage_ed = 0f;
    private float facial_effect_damage_val = 0;
    private float facial_effect_damage_mag = 1f;

    [SerializeField, Range(0, 3)]
    public int facial_effect_sweat = 0;
    private int facial_effect_sweat_pre = 0;
    private float facial_effect_sweat1_st = 0f;
    private float facial_effect_sweat1_ed = 0f;
    private float facial_effect_sweat1_val = 0;
    private float facial_effect_sweat1_mag = 1f;
    private float facial_effect_sweat2_st = 0f;
    private float facial_effect_sweat2_ed = 0f;
    private float facial_effect_sweat2_val = 0;
    private float facial_effect_sweat2_mag = 1f;

    /// <summary>
    /// Wink power fades toward 1 while facial_id_eyes is 0 or 1 and toward 0 otherwise.
    /// </summary>
    private bool facial_effect_wink = false;
    private float facial_effect_wink_mag = 0f;

    private int propId_BlushPower; // Shader
    private int propId_DarkPower; // Shader
    private int propId_TearPower; // Shader
    private int propId_SpherePower; // Shader
    private int propId_SphereAnime; // Shader
    private int propId_DirtPower; // Shader
    private int propId_DamagePower; // Shader
    private int propId_SweatPower; // Shader

    /// <summary>
    /// Five vowel weights set from outside. facial_Update samples them every 0.09 s, and a smoothed
    /// sum above 0.1 counts as speaking.
    /// </summary>
    [SerializeField, Header("----口パクの母音")]
    public float[] facial_lipSync = new float[5];
    /// <summary>
    /// work holds this frame's smoothed weights, pre holds last frame's, and des holds the latest
    /// sample. facial_lipSync_mag climbs from 0 to 1 at 3.6 per second after each sample.
    /// </summary>
    private float[] facial_lipSync_work = new float[5];
    private float[] facial_lipSync_pre = new float[5];
    private float[] facial_lipSync_des = new float[5];
    private float facial_lipSync_count = 0f;
    private float facial_lipSync_mag = 0f;

    //```````````````````````````````````````````````````````````````````````````````````````````````
    //### まばたき
    [Header("----まばたきの間隔")]
    [SerializeField]
    private float wink_interval_min = 0.4f;
    [SerializeField]
    private float wink_interval_max = 6f;
    /// <summary>
    /// Random time between blinks in seconds, measured by wink_count and redrawn after each blink.
    /// Changing the eye expression resets wink_count.
    /// </summary>
    private float wink_interval;
    private float wink_count;
    /// <summary>
    /// Seconds left before the speaking mouth and body states are released. It starts at 0.5, so a
    /// silent character gets one release cross-fade half a second after it starts updating.
    /// </summary>
    private float speak_count = 0.5f;
    //```````````````````````````````````````````````````````````````````````````````````````````````
    //### 固有アクセッサ
    public override SecondaryAnimation.EffectSweat effectSweat
    {
        // The effect properties are plain casts between the base-class enums and the int level
        // fields; the matching fade begins on the next facial_Update.
        get => (SecondaryAnimation.EffectSweat)facial_effect_sweat;
        set => facial_effect_sweat = (int)value;
    }
    public override SecondaryAnimation.EffectDamage effectDamage
    {
        get => (SecondaryAnimation.EffectDamage)facial_effect_damage;
        set => facial_effect_damage = (int)value;
    }
    public override SecondaryAnimation.EffectDirt effectDirt
    {
        get => (SecondaryAnimation.EffectDirt)facial_effect_dirt;
        set => facial_effect_dirt = (int)value;
    }
    /// <summary>
    /// The getter reports only the eye expression, while the setter gives the eyes and the mouth
    /// the same id.
    /// </summary>
    public override SecondaryAnimation.EffectFacialExpression effectFacialExpression
    {
        get => (SecondaryAnimation.EffectFacialExpression)facial_id_eyes;
        set
        {
            this.facial_id_mouth = (int)value;
            this.facial_id_eyes = (int)value;
        }
    }
    public override SecondaryAnimation.EffectTear effectTear
    {
        get => (SecondaryAnimation.EffectTear)facial_effect_tear;
        set => facial_effect_tear = (int)value;
    }

    public override Transform aimTarget { get { return node_Target; } set { node_Target = value; } }
    public override Vector3 aimTargetWorldOffset { get { return node_TargetWorldOffset; } set { node_TargetWorldOffset = value; } }
    /// <summary>
    /// Maps to aim_stop, so writing true lets aiming run.
    /// </summary>
    public override bool aimStart { get { return aim_stop; } set { aim_stop = value; } }

    //----------------------------------------------------------------
    //### meshの取得						  
    //----------------------------------------------------------------
    public override GameObject meshSkin { get { return mesh_skin; } set { mesh_skin = value; } }
    public override GameObject meshCstm { get { return mesh_cstm; } set { mesh_cstm = value; } }
    public override GameObject meshLing { get { return mesh_ling; } set { mesh_ling = value; } }
    public override GameObject meshFace { get { return mesh_face; } set { mesh_face = value; } }
    public override GameObject meshEyes { get { return mesh_eyes; } set { mesh_eyes = value; } }
    public override GameObject meshHair { get { return mesh_hair; } set { mesh_hair = value; } }
    public override GameObject meshAcce { get { return mesh_acce; } set { mesh_acce = value; } }
    public override GameObject meshItemL { get { return mesh_itemL; } set { mesh_itemL = value; } }
    public override GameObject meshItemR { get { return mesh_itemR; } set { mesh_itemR = value; } }
    public override GameObject meshItemH { get { return mesh_itemH; } set { mesh_itemH = value; } }
    public override GameObject meshHide { get { return mesh_Hide; } set { mesh_Hide = value; } }
    public override Material matAcce { get { return mat_acce; } set { mat_acce = value; } }
    /// <summary>
    /// Assigning an item material also pushes the current stature to it. A material assigned before
    /// Start is kept, because Start only fetches one when the field is null. OnDestroy destroys
    /// whatever the field holds at that time.
    /// </summary>
    public override Material matItemL
    {
        set
        {
            mat_itemL = value;
            mat_itemL?.SetFloat(this.propId_Stature, this.stature);
        }
        get { return mat_itemL; }
    }
    public override Material matItemR
    {
        set
        {
            mat_itemR = value;
            mat_itemR?.SetFloat(this.propId_Stature, this.stature);
        }
        get { return mat_itemR; }
    }
    public override Material matItemH
    {
        set
        {
            mat_itemH = value;
            mat_itemH?.SetFloat(this.propId_Stature, this.stature);
        }
        get { return mat_itemH; }
    }

    /// <summary>
    /// Read-only access to the spine bone that the aim rotates.
    /// </summary>
    public Transform Node_Spine
    {
        get
        {
            return this.node_Spine;
        }
    }
    //----------------------------------------------------------------
    //### 開始処理							  
    //----------------------------------------------------------------
    void Start()
    {
        // The order here matters. Materials must exist before material_Start and partsHide_Set
        // write to them, and the stature and root IDs must exist before material_Start. Item
        // materials are fetched only when the mesh exists and no material was assigned through
        // matItemL, matItemR or matItemH.
        Material _getMaterial(GameObject mesh) => mesh.GetComponent<Renderer>().material;

        this.mat_skin = _getMaterial(this.mesh_skin);
        this.mat_ling = _getMaterial(this.mesh_ling);
        this.mat_cstm = _getMaterial(this.mesh_cstm);
        this.mat_face = _getMaterial(this.mesh_face);
        this.mat_eyes = _getMaterial(this.mesh_eyes);
        this.mat_hair = _getMaterial(this.mesh_hair);
        this.mat_acce = _getMaterial(this.mesh_acce);
        if (this.mesh_itemL != null && this.mat_itemL == null) this.mat_itemL = _getMaterial(this.mesh_itemL);
        if (this.mesh_itemR != null && this.mat_itemR == null) this.mat_itemR = _getMaterial(this.mesh_itemR);
        if (this.mesh_itemH != null && this.mat_itemH == null) this.mat_itemH = _getMaterial(this.mesh_itemH);

        this.propId_WorldObjectRoot = Shader.PropertyToID("_WorldObjectRoot");      // ワールドスペースの起点
        this.propId_Stature = Shader.PropertyToID("_Stature");              // 身長
        this.propId_WindSpeed = Shader.PropertyToID("_WindSpeed");              // 風の速さ 
        this.propId_WinkPower = Shader.PropertyToID("_WinkPower");              // 瞬きの強さ    
        this.propId_PartsHide1 = Shader.PropertyToID("_PartsHide1");               // 頭部メッシュカットの有無
        this.propId_PartsHide2 = Shader.PropertyToID("_PartsHide2");              // 胸部メッシュカットの有無

        this.material_Start();

        // aim_Start seeds the target log and the smoothed rotations that aim_Update builds on, and
        // it runs only if aim_enable is set at this point. look_Start has to come before
        // look_Update, because it converts the tables and captures the eye rest positions.
        if (this.aim_enable) this.aim_Start();
        this.look_Start();

        this.facial_Start();

        this.addMotion_Start();

        // Run last so that the part-hide flags reach the costume material after its instance and
        // property IDs are ready.
        this.partsHide_Set();
    }
    //----------------------------------------------------------------
    //### 更新処理							  
    //----------------------------------------------------------------
    void Update()
    {
        // Update runs before the Animator evaluates, so parameters and cross-fades set here apply
        // this frame. While the base-class isVisible is false nothing runs, so timers, fades and
        // lip sync pause instead of catching up.
        if (!this.isVisible) return;

        this.material_Update();
        this.facial_Update();
        this.addMotion_Update();
    }

    void LateUpdate()
    {
        // LateUpdate runs after the Animator has written the pose, so these steps sit on top of
        // the animated bones. Aim goes first because look_Update reads the eye-look rotations it
        // writes, and the hair steps read the aimed head and chest.
        if (!this.isVisible) return;

        if (this.aim_enable) this.aim_Update();
        this.look_Update();
        this.reverseHairJoint_Update();
        this.drivenHairJoint_Update();
        if (this.windJoint != null) this.windJoint_Update();
    }

    //----------------------------------------------------------------
    //### 破棄処理							  
    //----------------------------------------------------------------
    void OnDestroy()
    {
        // The instance materials created in Start, and any item material assigned through the
        // setters, are owned by this component and destroyed with it. The seven core materials are
        // destroyed without a null check.
        Destroy(this.mat_skin);
        this.mat_skin = null;
        Destroy(this.mat_ling);
        this.mat_ling = null;
        Destroy(this.mat_cstm);
        this.mat_cstm = null;
        Destroy(this.mat_face);
        this.mat_face = null;
        Destroy(this.mat_eyes);
        this.mat_eyes = null;
        Destroy(this.mat_hair);
        this.mat_hair = null;
        Destroy(this.mat_acce);
        this.mat_acce = null;
        if (this.mat_itemL != null)
        {
            Destroy(this.mat_itemL);
            this.mat_itemL = null;
        }
        if (this.mat_itemR != null)
        {
            Destroy(this.mat_itemR);
            this.mat_itemR = null;
        }
        if (this.mat_itemH != null)
        {
            Destroy(this.mat_itemH);
            this.mat_itemH = null;
        }
    }
    //----------------------------------------------------------------
    //### マテリアル制御    
    //----------------------------------------------------------------
    private void material_Start()
    {
        // Writes the stature to every material once. Item materials assigned later get it from
        // their setters instead.
        this.mat_face.SetFloat(this.propId_Stature, this.stature);
        this.mat_eyes.SetFloat(this.propId_Stature, this.stature);
        this.mat_hair.SetFloat(this.propId_Stature, this.stature);
        this.mat_acce.SetFloat(this.propId_Stature, this.stature);

        this.mat_skin.SetFloat(this.propId_Stature, this.stature);
        this.mat_ling.SetFloat(this.propId_Stature, this.stature);
        this.mat_cstm.SetFloat(this.propId_Stature, this.stature);
        if (this.mat_itemL != null) this.mat_itemL.SetFloat(this.propId_Stature, this.stature);
        if (this.mat_itemR != null) this.mat_itemR.SetFloat(this.propId_Stature, this.stature);
        if (this.mat_itemH != null) this.mat_itemH.SetFloat(this.propId_Stature, this.stature);
    }

    //--------------------------------
    private void material_Update()
    {
        // Passes the world position of node_Root to every material each frame, so node_Root must
        // be assigned.
        Vector3 _WorldObjectRoot = this.node_Root.position;
        this.mat_face.SetVector(this.propId_WorldObjectRoot, _WorldObjectRoot);
        this.mat_eyes.SetVector(this.propId_WorldObjectRoot, _WorldObjectRoot);
        this.mat_hair.SetVector(this.propId_WorldObjectRoot, _WorldObjectRoot);
        this.mat_acce.SetVector(this.propId_WorldObjectRoot, _WorldObjectRoot);

        this.mat_skin.SetVector(this.propId_WorldObjectRoot, _WorldObjectRoot);
        this.mat_ling.SetVector(this.propId_WorldObjectRoot, _WorldObjectRoot);
        this.mat_cstm.SetVector(this.propId_WorldObjectRoot, _WorldObjectRoot);
        if (this.mat_itemL != null) this.mat_itemL.SetVector(this.propId_WorldObjectRoot, _WorldObjectRoot);
        if (this.mat_itemR != null) this.mat_itemR.SetVector(this.propId_WorldObjectRoot, _WorldObjectRoot);
        if (this.mat_itemH != null) this.mat_itemH.SetVector(this.propId_WorldObjectRoot, _WorldObjectRoot);

        // The wind speed maps the Animator value linearly: 0 gives 1, 0.5 gives 5.5 and 1 gives
        // 10. Only the costume and item materials receive it.
        float windValue = animator_body.GetFloat(this.animParam_material_value_02) * 9f + 1f;
        this.mat_cstm.SetFloat(this.propId_WindSpeed, windValue);
        if (this.mat_itemL != null) this.mat_itemL.SetFloat(this.propId_WindSpeed, windValue);
        if (this.mat_itemR != null) this.mat_itemR.SetFloat(this.propId_WindSpeed, windValue);
        if (this.mat_itemH != null) this.mat_itemH.SetFloat(this.propId_WindSpeed, windValue);

        // The item H material's PartsHide1 is set to 1 minus an Animator value each frame,
        // independent of the partsHide1 flag used for the costume.
        if (this.mat_itemH != null) this.mat_itemH.SetFloat(this.propId_PartsHide1, 1f - this.animator_body.GetFloat(this.animParam_material_value_03));
    }

    //----------------------------------------------------------------
    //### メッシュ（パーツ）の表示のオン/オフ
    //----------------------------------------------------------------
    private void partsHide_Set()
    {
        // Fetches the costume material if it is not cached yet, because the PartsHide setters can
        // call this method outside Start.
        if (this.mat_cstm == null) this.mat_cstm = this.mesh_cstm.GetComponent<Renderer>().material;
        // The flags map inversely for the shader: true writes 0 and false writes 1. L_H_Item's
        // active state follows partsHide1 directly.
        this.mat_cstm.SetFloat(this.propId_PartsHide1, partsHide1 ? 0 : 1);
        this.mat_cstm.SetFloat(this.propId_PartsHide2, partsHide2 ? 0 : 1);
        if (this.L_H_Item != null) this.L_H_Item.SetActive(partsHide1);
    }
    //----------------------------------------------------------------
    //### Aim開始処理							 
    //----------------------------------------------------------------
    private void aim_Start()
    {
        // Every log slot is seeded with the current target position, so the delayed read in
        // aim_Update starts at a real point. The current bone rotations are copied so the first
        // Slerps start from the pose rather than from an empty rotation.
        if (this.node_Target == null) this.node_Target = Camera.main.gameObject.transform;

        this.aim_targetPos = this.node_Target.position;

        for (int i = 0; i < this.aim_targetLog.Length; i++)
        {
            this.aim_targetLog[i] = this.aim_targetPos;
        }

        this.aim_rot_Spine = this.node_Spine.rotation;
        this.aim_rot_Chest = this.node_Chest.rotation;
        this.aim_rot_Neck = this.node_Neck.rotation;
        this.aim_rot_Head = this.node_Head.rotation;
        this.aim_rot_EyeL = this.node_EyeLookL.rotation;
        this.aim_rot_EyeR = this.node_EyeLookR.rotation;
    }
    //----------------------------------------------------------------
    //### Aim		
    //----------------------------------------------------------------
    private void aim_Update()
    {
        if (this.node_Target == null) this.node_Target = Camera.main.gameObject.transform;

        //--------------------------------
        // アニメーションステートから参照

        // エイムのウエイトを取得
        this.aim_weight_Body = this.animator_body.GetFloat(this.animParam_aim_weight_Body);
        // All weights and limits come from the body Animator every frame, so each controller state
        // can decide how much and how far the character aims. A body or head weight of 0 leaves
        // that pair of bones on its animated rotation.
        this.aim_weight_Head = this.animator_body.GetFloat(this.animParam_aim_weight_Head);
        this.aim_weight_Eyes = this.animator_body.GetFloat(this.animParam_aim_weight_Eyes);

        // エイムのリミットを取得
        this.aim_limit_B_XU = this.animator_body.GetFloat(this.animParam_aim_limit_B_XU);
        this.aim_limit_B_XD = this.animator_body.GetFloat(this.animParam_aim_limit_B_XD);
        this.aim_limit_B_YL = this.animator_body.GetFloat(this.animParam_aim_limit_B_YL);
        this.aim_limit_B_YR = this.animator_body.GetFloat(this.animParam_aim_limit_B_YR);
        this.aim_limit_H_XU = this.animator_body.GetFloat(this.animParam_aim_limit_H_XU);
        this.aim_limit_H_XD = this.animator_body.GetFloat(this.animParam_aim_limit_H_XD);
        this.aim_limit_H_YL = this.animator_body.GetFloat(this.animParam_aim_limit_H_YL);
        this.aim_limit_H_YR = this.animator_body.GetFloat(this.animParam_aim_limit_H_YR);

        //--------------------------------
        // 追従の制御	
        this.aim_followCount += Time.deltaTime;
        // Samples the target into the ring buffer about every 0.035 s. The write goes to the slot
        // just behind the read index and then the index advances, so the read slot always holds
        // the oldest sample. For example, with index 0 the write lands in slot 4, the index moves
        // to 1, and slot 1 was written four samples earlier.
        if (this.aim_followCount > aim_followInterval)
        {
            int _index = (this.aim_targeLogCurrentIndex + this.aim_targetLog.Length - 1) % this.aim_targetLog.Length;
            this.aim_targetLog[_index] = this.node_Target.position + this.node_TargetWorldOffset;
            this.aim_targeLogCurrentIndex++;
            this.aim_targeLogCurrentIndex %= this.aim_targetLog.Length;
            this.aim_followCount = 0f;
        }
        // Between samples the same delayed point is reused, so before smoothing the goal moves in
        // steps at the sampling rate.
        this.aim_targetPos = this.aim_targetLog[this.aim_targeLogCurrentIndex];

        this.aim_targetPos_X0Z = new Vector3(this.aim_targetPos.x, 0f, this.aim_targetPos.z); ;
        this.aim_targetPos_XZ = new Vector2(this.aim_targetPos.x, this.aim_targetPos.z);

        //--------------------------------
        // エイムの停止を制御
        Vector3 _spine0ToTarget = this.aim_targetPos_X0Z - new Vector3(this.node_Root.position.x, 0f, this.node_Root.position.z);
        // Stop test: yaw is measured from the root's forward to the flattened direction to the
        // target, and pitch is measured from the chest with Atan2 in radians. A target 2 m away
        // and 1 m above the chest gives atan2(1, 2) ≈ 0.46 rad, inside ±1.5, so aiming stays on.
        float _angY0ToTarget = Vector3.Angle(this.node_Root.forward, _spine0ToTarget);
        float _distX0ZToSpine1 = Vector2.Distance(this.aim_targetPos_XZ, new Vector2(this.node_Chest.position.x, this.node_Chest.position.z));
        float _angXSpine1ToTargetY = Mathf.Atan2(this.aim_targetPos.y - this.node_Chest.position.y, _distX0ZToSpine1);
        // Aim is on only while aim_stop is true and both angles are inside their limits. Outside
        // them the bones ease back through the smoothed rotations rather than snapping.
        if (this.aim_stop && _angY0ToTarget < aim_stopAng_Y && _angXSpine1ToTargetY > -1f * aim_stopAng_X && _angXSpine1ToTargetY < aim_stopAng_X)
        {
            this.aim_on = true;
        }
        else
        {
            this.aim_on = false;
        }

        float _aim_followSpeed_B = Time.deltaTime * aim_followSpeed_B;
        float _aim_followSpeed_H = Time.deltaTime * aim_followSpeed_H;
        float _aim_followSpeed_E = Time.deltaTime * aim_followSpeed_E;

        //--------------------------------
        // Local Rotate
        Quaternion _rot;
        //----------------
        // B  
        if (this.aim_on)
        {
            // Every bone follows the same three steps. First a goal is chosen: the clamped aim
            // from Rot, or the animated rotation when aim is off. Next the smoothed rotation moves
            // toward that goal at the follow speed. Finally the bone is blended from its animated
            // rotation toward the smoothed one by the Animator weight times the bone's rate.
            _rot = Rot(this.node_Spine, this.aim_limit_B_XU, this.aim_limit_B_XD, this.aim_limit_B_YL, this.aim_limit_B_YR);
        }
        else
        {
            _rot = this.node_Spine.rotation;
        }
        this.aim_rot_Spine = Quaternion.Slerp(this.aim_rot_Spine, _rot, _aim_followSpeed_B);
        this.node_Spine.rotation = Quaternion.Slerp(this.node_Spine.rotation, this.aim_rot_Spine, this.aim_weight_Body * aim_rate_Spine);
        //----------------
        // B1
        if (this.aim_on)
        {
            _rot = Rot(this.node_Chest, this.aim_limit_B_XU, this.aim_limit_B_XD, this.aim_limit_B_YL, this.aim_limit_B_YR);
        }
        else
        {
            _rot = this.node_Chest.rotation;
        }
        this.aim_rot_Chest = Quaternion.Slerp(this.aim_rot_Chest, _rot, _aim_followSpeed_B);
        this.node_Chest.rotation = Quaternion.Slerp(this.node_Chest.rotation, this.aim_rot_Chest, this.aim_weight_Body * aim_rate_Chest);
        //----------------
        // H   
        if (this.aim_on)
        {
            // The neck and head use the head limits and head follow speed instead of the body
            // ones.
            _rot = Rot(this.node_Neck, this.aim_limit_H_XU, this.aim_limit_H_XD, this.aim_limit_H_YL, this.aim_limit_H_YR);
        }
        else
        {
            _rot = this.node_Neck.rotation;
        }
        this.aim_rot_Neck = Quaternion.Slerp(this.aim_rot_Neck, _rot, _aim_followSpeed_H);
        this.node_Neck.rotation = Quaternion.Slerp(this.node_Neck.rotation, this.aim_rot_Neck, this.aim_weight_Head * aim_rate_Neck);
        //----------------
        // H1   
        if (this.aim_on)
        {
            _rot = Rot(this.node_Head, this.aim_limit_H_XU, this.aim_limit_H_XD, this.aim_limit_H_YL, this.aim_limit_H_YR);
        }
        else
        {
            _rot = this.node_Head.rotation;
        }
        this.aim_rot_Head = Quaternion.Slerp(this.aim_rot_Head, _rot, _aim_followSpeed_H);
        this.node_Head.rotation = Quaternion.Slerp(this.node_Head.rotation, this.aim_rot_Head, this.aim_weight_Head * aim_rate_Head);
        //----------------
        //空→空PV→目玉
        if (this.aim_on)
        {
            // The eye goal looks from the left aim pivot to the target, using the pivot's forward
            // as the up hint. It is weighted by aim_weight_Eyes against the animated eye-look
            // rotation before smoothing, and the smoothed result is written in full with no
            // further blend.
            _rot = Quaternion.LookRotation(aim_targetPos - this.node_AimRootL.position, this.node_AimRootL.forward);
        }
        else
        {
            _rot = this.node_EyeLookL.rotation;
        }
        _rot = Quaternion.Slerp(this.node_EyeLookL.rotation, _rot, this.aim_weight_Eyes);
        this.aim_rot_EyeL = Quaternion.Slerp(this.aim_rot_EyeL, _rot, _aim_followSpeed_E);
        this.node_EyeLookL.rotation = this.aim_rot_EyeL;
        //--
        if (this.aim_on)
        {
            _rot = Quaternion.LookRotation(aim_targetPos - this.node_AimRootR.position, this.node_AimRootR.forward);
        }
        else
        {
            _rot = this.node_EyeLookR.rotation;
        }
        _rot = Quaternion.Slerp(this.node_EyeLookR.rotation, _rot, this.aim_weight_Eyes);
        this.aim_rot_EyeR = Quaternion.Slerp(this.aim_rot_EyeR, _rot, _aim_followSpeed_E);
        this.node_EyeLookR.rotation = this.aim_rot_EyeR;

        // After all aimed bones are written, any handler attached to the base-class onPostAim
        // event is called with this component.
        if (this.onPostAim != null) this.onPostAim(this);
    }

    //----------------
    //回転の計算
    private Quaternion Rot(Transform node, float limit_Xu, float limit_Xd, float limit_YL, float limit_YR)
    {
        //--------------------------------
        // Root補正	
        Vector3 _pos = node.position;
        // Returns a world rotation that turns node toward the delayed target by a clamped yaw and
        // pitch. Yaw is the angle between the root's forward and the flattened direction from node
        // to target, signed by the cross product so targets on the left come out negative,
        // matching the negative YL limits. Pitch is the elevation in degrees. A target 2 m
        // straight ahead and 1 m up gives yaw 0 and pitch atan2(1, 2) ≈ 26.6°, which stays under a
        // 30° upper limit.
        Vector3 _rootF = this.node_Root.forward;
        Vector3 _spineToTarget = this.aim_targetPos_X0Z - new Vector3(_pos.x, 0f, _pos.z);
        Vector3 _crossY = Vector3.Cross(_rootF, _spineToTarget);
        float _angY = Vector3.Angle(_rootF, _spineToTarget) * (_crossY.y < 0f ? -1 : 1);
        float _distX0Z = Vector2.Distance(this.aim_targetPos_XZ, new Vector2(_pos.x, _pos.z));
        float _angX = Mathf.Atan2(this.aim_targetPos.y - _pos.y, _distX0Z) * Mathf.Rad2Deg;
        //------------------------------
        if (_angY < limit_YL) _angY = limit_YL;
        if (_angY > limit_YR) _angY = limit_YR;
        if (_angX > limit_Xu) _angX = limit_Xu;
        if (_angX < limit_Xd) _angX = limit_Xd;
        // The pitch axis is the horizontal axis perpendicular to the target direction, blended 30%
        // of the way toward it from the root's -right. Pitch therefore tilts mostly about the
        // body's own side axis.
        _crossY = Vector3.Cross(_spineToTarget, Vector3.up);
        _crossY = Vector3.Slerp(-this.node_Root.right, _crossY, 0.3f);
        // Starting from the node's current world rotation, yaw is applied about world up and then
        // pitch about the blended axis.
        return Quaternion.AngleAxis(_angX, _crossY) * Quaternion.AngleAxis(_angY, Vector3.up) * node.rotation;
    }

    //----------------------------------------------------------------
    //### Look開始処理							 
    //----------------------------------------------------------------
    private void look_Start()
    {
        // Converts the inspector table once into the units and signs that look_Update expects. For
        // example, look_L_p30_posX 0.914 becomes -0.00914, look_L_p30_posZ -0.52 becomes -0.0052,
        // and look_L_p30_rotY 18.05 becomes -18.05. A second call would convert the values again.
        this.look_L_p30_posX = -0.01f * this.look_L_p30_posX;
        this.look_L_p60_posX = -0.01f * this.look_L_p60_posX;
        this.look_L_m30_posX = -0.01f * this.look_L_m30_posX;
        this.look_L_m60_posX = -0.01f * this.look_L_m60_posX;
        this.look_R_p30_posX = -0.01f * this.look_R_p30_posX;
        this.look_R_p60_posX = -0.01f * this.look_R_p60_posX;
        this.look_R_m30_posX = -0.01f * this.look_R_m30_posX;
        this.look_R_m60_posX = -0.01f * this.look_R_m60_posX;

        this.look_L_p30_posZ = 0.01f * this.look_L_p30_posZ;
        this.look_L_p60_posZ = 0.01f * this.look_L_p60_posZ;
        this.look_L_m30_posZ = 0.01f * this.look_L_m30_posZ;
        this.look_L_m60_posZ = 0.01f * this.look_L_m60_posZ;
        this.look_R_p30_posZ = 0.01f * this.look_R_p30_posZ;
        this.look_R_p60_posZ = 0.01f * this.look_R_p60_posZ;
        this.look_R_m30_posZ = 0.01f * this.look_R_m30_posZ;
        this.look_R_m60_posZ = 0.01f * this.look_R_m60_posZ;

        this.look_L_p30_rotY = -1f * this.look_L_p30_rotY;
        this.look_L_p60_rotY = -1f * this.look_L_p60_rotY;
        this.look_L_m30_rotY = -1f * this.look_L_m30_rotY;
        this.look_L_m60_rotY = -1f * this.look_L_m60_rotY;
        this.look_R_p30_rotY = -1f * this.look_R_p30_rotY;
        this.look_R_p60_rotY = -1f * this.look_R_p60_rotY;
        this.look_R_m30_rotY = -1f * this.look_R_m30_rotY;
        this.look_R_m60_rotY = -1f * this.look_R_m60_rotY;

        this.look_L_p20_posY = 0.01f * this.look_L_p20_posY;
        this.look_L_p40_posY = 0.01f * this.look_L_p40_posY;
        this.look_L_m20_posY = 0.01f * this.look_L_m20_posY;
        this.look_L_m40_posY = 0.01f * this.look_L_m40_posY;
        this.look_R_p20_posY = 0.01f * this.look_R_p20_posY;
        this.look_R_p40_posY = 0.01f * this.look_R_p40_posY;
        this.look_R_m20_posY = 0.01f * this.look_R_m20_posY;
        this.look_R_m40_posY = 0.01f * this.look_R_m40_posY;

        this.look_L_p20_posZ = 0.01f * this.look_L_p20_posZ;
        this.look_L_p40_posZ = 0.01f * this.look_L_p40_posZ;
        this.look_L_m20_posZ = 0.01f * this.look_L_m20_posZ;
        this.look_L_m40_posZ = 0.01f * this.look_L_m40_posZ;
        this.look_R_p20_posZ = 0.01f * this.look_R_p20_posZ;
        this.look_R_p40_posZ = 0.01f * this.look_R_p40_posZ;
        this.look_R_m20_posZ = 0.01f * this.look_R_m20_posZ;
        this.look_R_m40_posZ = 0.01f * this.look_R_m40_posZ;

        this.node_eye_L_DefaultPos = this.node_eye_L.localPosition;
        this.node_eye_R_DefaultPos = this.node_eye_R.localPosition;
    }

    //----------------------------------------------------------------
    //### Look		
    //----------------------------------------------------------------
    private void look_Update()
    {
        //--------------------------------
        //目パチ制御
        this.swim_count += Time.deltaTime;
        // Every swim_interval seconds (0.4 to 0.8 by default) new random offsets are drawn. They
        // are added only to the angles used for the table lookup below, so they move the eye nodes
        // without rotating the eye-look nodes.
        if (this.swim_count > this.swim_interval)
        {
            this.swim_count = 0f;
            this.swim_interval = UnityEngine.Random.Range(this.swim_interval_min, this.swim_interval_max);
            this.swim_X = UnityEngine.Random.Range(-1f * this.swim_rotation_X_max, this.swim_rotation_X_max);
            this.swim_Y = UnityEngine.Random.Range(-1f * this.swim_rotation_Y_max, this.swim_rotation_Y_max);
        }

        //--------------------------
        // 目玉制御
        Vector2 angle_EyeL = (Vector2)this.node_EyeLookL.localEulerAngles;
        // Reads the eye-look rotations that aim_Update left. localEulerAngles lies in 0..360, so
        // values of 180 and above are shifted by -360 into -180..180; for example, 350 becomes
        // -10.
        Vector2 angle_EyeR = (Vector2)this.node_EyeLookR.localEulerAngles;
        Vector2 pitchYaw_EyeL;
        pitchYaw_EyeL.x = 180 <= angle_EyeL.x ? angle_EyeL.x - 360 : angle_EyeL.x; // 角度を正負に分ける
        pitchYaw_EyeL.y = 180 <= angle_EyeL.y ? angle_EyeL.y - 360 : angle_EyeL.y; // 角度を正負に分ける
        Vector2 pitchYaw_EyeR;
        pitchYaw_EyeR.x = 180 <= angle_EyeR.x ? angle_EyeR.x - 360 : angle_EyeR.x; // 角度を正負に分ける
        pitchYaw_EyeR.y = 180 <= angle_EyeR.y ? angle_EyeR.y - 360 : angle_EyeR.y; // 角度を正負に分ける

        //---
        pitchYaw_EyeL.x += this.swim_X;
        pitchYaw_EyeL.y += this.swim_Y;
        pitchYaw_EyeR.x += this.swim_X;
        pitchYaw_EyeR.y += this.swim_Y;

        Vector3 work_EyeL = Vector3.zero;
        Vector2 workPosZL = Vector2.zero;
        Vector2 workRotL = Vector2.zero;
        Vector3 work_EyeR = Vector3.zero;
        Vector2 workPosZR = Vector2.zero;
        Vector2 workRotR = Vector2.zero;

        //---Y当たり判定
        if (pitchYaw_EyeL.y == 0f)
        {
            work_EyeL.x = 0f;
            workPosZL.y = 0f;
            workRotL.y = 0f;
        }
        else if (pitchYaw_EyeL.y <= 0f && pitchYaw_EyeL.y >= -30f)
        {
            // Yaw drives the X position, one Z share and the Y rotation through piecewise linear
            // interpolation. From 0 to ∓30 it blends from rest to the 30 entry, from ∓30 to ∓60 it
            // blends from the 30 entry to the 60 entry, and beyond ∓60 it holds the 60 entry.
            // Negative yaw reads the p-named values and positive yaw the m-named ones.
            float rate = pitchYaw_EyeL.y / -30;
            work_EyeL.x = Mathf.Lerp(0f, this.look_L_p30_posX, rate);
            workPosZL.y = Mathf.Lerp(0f, this.look_L_p30_posZ, rate);
            workRotL.y = Mathf.Lerp(0f, this.look_L_p30_rotY, rate);
        }
        else if (pitchYaw_EyeL.y >= 0f && pitchYaw_EyeL.y <= 30f)
        {
            float rate = pitchYaw_EyeL.y / 30;
            work_EyeL.x = Mathf.Lerp(0f, this.look_L_m30_posX, rate);
            workPosZL.y = Mathf.Lerp(0f, this.look_L_m30_posZ, rate);
            workRotL.y = Mathf.Lerp(0f, this.look_L_m30_rotY, rate);
        }
        else if (pitchYaw_EyeL.y <= -30f && pitchYaw_EyeL.y >= -60f)
        {
            // Example: a yaw of -45 gives rate 45/30 - 1 = 0.5, so X lies halfway between the
            // converted p30 value (-0.00914) and p60 value (-0.012), at -0.01057.
            float rate = pitchYaw_EyeL.y / -30 - 1f;
            work_EyeL.x = Mathf.Lerp(this.look_L_p30_posX, this.look_L_p60_posX, rate);
            workPosZL.y = Mathf.Lerp(this.look_L_p30_posZ, this.look_L_p60_posZ, rate);
            workRotL.y = Mathf.Lerp(this.look_L_p30_rotY, this.look_L_p60_rotY, rate);
        }
        else if (pitchYaw_EyeL.y >= 30f && pitchYaw_EyeL.y <= 60f)
        {
            float rate = pitchYaw_EyeL.y / 30 - 1f;
            work_EyeL.x = Mathf.Lerp(this.look_L_m30_posX, this.look_L_m60_posX, rate);
            workPosZL.y = Mathf.Lerp(this.look_L_m30_posZ, this.look_L_m60_posZ, rate);
            workRotL.y = Mathf.Lerp(this.look_L_m30_rotY, this.look_L_m60_rotY, rate);
        }
        else if (pitchYaw_EyeL.y <= -60f)
        {
            work_EyeL.x = this.look_L_p60_posX;
            workPosZL.y = this.look_L_p60_posZ;
            workRotL.y = this.look_L_p60_rotY;
        }
        else if (pitchYaw_EyeL.y >= 60f)
        {
            work_EyeL.x = this.look_L_m60_posX;
            workPosZL.y = this.look_L_m60_posZ;
            workRotL.y = this.look_L_m60_rotY;
        }

        //---
        if (pitchYaw_EyeR.y == 0f)
        {
            work_EyeR.x = 0f;
            workPosZR.y = 0f;
            workRotR.y = 0f;
        }
        else if (pitchYaw_EyeR.y <= 0f && pitchYaw_EyeR.y >= -30f)
        {
            // The right eye uses the same scheme with its own entries, which by default mirror the
            // left eye's with p and m swapped and the sign flipped.
            float rate = pitchYaw_EyeR.y / -30;
            work_EyeR.x = Mathf.Lerp(0f, this.look_R_p30_posX, rate);
            workPosZR.y = Mathf.Lerp(0f, this.look_R_p30_posZ, rate);
            workRotR.y = Mathf.Lerp(0f, this.look_R_p30_rotY, rate);
        }
        else if (pitchYaw_EyeR.y >= 0f && pitchYaw_EyeR.y <= 30f)
        {
            float rate = pitchYaw_EyeR.y / 30;
            work_EyeR.x = Mathf.Lerp(0f, this.look_R_m30_posX, rate);
            workPosZR.y = Mathf.Lerp(0f, this.look_R_m30_posZ, rate);
            workRotR.y = Mathf.Lerp(0f, this.look_R_m30_rotY, rate);
        }
        else if (pitchYaw_EyeR.y <= -30f && pitchYaw_EyeR.y >= -60f)
        {
            float rate = pitchYaw_EyeR.y / -30 - 1f;
            work_EyeR.x = Mathf.Lerp(this.look_R_p30_posX, this.look_R_p60_posX, rate);
            workPosZR.y = Mathf.Lerp(this.look_R_p30_posZ, this.look_R_p60_posZ, rate);
            workRotR.y = Mathf.Lerp(this.look_R_p30_rotY, this.look_R_p60_rotY, rate);
        }
        else if (pitchYaw_EyeR.y >= 30f && pitchYaw_EyeR.y <= 60f)
        {
            float rate = pitchYaw_EyeR.y / 30 - 1f;
            work_EyeR.x = Mathf.Lerp(this.look_R_m30_posX, this.look_R_m60_posX, rate);
            workPosZR.y = Mathf.Lerp(this.look_R_m30_posZ, this.look_R_m60_posZ, rate);
            workRotR.y = Mathf.Lerp(this.look_R_m30_rotY, this.look_R_m60_rotY, rate);
        }
        else if (pitchYaw_EyeR.y <= -60f)
        {
            work_EyeR.x = this.look_R_p60_posX;
            workPosZR.y = this.look_R_p60_posZ;
            workRotR.y = this.look_R_p60_rotY;
        }
        else if (pitchYaw_EyeR.y >= 60f)
        {
            work_EyeR.x = this.look_R_m60_posX;
            workPosZR.y = this.look_R_m60_posZ;
            workRotR.y = this.look_R_m60_rotY;
        }

        //---X当たり判定
        if (pitchYaw_EyeL.x == 0f)
        {
            work_EyeL.y = 0f;
            workPosZL.x = 0f;
            workRotL.x = 0f;
        }
        else if (pitchYaw_EyeL.x >= 0f && pitchYaw_EyeL.x <= 20f)
        {
            // Pitch drives the Y position, the other Z share and the X rotation, with breakpoints
            // at 20 and 40; positive pitch reads the p-named values and negative pitch the m-named
            // ones. For example, a pitch of 10 gives rate 0.5 and Y = -0.00375 × 0.5 = -0.001875.
            float rate = pitchYaw_EyeL.x / 20;
            work_EyeL.y = Mathf.Lerp(0f, this.look_L_p20_posY, rate);
            workPosZL.x = Mathf.Lerp(0f, this.look_L_p20_posZ, rate);
            workRotL.x = Mathf.Lerp(0f, this.look_L_p20_rotX, rate);
        }
        else if (pitchYaw_EyeL.x <= 0f && pitchYaw_EyeL.x >= -20f)
        {
            float rate = pitchYaw_EyeL.x / -20;
            work_EyeL.y = Mathf.Lerp(0f, this.look_L_m20_posY, rate);
            workPosZL.x = Mathf.Lerp(0f, this.look_L_m20_posZ, rate);
            workRotL.x = Mathf.Lerp(0f, this.look_L_m20_rotX, rate);
        }
        else if (pitchYaw_EyeL.x >= 20f && pitchYaw_EyeL.x <= 40f)
        {
            float rate = pitchYaw_EyeL.x / 20 - 1f;
            work_EyeL.y = Mathf.Lerp(this.look_L_p20_posY, this.look_L_p40_posY, rate);
            workPosZL.x = Mathf.Lerp(this.look_L_p20_posZ, this.look_L_p40_posZ, rate);
            workRotL.x = Mathf.Lerp(this.look_L_p20_rotX, this.look_L_p40_rotX, rate);
        }
        else if (pitchYaw_EyeL.x <= -20f && pitchYaw_EyeL.x >= -40f)
        {
            float rate = pitchYaw_EyeL.x / -20 - 1f;
            work_EyeL.y = Mathf.Lerp(this.look_L_m20_posY, this.look_L_m40_posY, rate);
            workPosZL.x = Mathf.Lerp(this.look_L_m20_posZ, this.look_L_m40_posZ, rate);
            workRotL.x = Mathf.Lerp(this.look_L_m20_rotX, this.look_L_m40_rotX, rate);
        }
        else if (pitchYaw_EyeL.x >= 40f)
        {
            work_EyeL.y = this.look_L_p40_posY;
            workPosZL.x = this.look_L_p40_posZ;
            workRotL.x = this.look_L_p40_rotX;
        }
        else if (pitchYaw_EyeL.x <= -40f)
        {
            work_EyeL.y = this.look_L_m40_posY;
            workPosZL.x = this.look_L_m40_posZ;
            workRotL.x = this.look_L_m40_rotX;
        }

        //---
        if (pitchYaw_EyeR.x == 0f)
        {
            work_EyeR.y = 0f;
            workPosZR.x = 0f;
            workRotR.x = 0f;
        }
        else if (pitchYaw_EyeR.x >= 0f && pitchYaw_EyeR.x <= 20f)
        {
            float rate = pitchYaw_EyeR.x / 20;
            work_EyeR.y = Mathf.Lerp(0f, this.look_R_p20_posY, rate);
            workPosZR.x = Mathf.Lerp(0f, this.look_R_p20_posZ, rate);
            workRotR.x = Mathf.Lerp(0f, this.look_R_p20_rotX, rate);
        }
        else if (pitchYaw_EyeR.x <= 0f && pitchYaw_EyeR.x >= -20f)
        {
            float rate = pitchYaw_EyeR.x / -20;
            work_EyeR.y = Mathf.Lerp(0f, this.look_R_m20_posY, rate);
            workPosZR.x = Mathf.Lerp(0f, this.look_R_m20_posZ, rate);
            workRotR.x = Mathf.Lerp(0f, this.look_R_m20_rotX, rate);
        }
        else if (pitchYaw_EyeR.x >= 20f && pitchYaw_EyeR.x <= 40f)
        {
            float rate = pitchYaw_EyeR.x / 20 - 1f;
            work_EyeR.y = Mathf.Lerp(this.look_R_p20_posY, this.look_R_p40_posY, rate);
            workPosZR.x = Mathf.Lerp(this.look_R_p20_posZ, this.look_R_p40_posZ, rate);
            workRotR.x = Mathf.Lerp(this.look_R_p20_rotX, this.look_R_p40_rotX, rate);
        }
        else if (pitchYaw_EyeR.x <= -20f && pitchYaw_EyeR.x >= -40f)
        {
            float rate = pitchYaw_EyeR.x / -20 - 1f;
            work_EyeR.y = Mathf.Lerp(this.look_R_m20_posY, this.look_R_m40_posY, rate);
            workPosZR.x = Mathf.Lerp(this.look_R_m20_posZ, this.look_R_m40_posZ, rate);
            workRotR.x = Mathf.Lerp(this.look_R_m20_rotX, this.look_R_m40_rotX, rate);
        }
        else if (pitchYaw_EyeR.x >= 40f)
        {
            work_EyeR.y = this.look_R_p40_posY;
            workPosZR.x = this.look_R_p40_posZ;
            workRotR.x = this.look_R_p40_rotX;
        }
        else if (pitchYaw_EyeR.x <= -40f)
        {
            work_EyeR.y = this.look_R_m40_posY;
            workPosZR.x = this.look_R_m40_posZ;
            workRotR.x = this.look_R_m40_rotX;
        }

        // The Z offset is the sum of the pitch and yaw contributions.
        work_EyeL.z = workPosZL.x + workPosZL.y;
        work_EyeR.z = workPosZR.x + workPosZR.y;

        //-----------
        this.node_eye_L.localPosition = this.node_eye_L_DefaultPos + work_EyeL;
        // Position is the rest position plus the offset, and rotation is set absolutely each
        // frame. This replaces any animated local rotation of the eye nodes, and the Z rotation is
        // always 0.
        this.node_eye_R.localPosition = this.node_eye_R_DefaultPos + work_EyeR;
        this.node_eye_L.localEulerAngles = new Vector3(workRotL.x, workRotL.y, 0f);
        this.node_eye_R.localEulerAngles = new Vector3(workRotR.x, workRotR.y, 0f);
    }

    //----------------------------------------------------------------
    //### Add開始処理							 
    //----------------------------------------------------------------
    private void addMotion_Start()
    {
        // The accent hashes include the layer name because addMotion_Update compares them with
        // fullPathHash.
        this.animLayer_accent = this.animator_body.GetLayerIndex("Add_Accent");
        this.animParam_layer_weight_Body1 = Animator.StringToHash("layer_weight_Body1");

        this.animStat_accent = new int[7];
        this.animStat_accent[0] = Animator.StringToHash("Add_Accent.accent_00");
        this.animStat_accent[1] = Animator.StringToHash("Add_Accent.accent_01");
        this.animStat_accent[2] = Animator.StringToHash("Add_Accent.accent_02");
        this.animStat_accent[3] = Animator.StringToHash("Add_Accent.accent_03");
        this.animStat_accent[4] = Animator.StringToHash("Add_Accent.accent_04");
        this.animStat_accent[5] = Animator.StringToHash("Add_Accent.accent_05");
        this.animStat_accent[6] = Animator.StringToHash("Add_Accent.accent_06");
    }

    //----------------------------------------------------------------
    //### Add		
    //----------------------------------------------------------------
    private void addMotion_Update()
    {
        // The layer weight is set each frame before the state check.
        this.animator_body.SetLayerWeight(this.animLayer_accent, 1f - this.animator_body.GetFloat(this.animParam_layer_weight_Body1));

        // When the accent layer is in accent_00, it jumps with no blend to a random accent from 1
        // to 6; the integer form of Random.Range excludes 7.
        if (this.animator_body.GetCurrentAnimatorStateInfo(this.animLayer_accent).fullPathHash.Equals(this.animStat_accent[0]))
        {
            var _animNumber = UnityEngine.Random.Range(1, 7);
            this.animator_body.CrossFadeInFixedTime(this.animStat_accent[_animNumber], 0f);
        }
    }

    //----------------------------------------------------------------
    //### 表情開始処理							 
    //----------------------------------------------------------------
    private void facial_Start()
    {
        // Looks up the layers and hashes that facial_Update uses. The expression hashes are short
        // state names, and they are always passed to CrossFadeInFixedTime together with an
        // explicit layer.
        this.animLayer_eyes = this.animator_head.GetLayerIndex("Layer_Eye");
        this.animLayer_mouth = this.animator_head.GetLayerIndex("Layer_Mouth");
        this.animLayer_speak = this.animator_body.GetLayerIndex("Add_Speak");
        this.animParam_layer_weight_Eyes = Animator.StringToHash("layer_weight_Eyes");
        this.animParam_layer_weight_Mouth = Animator.StringToHash("layer_weight_Mouth");
        this.animParam_lipSync_A = Animator.StringToHash("lipSync_A");
        this.animParam_lipSync_I = Animator.StringToHash("lipSync_I");
        this.animParam_lipSync_U = Animator.StringToHash("lipSync_U");
        this.animParam_lipSync_E = Animator.StringToHash("lipSync_E");
        this.animParam_lipSync_O = Animator.StringToHash("lipSync_O");
        this.animParam_lipSync_N = Animator.StringToHash("lipSync_N");
        this.animParam_layer_weight_Body2 = Animator.StringToHash("layer_weight_Body2");
        this.animStat_eyes = new int[10];
        this.animStat_eyes[0] = Animator.StringToHash("pain_ep");
        this.animStat_eyes[1] = Animator.StringToHash("joy_ep");
        this.animStat_eyes[2] = Animator.StringToHash("angry_ep");
        this.animStat_eyes[3] = Animator.StringToHash("sad_ep");
        this.animStat_eyes[4] = Animator.StringToHash("happy_ep");
        this.animStat_eyes[5] = Animator.StringToHash("surprise_ep");
        this.animStat_eyes[6] = Animator.StringToHash("serious_ep");
        this.animStat_eyes[7] = Animator.StringToHash("tired_ep");
        this.animStat_eyes[8] = Animator.StringToHash("disappointment_ep");
        this.animStat_eyes[9] = Animator.StringToHash("fear_ep");
        this.animStat_mouth = new int[20];
        this.animStat_mouth[0] = Animator.StringToHash("pain_mi");
        this.animStat_mouth[1] = Animator.StringToHash("joy_mi");
        this.animStat_mouth[2] = Animator.StringToHash("angry_mi");
        this.animStat_mouth[3] = Animator.StringToHash("sad_mi");
        this.animStat_mouth[4] = Animator.StringToHash("happy_mi");
        this.animStat_mouth[5] = Animator.StringToHash("surprise_mi");
        this.animStat_mouth[6] = Animator.StringToHash("serious_mi");
        this.animStat_mouth[7] = Animator.StringToHash("tired_mi");
        this.animStat_mouth[8] = Animator.StringToHash("disappointment_mi");
        this.animStat_mouth[9] = Animator.StringToHash("fear_mi");
        this.animStat_mouth[10] = Animator.StringToHash("pain_mp");
        this.animStat_mouth[11] = Animator.StringToHash("joy_mp");
        this.animStat_mouth[12] = Animator.StringToHash("angry_mp");
        this.animStat_mouth[13] = Animator.StringToHash("sad_mp");
        this.animStat_mouth[14] = Animator.StringToHash("happy_mp");
        this.animStat_mouth[15] = Animator.StringToHash("surprise_mp");
        this.animStat_mouth[16] = Animator.StringToHash("serious_mp");
        this.animStat_mouth[17] = Animator.StringToHash("tired_mp");
        this.animStat_mouth[18] = Animator.StringToHash("disappointment_mp");
        this.animStat_mouth[19] = Animator.StringToHash("fear_mp");
        this.animStat_speak = new int[2];
        this.animStat_speak[0] = Animator.StringToHash("speak00");
        this.animStat_speak[1] = Animator.StringToHash("speak01");

        // The first blink interval is drawn here so the first blink waits a random time instead of
        // firing on the first frame.
        this.wink_interval = UnityEngine.Random.Range(this.wink_interval_min, this.wink_interval_max);

        this.propId_BlushPower = Shader.PropertyToID("_BlushPower");
        this.propId_DarkPower = Shader.PropertyToID("_DarkPower");
        this.propId_TearPower = Shader.PropertyToID("_TearPower");
        this.propId_SpherePower = Shader.PropertyToID("_SpherePower");
        this.propId_SphereAnime = Shader.PropertyToID("_SphereAnime");
        this.propId_DirtPower = Shader.PropertyToID("_DirtPower");
        this.propId_DamagePower = Shader.PropertyToID("_DamagePower");
        this.propId_SweatPower = Shader.PropertyToID("_SweatPower");
    }

    //----------------------------------------------------------------
    //### 表情		
    //----------------------------------------------------------------
    private void facial_Update()
    {
        //--------------------------------
        // 目の表情

        //-------------------
        // レイヤーの制御
        this.animator_head.SetLayerWeight(this.animLayer_eyes, animator_body.GetFloat(this.animParam_layer_weight_Eyes));
        // Each frame, the eye and mouth layer weights on the head Animator are copied from body
        // Animator parameters.
        this.animator_head.SetLayerWeight(this.animLayer_mouth, animator_body.GetFloat(this.animParam_layer_weight_Mouth));

        //-------------------
        // 表情モーションの切り替え
        if (this.facial_id_mouth != this.facial_id_pre_mouth) animator_head.CrossFadeInFixedTime(this.animStat_mouth[this.facial_id_mouth], 0.2f, this.animLayer_mouth);
        // An expression change cross-fades to the new eye state in 0.08 s and restarts the blink
        // timer. Otherwise, once the random interval passes, a blink re-enters the same eye state
        // with a 0.04 s fade. The ids are recorded afterwards so each change fires only once.
        if (this.facial_id_eyes != this.facial_id_pre_eyes)
        {
            animator_head.CrossFadeInFixedTime(this.animStat_eyes[this.facial_id_eyes], 0.08f, this.animLayer_eyes);
            this.wink_count = 0;
        }
        else
        {
            // まばたき
            this.wink_count += Time.deltaTime;
            if (this.wink_count > this.wink_interval)
            {
                this.wink_count = 0;
                this.wink_interval = UnityEngine.Random.Range(this.wink_interval_min, this.wink_interval_max);
                animator_head.CrossFadeInFixedTime(this.animStat_eyes[this.facial_id_eyes], 0.04f, this.animLayer_eyes);
            }
        }
        this.facial_id_pre_eyes = this.facial_id_eyes;
        this.facial_id_pre_mouth = this.facial_id_mouth;

        //-------------------
        // 台詞モーションの制御
        this.facial_lipSync_count -= Time.deltaTime;
        // Lip sync samples the input every 0.09 s and eases toward it. After each sample mag
        // restarts at 0 and rises by 3.6 per second, and each frame lerps from the previous
        // frame's value. Moving from 0 toward 1 at 60 fps, the first frames give 0.06 and then
        // about 0.17.
        if (this.facial_lipSync_count <= 0f)
        {
            this.facial_lipSync_des[0] = this.facial_lipSync[0];
            this.facial_lipSync_des[1] = this.facial_lipSync[1];
            this.facial_lipSync_des[2] = this.facial_lipSync[2];
            this.facial_lipSync_des[3] = this.facial_lipSync[3];
            this.facial_lipSync_des[4] = this.facial_lipSync[4];
            this.facial_lipSync_count = 0.09f;
            this.facial_lipSync_mag = 0f;
        }
        this.facial_lipSync_mag += Time.deltaTime * 3.6f;
        this.facial_lipSync_mag = Mathf.Clamp01(this.facial_lipSync_mag);

        this.facial_lipSync_work[0] = Mathf.Lerp(this.facial_lipSync_pre[0], this.facial_lipSync_des[0], this.facial_lipSync_mag);
        this.facial_lipSync_work[1] = Mathf.Lerp(this.facial_lipSync_pre[1], this.facial_lipSync_des[1], this.facial_lipSync_mag);
        this.facial_lipSync_work[2] = Mathf.Lerp(this.facial_lipSync_pre[2], this.facial_lipSync_des[2], this.facial_lipSync_mag);
        this.facial_lipSync_work[3] = Mathf.Lerp(this.facial_lipSync_pre[3], this.facial_lipSync_des[3], this.facial_lipSync_mag);
        this.facial_lipSync_work[4] = Mathf.Lerp(this.facial_lipSync_pre[4], this.facial_lipSync_des[4], this.facial_lipSync_mag);

        // Sum of the five smoothed vowels. N receives 1 minus this sum, so with every vowel at 0,
        // N is 1.
        float lipSync_N = facial_lipSync_work[0] + facial_lipSync_work[1] + facial_lipSync_work[2] + facial_lipSync_work[3] + facial_lipSync_work[4];

        this.animator_head.SetFloat(this.animParam_lipSync_A, this.facial_lipSync_work[0] * aim_stopAng_X);
        this.animator_head.SetFloat(this.animParam_lipSync_I, this.facial_lipSync_work[1] * aim_stopAng_X);
        this.animator_head.SetFloat(this.animParam_lipSync_U, this.facial_lipSync_work[2] * aim_stopAng_X);
        this.animator_head.SetFloat(this.animParam_lipSync_E, this.facial_lipSync_work[3] * aim_stopAng_X);
        this.animator_head.SetFloat(this.animParam_lipSync_O, this.facial_lipSync_work[4] * aim_stopAng_X);
        this.animator_head.SetFloat(this.animParam_lipSync_N, 1f - lipSync_N);

        this.facial_lipSync_pre[0] = this.facial_lipSync_work[0];
        this.facial_lipSync_pre[1] = this.facial_lipSync_work[1];
        this.facial_lipSync_pre[2] = this.facial_lipSync_work[2];
        this.facial_lipSync_pre[3] = this.facial_lipSync_work[3];
        this.facial_lipSync_pre[4] = this.facial_lipSync_work[4];

        // 口が開いているかで話しているかを判定
        if (lipSync_N > 0.1f)
        {
            // Speaking starts when the vowel sum exceeds 0.1 and no speaking state is active
            // (speak_count ≤ 0): the mouth switches to the +10 speaking variant and the body to
            // speak01. Every speaking frame refills speak_count to 0.5. The idle mouth and speak00
            // return only on the frame where the count would cross 0, half a second after the
            // mouth closes.
            if (this.speak_count <= 0f)
            {
                animator_head.CrossFadeInFixedTime(this.animStat_mouth[this.facial_id_mouth + 10], 0.2f, this.animLayer_mouth);
                animator_body.CrossFadeInFixedTime(this.animStat_speak[1], 0.1f, this.animLayer_speak);
            }
            this.speak_count = 0.5f;
        }
        else if (this.speak_count > 0f && 0f >= this.speak_count - Time.deltaTime)
        {
            animator_head.CrossFadeInFixedTime(this.animStat_mouth[this.facial_id_mouth], 0.2f, this.animLayer_mouth);
            animator_body.CrossFadeInFixedTime(this.animStat_speak[0], 0.2f, this.animLayer_speak);
        }
        this.speak_count -= Time.deltaTime;

        // As with the accent layer, the speak layer weight is one minus a body Animator parameter.
        this.animator_body.SetLayerWeight(this.animLayer_speak, 1f - this.animator_body.GetFloat(this.animParam_layer_weight_Body2));

        //-------------------
        // 表情エフェクトの制御
        float _maxMag = Time.deltaTime * 2.5f;

        //頬赤面パワー----------
        float _blushPower;
        // Each frame the fade step is deltaTime × 2.5, so every effect fade takes 0.4 s from mag 0
        // to 1. A level change reads its start from the material, so the fade begins from whatever
        // is showing, including an Animator override. Blush levels 0 and 1 target 0, level 2
        // targets 0.5 and level 3 targets 1.
        if (this.facial_effect_blush != this.facial_effect_blush_pre)
        {
            float[] _targetBlushPower = { 0f, 0f, 0.5f, 1f };
            this.facial_effect_blush_st = this.mat_face.GetFloat(this.propId_BlushPower);
            this.facial_effect_blush_ed = _targetBlushPower[this.facial_effect_blush];
            this.facial_effect_blush_mag = 0f;
        }
        if (this.facial_effect_blush_mag != 1f)
        {
            this.facial_effect_blush_mag = Mathf.Clamp01(this.facial_effect_blush_mag + _maxMag);
            this.mat_face.SetFloat(this.propId_BlushPower,
                Mathf.Lerp(this.facial_effect_blush_st, this.facial_effect_blush_ed, this.facial_effect_blush_mag)
            );
        }
        this.facial_effect_blush_pre = this.facial_effect_blush;
        // After the fade step, a positive Animator value overrides the material. The check on the
        // previous value writes one final value when the parameter returns to 0, which leaves the
        // material at 0 until the next level change starts a new fade.
        _blushPower = animator_body.GetFloat(this.animParam_material_value_05);
        if (_blushPower > 0f || this.animParam_material_value_05_pre > 0f) this.mat_face.SetFloat(this.propId_BlushPower, _blushPower);
        this.animParam_material_value_05_pre = _blushPower;

        //暗化パワー----------
        float _darkPower;
        // Darkening uses the same table, fade and override pattern as blush, with its own Animator
        // parameter.
        if (this.facial_effect_dark != this.facial_effect_dark_pre)
        {
            float[] _targetBlushPower = { 0f, 0f, 0.5f, 1f };
            this.facial_effect_dark_st = this.mat_face.GetFloat(this.propId_DarkPower);
            this.facial_effect_dark_ed = _targetBlushPower[this.facial_effect_dark];
            this.facial_effect_dark_mag = 0f;
        }
        if (this.facial_effect_dark_mag != 1f)
        {
            this.facial_effect_dark_mag = Mathf.Clamp01(this.facial_effect_dark_mag + _maxMag);
            this.mat_face.SetFloat(this.propId_DarkPower,
                Mathf.Lerp(this.facial_effect_dark_st, this.facial_effect_dark_ed, this.facial_effect_dark_mag)
            );
        }
        this.facial_effect_dark_pre = this.facial_effect_dark;
        _darkPower = animator_body.GetFloat(this.animParam_material_value_07);
        if (_darkPower > 0f || this.animParam_material_value_07_pre > 0f) this.mat_face.SetFloat(this.propId_DarkPower, _darkPower);
        this.animParam_material_value_07_pre = _darkPower;

        //涙パワー----------
        float _tearPower;
        // A tear level change also recomputes the eye animation level as the larger of the tear
        // and excited levels, so the SphereAnime fade below follows whichever is higher.
        if (this.facial_effect_tear != this.facial_effect_tear_pre)
        {
            float[] _targetBlushPower = { 0f, 0f, 0.5f, 1f };
            this.facial_effect_tear_st = this.mat_face.GetFloat(this.propId_TearPower);
            this.facial_effect_tear_ed = _targetBlushPower[this.facial_effect_tear];
            this.facial_effect_tear_mag = 0;
            this.facial_effect_eyesAnim = Mathf.Max(this.facial_effect_tear, this.facial_effect_excited);
        }
        if (this.facial_effect_tear_mag != 1f)
        {
            this.facial_effect_tear_mag = Mathf.Clamp01(this.facial_effect_tear_mag + _maxMag);
            this.mat_face.SetFloat(this.propId_TearPower,
                Mathf.Lerp(this.facial_effect_tear_st, this.facial_effect_tear_ed, this.facial_effect_tear_mag)
            );
        }
        this.facial_effect_tear_pre = this.facial_effect_tear;
        _tearPower = animator_body.GetFloat(this.animParam_material_value_06);
        // Keeps last frame's Animator tear value before it is overwritten, for the SphereAnime
        // override further down.
        float _tearPowerPre = this.animParam_material_value_06_pre;
        if (_tearPower > 0f || this.animParam_material_value_06_pre > 0f) this.mat_face.SetFloat(this.propId_TearPower, _tearPower);
        this.animParam_material_value_06_pre = _tearPower;

        //弱発光パワー----------
        if (this.facial_effect_excited != this.facial_effect_excited_pre)
        {
            // Excited targets differ from the others: levels 0, 2 and 3 give SpherePower 1, and
            // only level 1 gives 0.
            float[] _targetBlushPower = { 1f, 0f, 1f, 1f };
            this.facial_effect_excited_st = this.mat_eyes.GetFloat(this.propId_SpherePower);
            this.facial_effect_excited_ed = _targetBlushPower[this.facial_effect_excited];
            this.facial_effect_excited_mag = 0f;
            this.facial_effect_eyesAnim = Mathf.Max(this.facial_effect_tear, this.facial_effect_excited);
        }
        if (this.facial_effect_excited_mag != 1f)
        {
            this.facial_effect_excited_mag = Mathf.Clamp01(this.facial_effect_excited_mag + _maxMag);
            this.mat_eyes.SetFloat(this.propId_SpherePower,
                Mathf.Lerp(this.facial_effect_excited_st, this.facial_effect_excited_ed, this.facial_effect_excited_mag)
            );
        }
        this.facial_effect_excited_pre = this.facial_effect_excited;

        //目アニメパワー----------
        if (this.facial_effect_eyesAnim != this.facial_effect_eyesAnim_pre)
        {
            // eyesAnim uses the usual table. For example, tear 2 with excited 3 gives level 3 and
            // a SphereAnime target of 1.
            float[] _targetBlushPower = { 0f, 0f, 0.5f, 1f };
            this.facial_effect_eyesAnim_st = this.mat_eyes.GetFloat(this.propId_SphereAnime);
            this.facial_effect_eyesAnim_ed = _targetBlushPower[this.facial_effect_eyesAnim];
            this.facial_effect_eyesAnim_mag = 0f;
        }
        if (this.facial_effect_eyesAnim_mag != 1f)
        {
            this.facial_effect_eyesAnim_mag = Mathf.Clamp01(this.facial_effect_eyesAnim_mag + _maxMag);
            this.mat_eyes.SetFloat(this.propId_SphereAnime,
                Mathf.Lerp(this.facial_effect_eyesAnim_st, this.facial_effect_eyesAnim_ed, this.facial_effect_eyesAnim_mag)
            );
        }
        this.facial_effect_eyesAnim_pre = this.facial_effect_eyesAnim;
        // While the Animator tear value is positive, and on the frame it returns to zero, it
        // also drives the eye animation and overrides the faded value for that frame.
        if (_tearPower > 0f || _tearPowerPre > 0f) this.mat_eyes.SetFloat(this.propId_SphereAnime, _tearPower);

        //汚れパワー----------
        if (this.facial_effect_dirt != this.facial_effect_dirt_pre)
        {
            float[] _targetBlushPower = { 0f, 0f, 0.5f, 1f };
            // Dirt starts from its stored value instead of a material read, then writes the same
            // faded strength to the face, skin, ling and cstm materials.
            this.facial_effect_dirt_st = this.facial_effect_dirt_val;
            this.facial_effect_dirt_ed = _targetBlushPower[this.facial_effect_dirt];
            this.facial_effect_dirt_mag = 0;
        }
        if (this.facial_effect_dirt_mag != 1f)
        {
            this.facial_effect_dirt_mag = Mathf.Clamp01(this.facial_effect_dirt_mag + _maxMag);
            this.facial_effect_dirt_val = Mathf.Lerp(this.facial_effect_dirt_st, this.facial_effect_dirt_ed, this.facial_effect_dirt_mag);
            this.mat_face.SetFloat(this.propId_DirtPower, this.facial_effect_dirt_val);
            this.mat_skin.SetFloat(this.propId_DirtPower, this.facial_effect_dirt_val);
            this.mat_ling.SetFloat(this.propId_DirtPower, this.facial_effect_dirt_val);
            this.mat_cstm.SetFloat(this.propId_DirtPower, this.facial_effect_dirt_val);
        }
        this.facial_effect_dirt_pre = this.facial_effect_dirt;

        //傷パワー----------
        if (this.facial_effect_damage != this.facial_effect_damage_pre)
        {
            float[] _targetBlushPower = { 0f, 0f, 0.5f, 1f };
            // Damage follows the dirt pattern but writes only to the face and skin materials.
            this.facial_effect_damage_st = this.facial_effect_damage_val;
            this.facial_effect_damage_ed = _targetBlushPower[this.facial_effect_damage];
            this.facial_effect_damage_mag = 0;
        }
        if (this.facial_effect_damage_mag != 1f)
        {
            this.facial_effect_damage_mag = Mathf.Clamp01(this.facial_effect_damage_mag + _maxMag);
            this.facial_effect_damage_val = Mathf.Lerp(this.facial_effect_damage_st, this.facial_effect_damage_ed, this.facial_effect_damage_mag);
            this.mat_face.SetFloat(this.propId_DamagePower, this.facial_effect_damage_val);
            this.mat_skin.SetFloat(this.propId_DamagePower, this.facial_effect_damage_val);
        }
        this.facial_effect_damage_pre = this.facial_effect_damage;

        //発汗パワー----------
        if (this.facial_effect_sweat != this.facial_effect_sweat_pre)
        {
            // Sweat runs two channels at half the fade speed, so each takes 0.8 s. The first, on
            // face and skin, targets 0.66 at level 2 and 1 at level 3. The second, on ling, cstm
            // and hair, targets 1 only at level 3 and 0 below it.
            float[] _targetSweatPower_skin = { 0f, 0f, 0.66f, 1f };
            this.facial_effect_sweat1_st = this.facial_effect_sweat1_val;
            this.facial_effect_sweat1_ed = _targetSweatPower_skin[this.facial_effect_sweat];
            this.facial_effect_sweat1_mag = 0;
            //----
            float[] _targetSweatPower_cstm = { 0f, 0f, 0f, 1f };
            this.facial_effect_sweat2_st = this.facial_effect_sweat2_val;
            this.facial_effect_sweat2_ed = _targetSweatPower_cstm[this.facial_effect_sweat];
            this.facial_effect_sweat2_mag = 0;
        }
        if (this.facial_effect_sweat1_mag != 1f)
        {
            this.facial_effect_sweat1_mag = Mathf.Clamp01(this.facial_effect_sweat1_mag + _maxMag * 0.5f);
            this.facial_effect_sweat1_val = Mathf.Lerp(this.facial_effect_sweat1_st, this.facial_effect_sweat1_ed, this.facial_effect_sweat1_mag);
            this.mat_face.SetFloat(this.propId_SweatPower, this.facial_effect_sweat1_val);
            this.mat_skin.SetFloat(this.propId_SweatPower, this.facial_effect_sweat1_val);
        }
        if (this.facial_effect_sweat2_mag != 1f)
        {
            this.facial_effect_sweat2_mag = Mathf.Clamp01(this.facial_effect_sweat2_mag + _maxMag * 0.5f);
            this.facial_effect_sweat2_val = Mathf.Lerp(this.facial_effect_sweat2_st, this.facial_effect_sweat2_ed, this.facial_effect_sweat2_mag);
            this.mat_ling.SetFloat(this.propId_SweatPower, this.facial_effect_sweat2_val);
            this.mat_cstm.SetFloat(this.propId_SweatPower, this.facial_effect_sweat2_val);
            this.mat_hair.SetFloat(this.propId_SweatPower, this.facial_effect_sweat2_val);
        }
        this.facial_effect_sweat_pre = this.facial_effect_sweat;

        //----------
        this.facial_effect_wink = this.facial_id_eyes > 1 ? false : true;
        // Wink power rises while facial_id_eyes is 0 or 1 and falls otherwise, at the 0.4 s fade
        // rate. The Lerp from 0 to 1 passes mag through unchanged.
        this.facial_effect_wink_mag = this.facial_effect_wink ? this.facial_effect_wink_mag + _maxMag : this.facial_effect_wink_mag - _maxMag;
        this.facial_effect_wink_mag = Mathf.Clamp01(this.facial_effect_wink_mag);
        this.mat_face.SetFloat(this.propId_WinkPower, Mathf.Lerp(0f, 1f, this.facial_effect_wink_mag));
    }

    //----------------------------------------------------------------
    //### 髪の根元を頭と逆回転
    //----------------------------------------------------------------
    private void reverseHairJoint_Update()
    {
        // Every listed joint gets the same world rotation, 75% of the way from the head's rotation
        // to the chest's. It runs after aim, so it uses the aimed bones. If the head yaws 20°
        // relative to the chest, these joints sit about 5° off the chest.
        Quaternion _rot = Quaternion.Lerp(this.node_Head.rotation, this.node_Chest.rotation, 0.75f);
        foreach (Transform joint in this.reverseHairJoint)
        {
            joint.rotation = _rot;
        }
    }

    //----------------------------------------------------------------
    //### 顔の骨に髪の骨を同期
    //----------------------------------------------------------------
    private void drivenHairJoint_Update()
    {
        // Copies local Euler angles pair by pair, with the iteration count taken from
        // driverFaceJoint.Length.
        int _count = this.driverFaceJoint.Length;
        for (int i = 0; i < _count; i++)
        {
            this.drivenHairJoint[i].localEulerAngles = this.driverFaceJoint[i].localEulerAngles;
        }
    }

    //----------------------------------------------------------------
    //### 風で骨を揺らす
    //----------------------------------------------------------------
    private void windJoint_Update()
    {
        // Wind sway runs only when the Animator value is positive. Each joint adds its
        // windJointRotate vector times a 0-to-1-to-0 triangle wave times the power. The wave is
        // Mathf.PingPong with period 2 in _time, which is 0.4 s at the ×5 rate, and each index
        // adds a 0.1 phase offset so neighbouring joints lag. For example, power 1 and index 0 at
        // Time.time 0.1 give a factor of 0.5.
        float _windPower = this.animator_body.GetFloat(this.animParam_material_value_02);
        if (_windPower > 0f)
        {
            float _time = Time.time * 5f;
            for (int i = 0; i < this.windJoint.Length; i++)
            {
                this.windJoint[i].localEulerAngles += this.windJointRotate[i] * Mathf.PingPong(_time + i * 0.1f, 1f) * _windPower;
            }
        }
    }
}
