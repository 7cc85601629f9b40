/*
 * Saves and restores the battle values that are reset when the player revives. Each static
 * property reads or writes the live value in GameManager, the player's parameter block or the save
 * data, while the matching private field holds this object's copy. backup copies every live value
 * into the fields, pop writes them back, and initialize zeroes only the copies. Player gauges read
 * as 0 and ignore writes when there is no player parameter. Buddy item counts of 99 or more are
 * not written back.
 */
using App;
using App.Core;
using Rensaren.GameFrame;
using UniRx;
using UnityEngine;

/// <summary>
/// 戦場で復活時にリセットする情報
/// </summary>
class StageReviveInfo
{
    /// <summary>
    /// Each private field is the stored copy for the static property right after it; the property
    /// itself always reads or writes the live source.
    /// </summary>
    private int money;
    public static int Money { get { return CartridgeBase<GameManager>.Instance.MoneyInGame; } set { CartridgeBase<GameManager>.Instance.MoneyInGame = value; } }

    private int enemy;
    public static int Enemy { get { return CartridgeBase<GameManager>.Instance.NumberOfDefeatsMission; } set { CartridgeBase<GameManager>.Instance.NumberOfDefeatsMission = value; } }

    private float timer;
    /// <summary>
    /// Remaining mission time is a float that TimerToString treats as seconds, and it is the only
    /// non-integer copy.
    /// </summary>
    public static float Timer { get { return CartridgeBase<GameManager>.Instance.MissionRestTime; } set { CartridgeBase<GameManager>.Instance.MissionRestTime = value; } }

    public static string TimerToString
    {
        get
        {
            // The cast drops the fraction before the value is split into minutes and seconds.
            // Example: 125.7 becomes 125 and is shown as 02:05. 3600 gives 60:00, because minutes
            // are not capped.
            int timer = (int)Timer;
            int min = timer / 60;
            int sec = timer % 60;

            return $"{min:00}:{sec:00}";
        }
    }

    private int spSkillGage;
    public static int SpSkillGage
    {
        get
        {
            // If the world has no player, or its parameter or playerParameter is null, the chain
            // yields null and the gauge reads as 0.
            var buddyCommand = CartridgeBase<WorldObjects>.Instance.player?.parameter?.playerParameter;
            if(buddyCommand == null){
                return 0;
            }
            // The cast to int means the stored copy keeps only a whole-number gauge value.
            return (int)buddyCommand.specialSkillCharge.t;
        }
        set
        {
            var buddyCommand = CartridgeBase<WorldObjects>.Instance.player?.parameter?.playerParameter;
            if(buddyCommand == null){
                // With no player parameter the write is dropped, so pop cannot restore the gauges
                // at that point.
                return;
            }
            buddyCommand.specialSkillCharge.t = value;
        }
    }

    private int buddyAGage;
    public static int BuddyAGage
    {
        get
        {
            // The three buddy gauges repeat the same pattern on buddyAAttack, buddyBAttack and
            // buddyCAttack.
            var buddyCommand = CartridgeBase<WorldObjects>.Instance.player?.parameter?.playerParameter;
            if(buddyCommand == null){
                return 0;
            }
            return (int)buddyCommand.buddyAAttack.t;
        }
        set
        {
            var buddyCommand = CartridgeBase<WorldObjects>.Instance.player?.parameter?.playerParameter;
            if(buddyCommand == null){
                return ;
            }
            buddyCommand.buddyAAttack.t = value;
        }
    }

    private int buddyBGage;
    public static int BuddyBGage
    {
        get
        {
            var buddyCommand = CartridgeBase<WorldObjects>.Instance.player?.parameter?.playerParameter;
            if(buddyCommand == null){
                return 0;
            }
            return (int)buddyCommand.buddyBAttack.t;
        }
        set
        {
            var buddyCommand = CartridgeBase<WorldObjects>.Instance.player?.parameter?.playerParameter;
            if(buddyCommand == null){
                return;
            }
            buddyCommand.buddyBAttack.t = value;
        }
    }

    private int buddyCGage;
    public static int BuddyCGage
    {
        get
        {
            var buddyCommand = CartridgeBase<WorldObjects>.Instance.player?.parameter?.playerParameter;
            if(buddyCommand == null){
                return 0;
            }
            return (int)buddyCommand.buddyCAttack.t;
        }
        set
        {
            var buddyCommand = CartridgeBase<WorldObjects>.Instance.player?.parameter?.playerParameter;
            if(buddyCommand == null){
                return;
            }
            buddyCommand.buddyCAttack.t = value;
        }
    }

    private int ninguAValue;
    public static int NinguAValue { 
        get{ 
            // Buddy item slots A, B and C map to held-count indexes 0, 1 and 2 in GameManager.
            return CartridgeBase<GameManager>.Instance.GetBuddyItemHeldCount(0);
        } 
        set { 
            CartridgeBase<GameManager>.Instance.SetBuddyItemHeldCount(0, value);
        } 
    }

