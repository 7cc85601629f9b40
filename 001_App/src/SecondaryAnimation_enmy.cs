/*
 * Drives per-frame secondary animation for an enemy character. It writes values into the body and
 * item materials, and it bends the spine, chest, neck, head and eye bones toward a target. Awake
 * caches the Animator, makes per-object material instances and shader property ids, and sets
 * stature; it also prepares the random-look and aim state that OnEnable, Update and LateUpdate
 * then use. Animator float parameters, read through precomputed integer ids, supply material
 * values, aim weights and angle limits every frame, so the animation controller steers both
 * shading and aiming. LateUpdate writes the material values first, then overwrites the animated
 * bone rotations with the smoothed aim, and finally raises onPostAim.
 */
using System;
using UnityEngine;

/// <summary>
///　☆☆ nodeの設定に関する情報はprefabに記述してある ☆☆
/// </summary>
public class SecondaryAnimation_enmy : App.SecondaryAnimation
{

    //----<メッシュを登録>---------------------------------
    [SerializeField]
    [Header ("<( メッシュを登録 )>")]
    GameObject mesh_body;
    /// <summary>
    /// mesh_itemL and mesh_itemR are optional, and every write to their materials checks for null.
    /// mesh_body must be assigned, because Awake reads its Renderer without a check.
    /// </summary>
    [SerializeField]
    GameObject mesh_itemL;
    [SerializeField]
    GameObject mesh_itemR;
    

    //----animatorパラメーターハッシュ値-----------------------------
    Animator animator_body;
    /// <summary>
    /// Index of the "Add_Accent" animator layer. The randomly chosen variation state plays on it,
    /// and randomVisual_Update drives its weight.
    /// </summary>
    int animLayer_add;
    /// <summary>
    /// Ids of the two animator floats read in material_Update. The first becomes 1 minus its value
    /// for the entry shader value, and the second scales the wind speed.
    /// </summary>
    int animParam_material_value_01;
    int animParam_material_value_02;
    /// <summary>
    /// Per-object material instances fetched in Awake; OnDestroy destroys them.
    /// </summary>
    Material mat_body;
    Material mat_itemL;
    Material mat_itemR;
    /// <summary>
    /// Shader property ids cached from Shader.PropertyToID, so the per-frame Set calls pass ints.
    /// The color and parts ids are filled only in randomVisual_Start.
    /// </summary>
    int propId_CustomColor1;
    int propId_CustomColor2;
    int propId_PartsVisibility1;
    int propId_PartsVisibility2;
    int propId_PartsVisibility3;
    int propId_PartsVisibility4;
    int propId_WorldObjectRoot;
    int propId_Stature;
    int propId_Dead;
    int propId_Entry;
    int propId_WindSpeed;



    //-----<キャラの身長>--------------------------------------------------
    [SerializeField]
    [Header("<( キャラの身長 ---------------------------------------------)>")]
    [Space(20)]
    float stature = 2f;



    //-----<個体差>------------------------------------------------
    [SerializeField]
    [Header("<( 個体差 ----------------------------------------)>")]
    [Space(20)]
    bool randomVisual_enable = true;
    //---
    [SerializeField]
    [Header("----個体差のランダムカラー１")]
    Color random_color11;
    [SerializeField]
    Color random_color12;
    [SerializeField]
    Color random_color13;
    [SerializeField]
    Color random_color14;
    /// <summary>
    /// Animator float id, assigned in randomVisual_Start. When layerWeightFromATB is on, 1 minus
    /// this float becomes the additive layer weight.
    /// </summary>
    int animParam_layer_weight_Body1 = 1;
    //---
    [SerializeField]
    [Header("----個体差のランダムカラー２")]
    Color random_color21;
    [SerializeField]
    Color random_color22;
    [SerializeField]
    Color random_color23;
    [SerializeField]
    Color random_color24;
    //---
    int animState_difference_01;
    int animState_difference_02;
    int animState_difference_03;
    int animState_difference_04;
    //---
    [SerializeField]
    [Header("----加算アニメのウエイトをATBから参照する")]
    bool layerWeightFromATB = true;
    




