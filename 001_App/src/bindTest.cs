/*
 * Two seconds after start, binds the director's timeline outputs by exact stream name to the
 * player and buddy animators and the particle object, then plays the timeline and waits until it
 * stops.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Playables;

public class bindTest : MonoBehaviour 
{
    [SerializeField] 
    private Animator player;

    [SerializeField] 
    private Animator buddy;

    [SerializeField] 
    private ParticleSystem particle;

    [SerializeField] 
    private PlayableDirector director;

	IEnumerator Start()
    {
        yield return new WaitForSeconds(2.0f);
        foreach (var b in director.playableAsset.outputs)
        {
            if (b.streamName == "PlayerAnimationTrack")
            {
                director.SetGenericBinding(b.sourceObject, player);
            }
            
            if (b.streamName == "BuddyAnimationTrack")
            {
                director.SetGenericBinding(b.sourceObject, buddy);
            }
            
            if (b.streamName == "Particle")
            {
                director.SetGenericBinding(b.sourceObject, particle.gameObject);
            }
        }

        bool bEnd = false;
        // The handler is attached before Play so the flag sees the stop; outputs with other stream
        // names stay unbound.
        director.stopped += (d) =>
        {
            bEnd = true;
        };
        
        director.Play();
        yield return new WaitWhile(() => false == bEnd);

        yield return null;
    }

	void Update () 
    {
		
	}
}