    private int ninguBValue;
    public static int NinguBValue { 
        get{ 
            return CartridgeBase<GameManager>.Instance.GetBuddyItemHeldCount(1);
        } 
        set { 
            CartridgeBase<GameManager>.Instance.SetBuddyItemHeldCount(1, value);
        }
    }

    private int ninguCValue;
    public static int NinguCValue { 
        get{
            return CartridgeBase<GameManager>.Instance.GetBuddyItemHeldCount(2);
        } 
        set { 
            CartridgeBase<GameManager>.Instance.SetBuddyItemHeldCount(2, value);
        }
    }

    private int affectionA;
    public static int AffectionA 
    { 
        get 
        { 
            // Affection lives in the save data's playerBasic, and writes go through
            // SetAffectionDirect, so pop writes the stored values back into the save data object.
            var saveOrganizer = CartridgeBase<SaveDataOrganizer>.Instance;
            return saveOrganizer.saveData.playerBasic.GetAffection(BuddyType.A); 
        } 
        set 
        { 
            var saveOrganizer = CartridgeBase<SaveDataOrganizer>.Instance;
            saveOrganizer.saveData.playerBasic.SetAffectionDirect(BuddyType.A, value);
        }
    }

    private int affectionB;
    public static int AffectionB
    {
        get
        {
            var saveOrganizer = CartridgeBase<SaveDataOrganizer>.Instance;
            return saveOrganizer.saveData.playerBasic.GetAffection(BuddyType.B); 
        } 
        set 
        { 
            var saveOrganizer = CartridgeBase<SaveDataOrganizer>.Instance;
            saveOrganizer.saveData.playerBasic.SetAffectionDirect(BuddyType.B, value);
        }
    }

    private int affectionC;
    public static int AffectionC
    {
        get 
        { 
            var saveOrganizer = CartridgeBase<SaveDataOrganizer>.Instance;
            return saveOrganizer.saveData.playerBasic.GetAffection(BuddyType.C); 
        } 
        set 
        { 
            var saveOrganizer = CartridgeBase<SaveDataOrganizer>.Instance;
            saveOrganizer.saveData.playerBasic.SetAffectionDirect(BuddyType.C, value);
        }
    }

    public void initialize()
    {
        // Resets only the stored copies; the live game values are untouched until pop is called.
        this.money = 0;
        this.enemy = 0;
        this.timer = 0;
        this.spSkillGage = 0;
        this.buddyAGage = this.buddyBGage = this.buddyCGage = 0;
        this.ninguAValue = this.ninguBValue = this.ninguCValue = 0;
        this.affectionA = this.affectionB = this.affectionC = 0;
    }

    // 中間チェックポイントの情報
    public void backup()
    {
        // Gauges captured while there is no player parameter are stored as 0, and pop later writes
        // 0 back for them.
        this.money = StageReviveInfo.Money;
        this.enemy = StageReviveInfo.Enemy;
        this.timer = StageReviveInfo.Timer;
        this.spSkillGage = StageReviveInfo.SpSkillGage;
        this.buddyAGage = StageReviveInfo.BuddyAGage;
        this.buddyBGage = StageReviveInfo.BuddyBGage;
        this.buddyCGage = StageReviveInfo.BuddyCGage;
        this.ninguAValue = StageReviveInfo.NinguAValue;
        this.ninguBValue = StageReviveInfo.NinguBValue;
        this.ninguCValue = StageReviveInfo.NinguCValue;
        this.affectionA = StageReviveInfo.AffectionA;
        this.affectionB = StageReviveInfo.AffectionB;
        this.affectionC = StageReviveInfo.AffectionC;
    }

    // 中間チェックポイントの情報を戻す
    public void pop()
    {
        StageReviveInfo.Money = this.money;
        StageReviveInfo.Enemy = this.enemy;
        StageReviveInfo.Timer = this.timer;
        StageReviveInfo.SpSkillGage = this.spSkillGage;
        StageReviveInfo.BuddyAGage = this.buddyAGage;
        StageReviveInfo.BuddyBGage = this.buddyBGage;
        StageReviveInfo.BuddyCGage = this.buddyCGage;

        // Counts stored as 99 or more are skipped, which leaves the live count as it is. Example:
        // a stored 5 is written back, but a stored 99 is not.
        var MAX = 99;
        if( this.ninguAValue < MAX) { StageReviveInfo.NinguAValue = this.ninguAValue; }
        if( this.ninguBValue < MAX) { StageReviveInfo.NinguBValue = this.ninguBValue; }
        if( this.ninguCValue < MAX) { StageReviveInfo.NinguCValue = this.ninguCValue; }

        // Affection is restored along with the battle values, so affection changes made after
        // backup are undone on revive.
        StageReviveInfo.AffectionA = this.affectionA;
        StageReviveInfo.AffectionB = this.affectionB;
        StageReviveInfo.AffectionC = this.affectionC;
    }

    public static void output()
    {
    }
}