    //---<死亡演出>------------------------
    [SerializeField]
    [Header("<( 死亡演出 --------------------------------------)>")]
    [Space(20)]
    public float hp = 1;
    /// <summary>
    /// Fade value sent to the shader as _Dead. It is held at 1 while hp is above 0 and lowered
    /// toward 0 once hp is 0 or below.
    /// </summary>
    float dead = 1;
    /// <summary>
    /// Amount of dead removed per second. At 1 the fade from 1 to 0 takes one second; at 2 it takes
    /// half a second.
    /// </summary>
    [SerializeField]
    float deadSpeed = 1;




    //-----<エイム>-----------------------------------------------
    [SerializeField]
    [Header("<( エイム ----------------------------------------)>")]
    [Space(20)]
    bool aim_enable = true;
    /// <summary>
    /// Recomputed every aim_Update. It is true only when aim_stop is set and the target lies inside
    /// the yaw and pitch windows.
    /// </summary>
    bool aim_on = false;
    //---
    [Header("----エイムの一時停止")]
    public bool aim_stop = true;
    //---
    [Header("----エイムのターゲット（ランタイムで設定）")]
    public Transform node_Target = null;
    /// <summary>
    /// Added to the target's position for every sample, so the character can aim at a point offset
    /// from the target transform.
    /// </summary>
    public Vector3 node_TargetWorldOffset = Vector3.zero;
    //---
    [SerializeField]
    [Header("----動かすノード（プレハブで設定）")]
    Transform node_Root;
    /// <summary>
    /// Spine and chest use the body limits and weight, while neck and head use the head limits and
    /// weight. node_Root supplies the forward and right vectors that every yaw and pitch is
    /// measured from.
    /// </summary>
    [SerializeField]
    Transform node_Spine;
    [SerializeField]
    Transform node_Chest;
    [SerializeField]
    Transform node_Neck;
    [SerializeField]
    Transform node_Head;
    [SerializeField]
    Transform node_EyeLookL;
    [SerializeField]
    Transform node_EyeLookR;
    //---
    [SerializeField]
    [Header("----目玉のピボット（プレハブで設定）")]
    Transform node_AimRootL;
    /// <summary>
    /// Eye rays start at these aim roots, and each root's forward serves as the up hint in
    /// LookRotation. The bones actually rotated are node_EyeLookL and node_EyeLookR.
    /// </summary>
    [SerializeField]
    Transform node_AimRootR;
    //---animatorパラメーターハッシュ値
    int animParam_aim_weight_Body;
    int animParam_aim_weight_Head;
    int animParam_aim_weight_Eyes;
    int animParam_aim_limit_B_XU;
    int animParam_aim_limit_B_XD;
    int animParam_aim_limit_B_YL;
    int animParam_aim_limit_B_YR;
    int animParam_aim_limit_H_XU;
    int animParam_aim_limit_H_XD;
    int animParam_aim_limit_H_YL;
    int animParam_aim_limit_H_YR;
    //---
    float aim_weight_Body = 0.25f;
    float aim_weight_Head = 0.5f;
    float aim_weight_Eyes = 1;
    //---
    float aim_limit_B_XU = 30f;
    float aim_limit_B_XD = -60f;
    float aim_limit_B_YL = -45f;
    float aim_limit_B_YR = 45f;
    float aim_limit_H_XU = 45f;
    float aim_limit_H_XD = -30f;
    float aim_limit_H_YL = -45f;
    float aim_limit_H_YR = 45f;
    //---
    const float aim_rate_Spine = 0.6f;
    const float aim_rate_Chest = 0.4f;
    const float aim_rate_Neck = 0.6f;
    const float aim_rate_Head = 0.4f;
    /// <summary>
    /// Gate thresholds used in aim_Update: pitch is compared in radians against ±1.5, and yaw in
    /// degrees against 150.
    /// </summary>
    const float aim_stopAng_X = 1.5f;
    const float aim_stopAng_Y = 150;
    /// <summary>
    /// Multiplied by Time.deltaTime to give per-frame slerp factors. At 60 fps these are about
    /// 0.117 for body, 0.233 for head and 0.35 for eyes.
    /// </summary>
    const float aim_followSpeed_B = 7;
    const float aim_followSpeed_H = 14;
    const float aim_followSpeed_E = 21;
    //---
    Vector3 aim_targetPos = Vector3.zero;
    /// <summary>
    /// The target flattened onto the ground plane and as an XZ pair. Rot reuses both for every bone
    /// within the same frame.
    /// </summary>
    Vector3 aim_targetPos_X0Z = Vector3.zero;
    Vector2 aim_targetPos_XZ = Vector2.zero;
    /// <summary>
    /// Smoothed rotations carried across frames. aim_Start seeds them from the bones' current
    /// rotations.
    /// </summary>
    Quaternion aim_rot_Spine = Quaternion.identity;
    Quaternion aim_rot_Chest = Quaternion.identity;
    Quaternion aim_rot_Neck = Quaternion.identity;
    Quaternion aim_rot_Head = Quaternion.identity;
    Quaternion aim_rot_EyeL = Quaternion.identity;
    Quaternion aim_rot_EyeR = Quaternion.identity;
    //---
    const float aim_followInterval = 0.035f;
    float aim_followCount = 0;
    Vector3[] aim_targetLog = new Vector3[5];
    int aim_targeLogCurrentIndex = 0;
    //---
    Vector3 aim_beforeAngle_Spine = Vector3.zero;

    
    /// <summary>
    /// Exposes hp to the base class. Setting it to 0 or below starts the death fade in
    /// material_Update, and raising it above 0 snaps dead back to 1.
    /// </summary>
    public override float hitPoint
    {
        get { return hp; }
        set { hp = value; }
    }
    public override Transform aimTarget
    {
        get { return node_Target; }
        set { node_Target = value; }
    }
    public override Vector3 aimTargetWorldOffset
    {
        get { return node_TargetWorldOffset; }
        set { node_TargetWorldOffset = value; }
    }
    /// <summary>
    /// Maps to aim_stop. When true, aiming is allowed; when false, aim_on stays false and the bones
    /// ease back to their animated pose.
    /// </summary>
    public override bool aimStart
    {
        get { return aim_stop; }
        set { aim_stop = value; }
    }
    public override GameObject meshBody
    {
        get { return mesh_body; }
        set { mesh_body = value; }
    }
    public override GameObject meshItemL
    {
        get { return mesh_itemL; }
        set { mesh_itemL = value; }
    }
    public override GameObject meshItemR
    {
        get { return mesh_itemR; }
        set { mesh_itemR = value; }
    }

    


