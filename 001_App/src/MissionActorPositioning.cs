/*
 * Marks one actor spawn point in a mission layout. It holds the actor ID, per-difficulty
 * reinforcement steps, an initial-spawn flag and whether placement is relative to the group chief
 * or the player. On Awake, a point flagged initSet asks the mission for its actor at once; a
 * PLAYER00 point also becomes GameManager's spawn and revive point and returns before
 * SetActive(false), which every other point reaches. CreateActor later resolves the
 * difficulty-adjusted actor ID, builds the actor through MissionUnitility and remembers its unique
 * ID. Static helpers decide whether an actor falls under gravity and cast rays straight down to
 * detect or snap to ground.
 */
using System;
using App;
using App.ActorCartridge;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using UnityEngine;

//! ミッション：アクター配置
[AddComponentMenu("App/Launcher/Cartridge/MissionActorPositioning")]
public class MissionActorPositioning : Rensaren.GameFrame.GameFrameBehaviour
{
    public static readonly float MAX_HEIGHT = 100f;                 // 撃墜判定：高さ（地上からこれだけ離れたら撃墜とみなす）
    
    [SerializeField]
    private DataTableActor.ID actorID = DataTableActor.ID.NONE;    //! 出現モブID
    [SerializeField]
    private int                sectionNo = -1;                     //! CSVアクター配置ファイルでの番号
    /// <summary>
    /// Reinforcement values only matter as 1 or 2 in _GetActorIDMission; 0 and any other number
    /// keep the base actor.
    /// </summary>
    [SerializeField]
    private int                reinforcementHard = 0;              //! 強化案：ハード
    [SerializeField]
    private int                reinforcementUnkown = 0;            //! 強化案：HELL
    [SerializeField]
    private bool               initSet = false;                    //! 登場時敵作成フラグ
    [SerializeField]
    private bool               relative = false;                   //! プレイヤーを基点とする
    
    /// <summary>コンテンツ制作者向けインスペクタ項目 </summary>
    [SerializeField]
    private RELATIVE_TYPE      relativeType = RELATIVE_TYPE.CHIEF;                 //! 基準点
    public enum RELATIVE_TYPE
    {
        CHIEF,                                                           // Group 単位のポジション（独立）
        PLAYER,                                                          // 現在のプレイヤー
    }

    // コンテンツ制作者向けインスペクタ項目
    private MissionActorGroup        group = null;                       // Group 単位のポジション
    /// <summary>
    /// group and wave are private and not serialized, so they are empty after load until set
    /// through the Group and Wave properties.
    /// </summary>
    private MissionActorWave         wave  = null;                       // Wave 単位のポジション

    /// <summary>
    /// 以下はエディタでは不可視なデータ群 ===================================================>
    /// </summary>
    private string           _name = null;                       // インスペクター上での名称

    /// <summary>
    /// As a public field it is still serialized by Unity, only hidden in the Inspector. It stays 0
    /// until CreateActor succeeds and then holds the created actor's actorUniqID.
    /// </summary>
    [HideInInspector]
    public int actorUnipueID = 0;                                // セットアップされた Actor の固有ID GetInstanceID


    public void SetActorID(DataTableActor.ID id)
    {
        this.actorID = id;
    }
    public DataTableActor.ID GetActorID()
    {
        return actorID;
    }

    /// <summary>
    /// Reads this point's row from the actor data table, so the stronger variant IDs always come
    /// from the base actor's row.
    /// </summary>
    public DataTableActor.ID GetActorIDMission(DataTableDifficulty.ID difficulty)
    {
        var actor = CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableActor>();
        var actorData = actor.Data(this.actorID);
        return _GetActorIDMission(difficulty, actorData);
    }

    /// <summary>
    /// Maps the difficulty to a reinforcement step, then maps the step to an actor ID. Example:
    /// Hard with reinforcementHard 2 returns the row's twoStepstrengthening. Normal, or any
    /// difficulty not listed, gives step 0 and the base ID. A step of 3 falls to the default branch
    /// and also keeps the base ID.
    /// </summary>
    public DataTableActor.ID _GetActorIDMission(DataTableDifficulty.ID difficulty, DataTableActor.DataPack data)
    {
        int reinforcement = 0;
        switch (difficulty)
        {
            case DataTableDifficulty.ID.Normal: reinforcement = 0; break;  // 変わらず
            case DataTableDifficulty.ID.Demonic: reinforcement = this.reinforcementUnkown; break;
            case DataTableDifficulty.ID.Hard: reinforcement = this.reinforcementHard; break;
        }

        var attackID = this.actorID;
        switch (reinforcement)
        {
            case 1: attackID = (DataTableActor.ID)data.oneStepstrengthening; break;
            case 2: attackID = (DataTableActor.ID)data.twoStepstrengthening; break;
            default: break;
        }

        // A strengthening column holding NONE means there is no stronger variant, so the base
        // actor is used.
        if (attackID == DataTableActor.ID.NONE) attackID = this.actorID;
        return attackID;
    }

    // 強化レベルプロパティ
    public int ReinforcementHard
    {
        set { this.reinforcementHard = value; }
        get { return this.reinforcementHard; }
    }
    public int ReinforcementUnkown
    {
        set { this.reinforcementUnkown = value; }
        get { return this.reinforcementUnkown; }
    }

    public bool IsInitSet() { return this.initSet; }
    public void SetInitSet(bool _b) { this.initSet = _b; }

