/*
 * Plays a set list of particle systems on request and gives the object a method that deactivates
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnParticleHelper : MonoBehaviour {
    public List<ParticleSystem> Particles;

    public void PlayParticle()
    {
        // A null list is skipped; an empty list plays nothing.
        if (Particles != null)
        {
            int particlesCount = Particles.Count;
            for (int i = 0; i < particlesCount; i++)
            {
                // false plays only the listed systems, not their child systems.
                Particles[i].Play(false);
            }
        }
    }

    /// <summary>
    /// Deactivating stops this object's Update calls and coroutines until it is enabled again.
    /// </summary>
    public void DisableWhenEnd()
    {
        this.gameObject.SetActive(false);
    }
}