    //---<処理開始>-------------
    void Awake()
    {
        //---
        animator_body = GetComponent<Animator>();
        animLayer_add = animator_body.GetLayerIndex("Add_Accent");
        // Precomputed animator parameter ids, used as they are.
        animParam_material_value_01 = -813638554;
        animParam_material_value_02 = 1451855324;
        //---
        mat_body = mesh_body.GetComponent<Renderer>().material;
        // Reading Renderer.material gives each renderer its own material instance, so the values
        // set later affect only this enemy.
        if (mesh_itemL != null) mat_itemL = mesh_itemL.GetComponent<Renderer>().material;
        if (mesh_itemR != null) mat_itemR = mesh_itemR.GetComponent<Renderer>().material;
        //---
        propId_WorldObjectRoot = Shader.PropertyToID("_WorldObjectRoot");
        propId_Stature = Shader.PropertyToID("_Stature");
        propId_Dead = Shader.PropertyToID("_Dead");
        propId_Entry = Shader.PropertyToID("_Entry");
        propId_WindSpeed = Shader.PropertyToID("_WindSpeed");
        //---
        statur_Set();
        //---
        if (randomVisual_enable) randomVisual_Start();
        // aim_Start needs either node_Target or a main camera, plus every aim bone assigned.
        if (aim_enable) aim_Start();
    }



    //---<オブジェクトがアクティブになる時>---
    void OnEnable()
    {
        // A fresh random look is picked each time the object is enabled. Awake has already cached
        // the ids this needs, since Unity calls it before OnEnable.
        if (randomVisual_enable) randomVisual_Set();
    }



    //---<Updateの直前に>---------------------
    void Update()
    {
        if (randomVisual_enable) randomVisual_Update();
    }



