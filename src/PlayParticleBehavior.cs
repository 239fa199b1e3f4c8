/*
 * Caches the attached ParticleSystem in Start; PlayParticle then plays it on request.
 */
using UnityEngine;


public class PlayParticleBehavior : MonoBehaviour
{
    private ParticleSystem myParticle;

    // Use this for initialization
    void Start()
    {
        myParticle = GetComponent<ParticleSystem>();
		
	}
	
	public void PlayParticle ()
    {
        myParticle.Play();
	}
}
