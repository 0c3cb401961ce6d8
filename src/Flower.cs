/*
 * Displays one flower whose look depends on rarity. SetFlowerRarity switches child objects 1 and 2
 * on or off and picks the Animator state to use. PlayGrowAnim then plays that state, or runs a
 * scale-and-spin coroutine when there is no Animator. Deactivating the object itself collapses the
 * ResetTrans scales to zero, and ShowFlowerNoAnim restores them. ParticleColor writes the petal
 * start colour through the main module cached in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Flower : MonoBehaviour {
	public List<SpriteRenderer> Renders;
	public ParticleSystem FallingPetals;
	public List<Transform> ResetTrans;
	public Animator Animate;
	public bool UseParticle;

	private static int commonAnimID = Animator.StringToHash("Common");
	private static int rareAnimID = Animator.StringToHash("Rare");
	private static int epicAnimID = Animator.StringToHash("Epic");
	private int activeAnimID;
	private Color32 particleColor;

	/// <summary>
	/// This is cached once in Awake, and writes through it reach FallingPetals. It stays unset when
	/// there is no particle system.
	/// </summary>
	private ParticleSystem.MainModule fallingPetalsSetting;

	public Color32 ParticleColor 
	{
		set
		{
			this.particleColor = value;
			// This is a single-colour gradient, so every petal starts with exactly particleColor.
			ParticleSystem.MinMaxGradient gradient = new ParticleSystem.MinMaxGradient();
			gradient.mode = ParticleSystemGradientMode.Color;
			gradient.color = this.particleColor;
			
			if(this.FallingPetals != null) {
				fallingPetalsSetting.startColor = gradient;
			}
		}
		get 
		{
			return this.particleColor;
		}
	}

	void Awake() {
		this.particleColor = Color.white;

		if(FallingPetals != null) {
			fallingPetalsSetting = FallingPetals.main;
		}
	}
	
	public void FallPetal() {
		// Passing false plays only this system, not any child particle systems.
		if(this.FallingPetals != null) FallingPetals.Play(false);
	}

	public void OnEmitParticle() {
	}

	public void Emit() {
	}

	/// <summary>
	/// Grows the flower from almost zero to its current scale over about one second while spinning
	/// up to 240 degrees. For example, at counter 0.5 the flower is at half scale and has turned
	/// 120 degrees. Only the scale is snapped at the end, so the final rotation is whatever the
	/// last frame set.
	/// </summary>
	private IEnumerator SimpleScaleAnim() {
		Vector3 target = this.transform.localScale;
		float zRotate = this.transform.localRotation.eulerAngles.z;
		// The counter starts at one frame's time rather than 0, so the first frame already shows a
		// non-zero scale.
		float counter = Time.deltaTime;
		while(counter < 1f) {
			this.transform.localScale = counter * target;
			this.transform.localRotation = Quaternion.Euler(0,0, zRotate + counter * 240);
			yield return null;
			counter += Time.deltaTime;
		}
		this.transform.localScale = target;
	}

	public void OnDisable() {
		// OnDisable also runs when a parent is deactivated, and then activeSelf is still true.
		// Returning here means the reset happens only when this object itself is switched off.
		if(this.gameObject.activeSelf) return;
		
		if(this.Animate != null)
			this.Animate.enabled = false;
		for(int i=0;i<this.ResetTrans.Count;i++)
			this.ResetTrans[i].localScale = Vector3.zero;
	}

	public void ShowFlowerNoAnim() {
		for(int i=0;i<this.ResetTrans.Count;i++)
			this.ResetTrans[i].localScale = Vector3.one;
	}

	public void PlayGrowAnim() {
		if(this.Animate != null) {
			this.Animate.enabled = true;
			// Layer -1 with normalized time 0 restarts the rarity's state from the beginning.
			this.Animate.Play(this.activeAnimID, -1, 0);
		} else {
			StartCoroutine(this.SimpleScaleAnim());
		}
	}

	public void OnAnimationDone() {
		// Turning the Animator off stops it from driving the transforms. PlayGrowAnim turns it
		// back on.
		this.Animate.enabled = false;
	}

	public void SetFlowerRarity(FlowerRarity rarity) {

		// When FLOWER_LEVEL is 0, the children and activeAnimID are left as they were.
		if(GraphicProfiler.GetGameOption(GraphicProfiler.GameOption.FLOWER_LEVEL) > 0) {
			switch(rarity) {
				case FlowerRarity.Common:
					// Children 1 and 2 are extra layers: Common hides both, Rare shows child 1,
					// and Epic shows both.
					transform.GetChild(1).gameObject.SetActive(false);
					transform.GetChild(2).gameObject.SetActive(false);
					this.activeAnimID = commonAnimID;
					break;
				case FlowerRarity.Rare:
					transform.GetChild(1).gameObject.SetActive(true);
					transform.GetChild(2).gameObject.SetActive(false);
					this.activeAnimID = rareAnimID;
					break;
				case FlowerRarity.Epic:
					transform.GetChild(1).gameObject.SetActive(true);
					transform.GetChild(2).gameObject.SetActive(true);
					this.activeAnimID = epicAnimID;
					break;
			}
		}
	}
}