    //---<Updateの後に>---------------
    void LateUpdate()
    {
        // LateUpdate runs after the Animator has posed the bones, so aim_Update's rotations land
        // on top of this frame's animated pose.
        material_Update();
        if (aim_enable) aim_Update();
    }
    




    //---<処理終了>--------------
    void OnDestroy()
    {
        // Destroys the material instances made in Awake. The item instances exist only if their
        // meshes were assigned.
        Destroy(mat_body);
        mat_body = null;
        //---
        if (mat_itemL != null)
        {
            Destroy(mat_itemL);
            mat_itemL = null;
        }
        //---
        if (mat_itemR != null)
        {
            Destroy(mat_itemR);
            mat_itemR = null;
        }
    }




    //---<キャラの身長>-------------
    void statur_Set()
    {
        // Sends stature to every material. This runs only from Awake, so later changes to stature
        // are not pushed.
        mat_body.SetFloat(propId_Stature, stature);
        if (mat_itemL != null) mat_itemL.SetFloat(propId_Stature, stature);
        if (mat_itemR != null) mat_itemR.SetFloat(propId_Stature, stature);
    }



    //---<個体差>----------------
    //
    void randomVisual_Start()
    {
        // Only caches ids here; the random choices happen in randomVisual_Set.
        propId_CustomColor1 = Shader.PropertyToID("_CustomColor1");
        propId_CustomColor2 = Shader.PropertyToID("_CustomColor2");
        propId_PartsVisibility1 = Shader.PropertyToID("_PartsVisibility1");
        propId_PartsVisibility2 = Shader.PropertyToID("_PartsVisibility2");
        propId_PartsVisibility3 = Shader.PropertyToID("_PartsVisibility3");
        propId_PartsVisibility4 = Shader.PropertyToID("_PartsVisibility4");
        animParam_layer_weight_Body1 = 502143134;
        animState_difference_01 = 952009241;
        animState_difference_02 = -1581788253;
        animState_difference_03 = -693050571;
        animState_difference_04 = 1221883542;
    }
    void randomVisual_Set()
    {
        // Random.Range with int arguments excludes the maximum, so each switch gets 1 to 4 and
        // every case is reachable with equal chance. The four picks are independent of each other.
        switch (UnityEngine.Random.Range(1, 5))
        {
            case 1:
                mat_body.SetColor(propId_CustomColor1, random_color11);
                break;
            case 2:
                mat_body.SetColor(propId_CustomColor1, random_color12);
                break;
            case 3:
                mat_body.SetColor(propId_CustomColor1, random_color13);
                break;
            case 4:
                mat_body.SetColor(propId_CustomColor1, random_color14);
                break;
        }
        //---
        switch (UnityEngine.Random.Range(1, 5))
        {
            case 1:
                mat_body.SetColor(propId_CustomColor2, random_color21);
                break;
            case 2:
                mat_body.SetColor(propId_CustomColor2, random_color22);
                break;
            case 3:
                mat_body.SetColor(propId_CustomColor2, random_color23);
                break;
            case 4:
                mat_body.SetColor(propId_CustomColor2, random_color24);
                break;
        }
        //---
        mat_body.SetFloat(propId_PartsVisibility1, 0);
        mat_body.SetFloat(propId_PartsVisibility2, 0);
        mat_body.SetFloat(propId_PartsVisibility3, 0);
        mat_body.SetFloat(propId_PartsVisibility4, 0);
        //---
        switch (UnityEngine.Random.Range(1, 5))
        {
            case 1:
                mat_body.SetInt(propId_PartsVisibility1, 1);
                break;
            case 2:
                mat_body.SetInt(propId_PartsVisibility2, 1);
                break;
            case 3:
                mat_body.SetInt(propId_PartsVisibility3, 1);
                break;
            case 4:
                mat_body.SetInt(propId_PartsVisibility4, 1);
                break;
        }
        //---
        switch (UnityEngine.Random.Range(1, 5))
        {
            case 1:
                // Starts the chosen variation state on the additive layer at normalized time
                // 0.0333 rather than at 0.
                animator_body.Play(animState_difference_01, animLayer_add, 0.0333f);
                break;
            case 2:
                animator_body.Play(animState_difference_02, animLayer_add, 0.0333f);
                break;
            case 3:
                animator_body.Play(animState_difference_03, animLayer_add, 0.0333f);
                break;
            case 4:
                animator_body.Play(animState_difference_04, animLayer_add, 0.0333f);
                break;
        }
    }
    void randomVisual_Update()
    {
        // When on, the layer weight follows 1 minus the animator float each frame; for example, a
        // value of 0.25 gives a weight of 0.75. When off, the weight is left as the controller
        // sets it.
        if (layerWeightFromATB)
        {
            animator_body.SetLayerWeight(animLayer_add, 1 - animator_body.GetFloat(animParam_layer_weight_Body1));
        }
    }




