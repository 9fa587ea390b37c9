/*
 * Makes an object bob: after a random pause drawn from animationDelayRange, it tweens its local y
 * up by displacementY and back, and repeats while enabled. Init must set these values before
 * StartFlying; StopFlying ends the loop and cancels this object's tweens.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

public class GGFlying : MonoBehaviour {
	public float displacementY;
	public float animationDuration;
	public RangeF animationDelayRange;

	public void Init(float displacementY, float animationDuration, RangeF animationDelayRange) {
		this.displacementY = displacementY;
		this.animationDuration = animationDuration;
		this.animationDelayRange = animationDelayRange;
	}

	public void StartFlying() {
		enabled = true;
		// Started by name so that StopCoroutine with the same string can stop it.
		StartCoroutine("FlyingLoop");
	}

	public void StopFlying() {
		enabled = false;
		StopCoroutine("FlyingLoop");
		LeanTween.cancel(gameObject);
	}

	IEnumerator FlyingLoop() {
		while(enabled) {
			yield return new WaitForSeconds(animationDelayRange.Random());
			yield return AnimationLoop();
		}
	}

	IEnumerator AnimationLoop() {
		LTDescr tween = LeanTween.moveLocalY(gameObject, transform.localPosition.y + displacementY, animationDuration).setEase(LeanTweenType.easeInOutQuad ).setLoopPingPong(1);
		yield return tween.Wait();
	}
}
