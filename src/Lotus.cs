/*
 * Shows a lotus and plays its particles on Enable. Disable hides it and stops emission, then a
 * coroutine waits for the live particles to die before handing the object back to the spawner's
 * pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Lotus : MonoBehaviour {
	public GameObject Display;
	public ParticleSystem Particle;
	private bool ignoreNextActive;

	public void Enable() {
		Display.SetActive(true);
		if(this.Particle != null) Particle.Play(false);
	}

	public void Disable() {
		Display.SetActive(false);
		if(this.Particle != null) Particle.Stop(false);
		StartCoroutine(this.StopCoroutine());
	}

	private IEnumerator StopCoroutine() {
		// Waiting on IsAlive lets the particles already in the air finish before the object is
		// pooled.
		if(this.Particle != null) {
			while(Particle.IsAlive(false)) yield return null;
		}
		Game.Instance.ObjectSpawner.ReturnALotus(this.gameObject);
	}
}