    //---<マテリアルのアップデート処理>---
    void material_Update()
    {
        //---world_root
        Vector3 world_root = node_Root.position;
        // Sends the root position to the shaders every frame.
        mat_body.SetVector(propId_WorldObjectRoot, world_root);
        if (mat_itemL != null) mat_itemL.SetVector(propId_WorldObjectRoot, world_root);
        if (mat_itemR != null) mat_itemR.SetVector(propId_WorldObjectRoot, world_root);

        //---wind speed
        float windSpeed_layer = animator_body.GetFloat(animParam_material_value_02) * 9 + 1;
        mat_body.SetFloat(propId_WindSpeed, windSpeed_layer);
        if (mat_itemL != null) mat_itemL.SetFloat(propId_WindSpeed, windSpeed_layer);
        if (mat_itemR != null) mat_itemR.SetFloat(propId_WindSpeed, windSpeed_layer);

        //---hpが０以上なら
        if (hp > 0)
        {
            // When hp is raised above 0 after the fade began, dead is reset to 1 at once instead
            // of fading back.
            if (dead < 1)
            {
                dead = 1;
                mat_body.SetFloat(propId_Dead, dead);
                if (mat_itemL != null) mat_itemL.SetFloat(propId_Dead, dead);
                if (mat_itemR != null) mat_itemR.SetFloat(propId_Dead, dead);
            }
            // Entry is 1 minus the animator float, so a value of 0 gives 1. It is written only
            // while hp is above 0, so it freezes during the death fade.
            float entry = 1 - animator_body.GetFloat(animParam_material_value_01);
            mat_body.SetFloat(propId_Entry, entry);
            if (mat_itemL != null) mat_itemL.SetFloat(propId_Entry, entry);
            if (mat_itemR != null) mat_itemR.SetFloat(propId_Entry, entry);
        }

        //---hpが０以下なら
        if (hp <= 0 && dead > 0)
        {
            //---deadは経過時間で減らす
            dead -= Time.deltaTime * deadSpeed;

            //---０以下にならないように抑える
            dead = Math.Max(dead, 0);
            // The clamp keeps dead at 0, and the dead > 0 test then stops further writes. With
            // deadSpeed 1 at 60 fps, dead drops by about 0.0167 a frame and reaches 0 after about
            // 60 frames.
            mat_body.SetFloat(propId_Dead, dead);
            if (mat_itemL != null) mat_itemL.SetFloat(propId_Dead, dead);
            if (mat_itemR != null) mat_itemR.SetFloat(propId_Dead, dead);
        }
    }




