using UnityEngine;
using App.Core;
using App.ActorCartridge;
using Rensaren.GameFrame;

public class SnowRenderObject : MonoBehaviour
{
    ParticleSystem ps;
    // Start is called before the first frame update
    void Start()
    {
        ps = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        setActive();
    }

    void setActive(){
        var actor = WorldObjects.Instance.player.controller;
        // Pause freezes current flakes in place rather than clearing them.
        if(actor.IsState(ActorController.State.Fall)){
            ps.Pause();
        }
        // Other states leave the system as last set.
        if(actor.IsState(ActorController.State.OnGround)){
            ps.Play();
        }
    }
}
