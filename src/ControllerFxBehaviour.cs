/*
 * Fades a sprite in as soon as Init runs, starts fading it out half a second later, and destroys
 * the host object one second after that fade-out begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ControllerFxBehaviour : MonoBehaviour {
        
	public void Init (SpriteRenderer renderer) {
        StartCoroutine(ScreenUtils.FadeIn(renderer, 0.025f));
        StartCoroutine(DelayedFadeOut(renderer));
    }

    private IEnumerator DelayedFadeOut(SpriteRenderer renderer) {
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(ScreenUtils.FadeOut(renderer, 0.025f));
        yield return new WaitForSeconds(1f);
        Destroy(gameObject);
    }
}