    //---<視線追従>-----------------
    void aim_Start()
    {
        //---カメラを注視する場合
        if (node_Target == null)
            node_Target = Camera.main.gameObject.transform;
        //---animatorパラメーターハッシュ値
        animParam_aim_weight_Body = 199485982;
        // Precomputed animator parameter ids, used as they are.
        animParam_aim_weight_Head = 2008553264;
        animParam_aim_weight_Eyes = 2001851706;
        animParam_aim_limit_B_XU = -29300535;
        animParam_aim_limit_B_XD = -1796159429;
        animParam_aim_limit_B_YL = -2093977272;
        animParam_aim_limit_B_YR = 2034191403;
        animParam_aim_limit_H_XU = -1858562861;
        animParam_aim_limit_H_XD = -74927071;
        animParam_aim_limit_H_YL = -330822318;
        animParam_aim_limit_H_YR = 373764145;
        //---視線追従のログ
        aim_targetPos = node_Target.position + node_TargetWorldOffset;
        // Filling every slot with the start position keeps the delayed read from returning zero
        // vectors before the buffer has filled.
        for (int i = 0; i < aim_targetLog.Length; i++) aim_targetLog[i] = aim_targetPos;
        //---初期化
        aim_rot_Spine = node_Spine.rotation;
        // Seeding from the current bone rotations keeps the first smoothing step from swinging the
        // bones from identity.
        aim_rot_Chest = node_Chest.rotation;
        aim_rot_Neck = node_Neck.rotation;
        aim_rot_Head = node_Head.rotation;
        aim_rot_EyeL = node_EyeLookL.rotation;
        aim_rot_EyeR = node_EyeLookR.rotation;
    }
    void aim_Update()
    {
        //---カメラを注視する場合
        if (node_Target == null)
            node_Target = Camera.main.gameObject.transform;
        // animatorからパラメーターを参照する
        aim_weight_Body = animator_body.GetFloat(animParam_aim_weight_Body);
        aim_weight_Head = animator_body.GetFloat(animParam_aim_weight_Head);
        aim_weight_Eyes = animator_body.GetFloat(animParam_aim_weight_Eyes);
        aim_limit_B_XU = animator_body.GetFloat(animParam_aim_limit_B_XU);
        aim_limit_B_XD = animator_body.GetFloat(animParam_aim_limit_B_XD);
        aim_limit_B_YL = animator_body.GetFloat(animParam_aim_limit_B_YL);
        aim_limit_B_YR = animator_body.GetFloat(animParam_aim_limit_B_YR);
        aim_limit_H_XU = animator_body.GetFloat(animParam_aim_limit_H_XU);
        aim_limit_H_XD = animator_body.GetFloat(animParam_aim_limit_H_XD);
        aim_limit_H_YL = animator_body.GetFloat(animParam_aim_limit_H_YL);
        aim_limit_H_YR = animator_body.GetFloat(animParam_aim_limit_H_YR);
        //---視線追従のログを蓄積
        aim_followCount += Time.deltaTime;
        if (aim_followCount > aim_followInterval)
        {
            // Writes the slot just behind the read index, then advances. For example, from index 0
            // the first tick writes slot 4 and moves to 1. After tick n, the read slot holds the
            // sample from tick n-3, so the target lags about three intervals (roughly 0.1 s)
            // behind the newest sample.
            int index = (aim_targeLogCurrentIndex + aim_targetLog.Length - 1) % aim_targetLog.Length;
            aim_targetLog[index] = node_Target.position + node_TargetWorldOffset;
            aim_targeLogCurrentIndex++;
            aim_targeLogCurrentIndex %= aim_targetLog.Length;
            // Resetting to 0 discards any time beyond the interval, so at most one sample is taken
            // per frame.
            aim_followCount = 0;
        }
        //---視線追従のターゲットはログの古い方から参照する
        aim_targetPos = aim_targetLog[aim_targeLogCurrentIndex];
        //---
        aim_targetPos_X0Z = new Vector3(aim_targetPos.x, 0, aim_targetPos.z);
        aim_targetPos_XZ = new Vector2(aim_targetPos.x, aim_targetPos.z);
        //---方向ベクトルと水平角度を求める
        Vector3 targetDir = aim_targetPos_X0Z - new Vector3(node_Root.position.x, 0, node_Root.position.z);
        float aimAngleY = Vector3.Angle(node_Root.forward, targetDir);
        //---視線追従を一時停止するか判定
        float a_YZ = Vector2.Distance(aim_targetPos_XZ, new Vector2(node_Chest.position.x, node_Chest.position.z));
        // Atan2 of height difference over horizontal distance gives the pitch from the chest. It
        // stays in radians for the ±1.5 test below.
        float aimAngleX = Mathf.Atan2(aim_targetPos.y - node_Chest.position.y, a_YZ);
        //---視線追従
        if (aim_stop && aimAngleY < aim_stopAng_Y && aimAngleX > -aim_stopAng_X && aimAngleX < aim_stopAng_X)
        {
            aim_on = true;
        }
        else
        {
            aim_on = false;
        }

        //---<ベース>-------
        float time = Time.deltaTime * aim_followSpeed_B;
        //---<回転１>--------
        float aim_followSpeed_01 = Time.deltaTime * aim_followSpeed_H;
        //---<回転２>---------
        float aim_followSpeed_02 = Time.deltaTime * aim_followSpeed_E;

        //---<Spine>-----
        Quaternion lookAtSpine;
        //---
        if (aim_on == true)
            lookAtSpine = Rot(node_Spine, aim_limit_B_XU, aim_limit_B_XD, aim_limit_B_YL, aim_limit_B_YR);
        else
            lookAtSpine = node_Spine.rotation;
        //---
        aim_rot_Spine = Quaternion.Slerp(lookAtSpine, aim_rot_Spine, time);
        // The bone is then blended from its animated pose toward the smoothed aim by the weight
        // times the rate.
        node_Spine.rotation = Quaternion.Slerp(node_Spine.rotation, aim_rot_Spine, aim_weight_Body * aim_rate_Spine);
        //---<Chest>-----
        Quaternion lookAtChest;
        //---
        if (aim_on == true)
            lookAtChest = Rot(node_Chest, aim_limit_B_XU, aim_limit_B_XD, aim_limit_B_YL, aim_limit_B_YR);
        else
            lookAtChest = node_Chest.rotation;
        //---
        aim_rot_Chest = Quaternion.Slerp(lookAtChest, aim_rot_Chest, time);
        node_Chest.rotation = Quaternion.Slerp(node_Chest.rotation, aim_rot_Chest, aim_weight_Body * aim_rate_Chest);
        //---<Neck>-----
        Quaternion lookAtNeck;
        //---
        if (aim_on == true)
            lookAtNeck = Rot(node_Neck, aim_limit_H_XU, aim_limit_H_XD, aim_limit_H_YL, aim_limit_H_YR);
        else
            lookAtNeck = node_Neck.rotation;
        //---
        aim_rot_Neck = Quaternion.Slerp(aim_rot_Neck, lookAtNeck, aim_followSpeed_01);
        node_Neck.rotation = Quaternion.Slerp(node_Neck.rotation, aim_rot_Neck, aim_weight_Head * aim_rate_Neck);
        //---<Head>-----
        Quaternion lookAtHead;
        //---
        if (aim_on == true)
            lookAtHead = Rot(node_Head, aim_limit_H_XU, aim_limit_H_XD, aim_limit_H_YL, aim_limit_H_YR);
        else
            lookAtHead = node_Head.rotation;
        //---
        aim_rot_Head = Quaternion.Slerp(aim_rot_Head, lookAtHead, aim_followSpeed_01);
        node_Head.rotation = Quaternion.Slerp(node_Head.rotation, aim_rot_Head, aim_weight_Head * aim_rate_Head);
        //---<EyeL>-----
        Quaternion lookAtEyeL;
        //---
        if (aim_on == true)
            lookAtEyeL = Quaternion.LookRotation(aim_targetPos - node_AimRootL.position, node_AimRootL.forward);
        else
            lookAtEyeL = node_EyeLookL.rotation;
        //---クォータニオンのLerp
        lookAtEyeL = Quaternion.Slerp(node_EyeLookL.rotation, lookAtEyeL, aim_weight_Eyes);
        aim_rot_EyeL = Quaternion.Slerp(aim_rot_EyeL, lookAtEyeL, aim_followSpeed_02);
        node_EyeLookL.rotation = aim_rot_EyeL;
        //---<EyeR>-----
        Quaternion lookAtEyeR;
        //---
        if (aim_on == true)
            lookAtEyeR = Quaternion.LookRotation(aim_targetPos - node_AimRootR.position, node_AimRootR.forward);
        else
            lookAtEyeR = node_EyeLookR.rotation;
        //---クォータニオンのLerp
        lookAtEyeR = Quaternion.Slerp(node_EyeLookR.rotation, lookAtEyeR, aim_weight_Eyes);
        aim_rot_EyeR = Quaternion.Slerp(aim_rot_EyeR, lookAtEyeR, aim_followSpeed_02);
        node_EyeLookR.rotation = aim_rot_EyeR;

        // Raised after every aim bone has been written, so listeners see this frame's final pose.
        onPostAim?.Invoke(this);
    }