    public void SetSectionNo(int _sectionNo) { this.sectionNo = _sectionNo; }
    public int GetSectionNo()  { return this.sectionNo; }
    
    public bool IsRelative { get { return this.relative; } }
    public void SetRelative(bool _b) { this.relative = _b; }
    public RELATIVE_TYPE RelativeType
    {
        set { this.relativeType = value; }
        get { return this.relativeType; }
    }

    public MissionActorGroup Group
    {
        set { this.group = value; }
        get { return this.group; }
    }
    public MissionActorWave Wave
    {
        set { this.wave = value; }
        get { return this.wave; }
    }

    public string positionName
    {
        get { return _name; }
    }

    void Awake()
    {
        this._name = name;
        // 検証シーンのために Awake 一発目に行う Mission登録
        if ( initSet ) { 
            // Mission 登録
            MissionUnitility.RequestActor(this);
            if (actorID == DataTableActor.ID.PLAYER00)
            {
                var GameManager = CartridgeBase<App.Core.GameManager>.Instance;
                // On a fresh start this point becomes the spawn and spawnStartPoint is set. On a
                // respawn it replaces spawn only while spawnStartPoint is still true; otherwise
                // the existing spawn is left as it is.
                if (!MissionUnitility.IsMissionRespawn())
                {
                    GameManager.spawn = this.gameObject;
                    GameManager.spawnStartPoint = true;
                }
                else
                {
                    if (GameManager.spawnStartPoint)
                    {
                        GameManager.spawn = this.gameObject;
                    }
                }
                // The revive default is set in both cases, and the return skips SetActive(false)
                // for the player point.
                GameManager.reviveDefaultPoint = this.gameObject;
                return;
            }
        }
        // This line is reached by points that are not initSet, and by initSet points for any actor
        // other than PLAYER00 after their RequestActor call.
        this.SetActive(false);
    }

    // 新たに出現させるアクターを作成する
    public async UniTask<Actor> CreateActor(bool active = true)
    {
        // The difficulty is read when the actor is created, so a later change of MissionDifficult
        // only affects actors created afterwards.
        var DataTableDifficulty = CartridgeBase<App.Core.GameManager>.Instance.MissionDifficult;
        var _actorID = this.GetActorIDMission(DataTableDifficulty);
        var actor = await MissionUnitility.CreateActor(_actorID, this, active);
        // On failure, the log names the base actorID and passes this object as context, and
        // actorUnipueID keeps its previous value.
        if(actor == null){
            Debug.LogError(string.Format("アクターの生成に失敗しました ActorID[{0}] Name[{1}]", actorID, this.name), this);
            return null;
        }
        this.actorUnipueID = actor.actorUniqID;
        return actor;
    }

    // 指定配置に配置されたアクターは重力を持つか
    public static bool CheckGravityActorForPositioning( GameObject positioning )
    {
        return CheckGravityActor(positioning.GetComponent<MissionActorPositioning>());
    }
    public static bool CheckGravityActor( GameObject actorObject )
    {
        return CheckGravityActor(actorObject.GetComponent<Actor>());
    }
    public static bool CheckGravityActor( MissionActorPositioning positioning )
    {
        return CheckGravityActor(positioning.GetActorID());
    }
    public static bool CheckGravityActor( DataTableActor.ID actorID )
    {
        var actorData = CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableActor>();

        return true;
    }
    public static bool CheckGravityActor( Actor actor )
    {
        // The checks run in order. GIMMICK_CHAR_021 never counts as gravity-bound, and any actor
        // with a controller does. Otherwise a Rigidbody's useGravity decides, and an actor with
        // neither returns false. Example: an actor with no controller and a Rigidbody with
        // useGravity false returns false.
        ActorController    controller = actor.controller;
        Rigidbody              physic = actor.GetComponent<Rigidbody>();

        if( actor.actorID == App.DataTableActor.ID.GIMMICK_CHAR_021){
            return false;
        }

        if( controller != null ) {
            // コントローラで制御している場合は重力を持つ
            return true;
        }

        if( physic != null ) {
            return physic.useGravity;
        }
        return false;
    }

    // 指定位置から下方向にレイを飛ばす：地形の判定が再接地に入る物
    public static bool Raycast( GameObject positioning, Vector3 origin, float distance ) 
    {
        Vector3  direction = new Vector3( 0, -1, 0 );
        RaycastHit hit;
        hit = new RaycastHit();

        // Each shift sets the bit for one layer index, so only colliders on layers 0 and 19 can
        // stop this downward ray; the result only reports whether something was hit.
        int layerMask = (1 << 0) | (1 << 19);
        if(Physics.Raycast(origin, direction, out hit, distance, layerMask)) {
            return true;
        }
        return false;
    }

    public static bool Ground( GameObject positioning, Vector3 origin, float distance ) 
    {
        // Same downward cast as Raycast but with layer 9 added. On a hit the positioning object is
        // moved to the hit point, so it must be non-null whenever the ray can hit.
        Vector3  direction = new Vector3( 0, -1, 0 );
        RaycastHit hit;
        hit = new RaycastHit();

        int layerMask = (1 << 0) | (1 << 9) | (1 << 19);
        if(Physics.Raycast(origin, direction, out hit, distance, layerMask)) {
            positioning.transform.position = hit.point;
            Debug.Log("接地しました");
            return true;
        }
        Debug.Log("接地できませんでした");
        return false;
    }
} // MissionActorPositioning

//    [EOF]
