/*
 * Sets up a test scene from its first-time initialisation and handles in-game messages. LoadMenu
 * waits in turn for the game frame, the persistent UI instance and a spawned player. It then gives
 * GameManager the first root-level Volume, builds the battle UI and starts caching each buddy
 * actor. Only after that does it enable pausing and subscribe to GameManager's messages, sending
 * pause packets to CommonParts, death packets to PlayerDead and fall packets to an inline respawn.
 * The subscription is disposed with this object's GameObject.
 */
using Rensaren.GameFrame;
using App.Core;
using UniRx;
using UnityEngine;
using Cysharp.Threading.Tasks;
using App.ActorCartridge;

class ActionTestUIManager : LauncherCartridgeBase<ActionTestUIManager>
{
    public override void Register()
    {
        // Only the first-time hook is registered; LoadMenu is not awaited, so Register returns
        // before setup is done.
        Entry(this._firstTimeInitialize);
    }
	
	private void _firstTimeInitialize(Unit _unit)
    {
        LoadMenu().Forget();
	}

    /// <summary>
    /// Always loads the actor's cache; an actor is created only when bWithCreate is true, so the
    /// false passed below caches without spawning.
    /// </summary>
    async UniTask LoadActor(App.DataTableActor.ID actorID, bool bWithCreate)
    {
        await App.Core.ActorManager.Instance.CreateCache(actorID);

        if (bWithCreate)
        {
            var actor = await App.Core.ActorManager.Instance.CreateActor(actorID);
            actor.safetyActive = true;
        }
    }

    async UniTask LoadMenu()
    {
        await GameFrame.AllReadyWaitTask();
        // Waiting while the negation holds means waiting until the persistent UI controller
        // reports it is instancing.
        await UniTask.WaitWhile(() => !PersistentUIControllerGF.isInstancing);

        var wo = GameFrame.GetCartridge<WorldObjects>();
        // Polled each frame until WorldObjects has a player, since the fall handler below
        // dereferences it.
        await UniTask.WaitWhile(() =>
        {
            if (wo.player == null)
                return true;

            return false;
        });

        // Only root objects are searched and the first with a Volume wins; with none,
        // GameManager's volume is left as it was.
        foreach (var go in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects())
        {
            var sceneVolume = go.GetComponent<UnityEngine.Rendering.Volume>();
            if (sceneVolume != null)
            {
                App.Core.GameManager.Instance.volume = sceneVolume;
                break;
            }
        }

        // UI
        await App.Core.BattleUIManager.Instance.CraeteUI();

        // READY
        for (var type = App.BuddyType.A; type < App.BuddyType.NONE; ++type)
        {
            // Walks BuddyType from A up to but not including NONE, so it needs NONE after every
            // buddy type; each cache load is not awaited and can finish after the subscription
            // starts.
            var actorID = GameManager.BuddyActorID(type);
            LoadActor(actorID, false).Forget();
        }
        
		TimeKeeper.Instance.pauseEnable = true;
        GameManager.Instance.Reciver().Subscribe(packet =>
        {
            switch(packet.id)
            {
                case App.DataTableMessage.ID.System_Pause:
                    CommonParts(packet);
                    break;

                case App.DataTableMessage.ID.InGame_PlayerDead:
                    PlayerDead(packet);
                    break;

                case App.DataTableMessage.ID.InGame_PlayerFall:
                    // Respawns at the first node of playerSpawnList, or at the brain's
                    // firstPosition when the list is empty; both branches zero the velocity so
                    // fall speed does not carry over.
                    var nextNode = WorldObjects.Instance.playerSpawnList.First;
                    var player = WorldObjects.Instance.player;

                    if(nextNode == null)
                    {
                        // The cast requires the player's brain class to be ActorBrainPlayer.
                        player.transform.position = ((ActorBrainPlayer)WorldObjects.Instance.player.brain.brainClass).firstPosition;
                        player.unityRigidbody.velocity = Vector3.zero;
                    }
                    else
                    {
                        player.transform.position = nextNode.Value.transform.position;
                        player.unityRigidbody.velocity = Vector3.zero;
                    }

                    break;


            }
        }).AddTo(gameObject);
    }

    static void Unpause()
    {
        TimeKeeper.Instance.isPause = false;
    }

    static void PlayerDead(GameManagerMessage.Packet packet)
    {
        // Any selection other than Negative refills HP and returns the player to IDLE in place;
        // Negative sends InGame_Continue and still refills HP, without the act change.
        PersistentUIControllerGF.Instance.PersistentUIController
            .ShowConfirm("復活しますか?", "はい", "あきらめる", false, (eConfirmSelection) =>
            {
                var eSelection = (UXSubmitCancelDialog.eSelection)eConfirmSelection;
                if (eSelection != UXSubmitCancelDialog.eSelection.Negative)
                {
                    var player = WorldObjects.Instance.player;
                    player.parameter.actorParameter.hp.Full();
                    player.actPlayback.RequestAct(App.DataTableAct.ID.IDLE, false);
                    return;
                }

                GameManager.Instance.Send(new GameManagerMessage.Packet(App.DataTableMessage.ID.InGame_Continue, 0));
                WorldObjects.Instance.player.parameter.actorParameter.hp.Full();
            });
    }

    static void CommonParts(GameManagerMessage.Packet packet)
    {
        // A zero argInt is ignored by this handler.
        if(packet.argInt != 0)
        {
            BattleUIManager.Instance.battleController.PauseUIController.Show((eEndpointAction) =>
            {
            // Each listed endpoint action only clears TimeKeeper's pause flag; other values leave
            // it set.
            switch(eEndpointAction){
                case UXBPauseMenuInternal.eEndpointAction.Nothing:
                    ActionTestUIManager.Unpause();
                    break;

                case UXBPauseMenuInternal.eEndpointAction.Retire:
                    ActionTestUIManager.Unpause();
                    break;

                case UXBPauseMenuInternal.eEndpointAction.Retry:
                    ActionTestUIManager.Unpause();
                    break;
            }
        });
        }
    }
}