    /// <summary>
    /// Returns the node's current rotation turned by a clamped yaw about world up, then by a
    /// clamped pitch. Yaw is measured on the ground plane from the root's forward; pitch comes from
    /// the target's height above the node. For example, a target 60 degrees to the right with
    /// limits of -45 to 45 yields a yaw of 45.
    /// </summary>
    Quaternion Rot(Transform node, float limit_Xu, float limit_Xd, float limit_YL, float limit_YR)
    {
        Vector3 nodePos = node.position;//ノードの座標

        Vector3 nodeForward = node_Root.forward;

        Vector3 targetDir = aim_targetPos_X0Z - new Vector3(nodePos.x, 0, nodePos.z);//方向

        // torsoForwardからtargetDirへの回転軸をY成分で求める
        Vector3 cross = Vector3.Cross(nodeForward, targetDir);
        // Vector3.Angle is unsigned, so the y of the cross product supplies the side. In Unity's
        // coordinates, forward crossed with right gives +y, so targets on the right are positive.
        float signedAngleY = Vector3.Angle(nodeForward, targetDir) * (cross.y < 0 ? -1 : 1);

        var a_YZ = Vector2.Distance(aim_targetPos_XZ, new Vector2(nodePos.x, nodePos.z));
        // Here the pitch is converted to degrees to match the limits.
        float aimAngleX = Mathf.Atan2(aim_targetPos.y - nodePos.y, a_YZ) * Mathf.Rad2Deg;
        
        if (signedAngleY < limit_YL) signedAngleY = limit_YL;
        if (signedAngleY > limit_YR) signedAngleY = limit_YR;
        if (aimAngleX > limit_Xu) aimAngleX = limit_Xu;
        if (aimAngleX < limit_Xd) aimAngleX = limit_Xd;

        // Builds the pitch axis. Both the target-based axis and -root.right point to the
        // character's left when the target is straight ahead; the result leans 30% from the root's
        // left toward the target-based axis.
        cross = Vector3.Cross(targetDir, Vector3.up);
        cross = Vector3.Slerp(-node_Root.right, cross, 0.3f);

        // Rotations apply right to left in world terms: the node's current rotation first, then
        // the yaw about world up, then the pitch about the blended axis.
        return Quaternion.AngleAxis(aimAngleX, cross) * Quaternion.AngleAxis(signedAngleY, Vector3.up) * node.rotation;
    }

    /// <summary>
    /// Draws editor gizmos: a red sphere and line to the delayed aim target, green for the root's
    /// forward, cyan for the body bones and short white lines for the eyes. The previous gizmo
    /// color is restored at the end.
    /// </summary>
    void OnDrawGizmos()
    {
        Color save = Gizmos.color;

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(aim_targetPos, 0.1f);
        Gizmos.DrawLine(node_Root.position, aim_targetPos);

        Gizmos.color = Color.green;
        Transform tmp = node_Root;
        Gizmos.DrawLine(tmp.position, tmp.position + tmp.forward);

        Gizmos.color = Color.cyan;

        tmp = node_Spine;
        if (tmp) Gizmos.DrawLine(tmp.position, tmp.position + tmp.forward);

        tmp = node_Chest;
        if (tmp) Gizmos.DrawLine(tmp.position, tmp.position + tmp.forward);

        tmp = node_Neck;
        if (tmp) Gizmos.DrawLine(tmp.position, tmp.position + tmp.forward);

        tmp = node_Head;
        if (tmp) Gizmos.DrawLine(tmp.position, tmp.position + tmp.forward);

        Gizmos.color = Color.white;

        tmp = node_EyeLookL;
        if (tmp) Gizmos.DrawLine(tmp.position, tmp.position + (tmp.forward * 0.25f));

        tmp = node_EyeLookR;
        if (tmp) Gizmos.DrawLine(tmp.position, tmp.position + (tmp.forward * 0.25f));

        Gizmos.color = save;
    }
}
