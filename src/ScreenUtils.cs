/*
 * Provides camera and sprite geometry plus fade coroutines used by the scene loaders.
 * OrthographicBounds gives the visible world rectangle. The UsableBounds overloads fit an aspect
 * ratio inside it, optionally after removing vertical margins. The sprite helpers report sizes
 * doubled, so callers multiply their scale by two. The fades step alpha by 0.1 per wait and stop
 * early if the renderer is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class ScreenUtils
{
	/// <summary>
	/// Returns padded, exact screen bounds of the specified orthographic camera according to what it's being rendered.
	/// </summary>
	/// <returns>Screen bounds</returns>
	/// <seealso cref="http://gamedev.stackexchange.com/questions/86879/unity3d-camera-resolution-independent-edge-detection"/>
	public static Bounds OrthographicBounds(this Camera camera)
	{
		if (!camera.orthographic) {
			throw new System.ArgumentException(string.Format("The camera {0} is not Orthographic", camera.name));
		}

		Transform cameraTransform = camera.transform;

		float cameraPosX = cameraTransform.position.x;
		float cameraPosY = cameraTransform.position.y;

		float cameraOrthoHeight = camera.orthographicSize * 2;
        
		// Width follows the screen aspect: orthographicSize 5 on a 1080×1920 screen gives height
		// 10 and width 5.625.
		float boundsWidth = cameraOrthoHeight * Screen.width / Screen.height;
		float boundsHeigh = cameraOrthoHeight;

		return new Bounds (new Vector3 (cameraPosX, cameraPosY, 0), new Vector3 (boundsWidth, boundsHeigh, 0));
	}
    
	public static Bounds UsableBounds(Bounds bounds, float aspectRatio)
	{
		float boundsWidth = bounds.extents.x * 2;
		float boundsHeigh = bounds.extents.y * 2;
		float adjustWidth = boundsWidth / aspectRatio;

		// Fits the largest rectangle of the given width/height ratio. For 5.625×10 and ratio 0.5,
		// the full width would need height 11.25, more than 10, so the result is 5×10.
		if (adjustWidth <= boundsHeigh) {
			return new Bounds (bounds.center, new Vector3 (boundsWidth, adjustWidth, 0));
		}
		else {
			float adjustHeigh = aspectRatio * boundsHeigh;
			return new Bounds (bounds.center, new Vector3 (adjustHeigh, boundsHeigh, 0));
		}
	}

	public static Bounds UsableBounds(Bounds bounds, float aspectRatio, float freeY)
	{
		// freeY is taken from the half-height, so the margin is removed at both top and bottom.
		// With extents.y 5 and freeY 1, the height becomes 8; negative space throws.
		float adjustHeigh = bounds.extents.y - freeY;

		if (adjustHeigh < 0) {
			throw new System.ArgumentException ("There is no enought space to grant vertical margin");
		}

		Vector3 newMargin = new Vector3 (bounds.extents.x, adjustHeigh, bounds.extents.z) * 2;
		Bounds marginBounds = new Bounds (bounds.center, newMargin);

		return UsableBounds (marginBounds, aspectRatio);
	}

	public static Vector3 GetSizeFromSprite(GameObject obj) {
		Vector3 bounds = new Vector3 (0, 0, 0);
		SpriteRenderer spriteRenderer = obj.GetComponent<SpriteRenderer> ();
		if (spriteRenderer == null) {
			throw new System.ArgumentException ("GameObject must have got SpriteRenderer component");
		}
		// Doubling the sprite size is why callers multiply their scale by two.
		bounds.x = spriteRenderer.sprite.bounds.size.x * 2;
		bounds.y = spriteRenderer.sprite.bounds.size.y * 2;
		return (bounds);
	}

	public static Vector3 GetScaleForSprite(Sprite sprite, float width, float heigh) {
		float spriteWidth = sprite.bounds.size.x * 2;
		float spriteHeigh = sprite.bounds.size.y * 2;
		// Factors are halved by the doubled sprite size; callers multiply by two to get the true
		// scale.
		float factorX = width / spriteWidth;
		float factorY = heigh / spriteHeigh;
		return new Vector3 (factorX, factorY, 0f);
	}

	public static IEnumerator FadeIn(SpriteRenderer renderer, float speedSeconds) {
		float f = 0f;
		// Starts fully transparent and raises alpha by 0.1 per wait up to fully opaque, eleven
		// steps; at 0.05 s that is roughly half a second.
		while (f < 1.05f) {
			if (renderer == null) {
				break;
			}
			Color c = renderer.material.color;
			c.a = Mathf.Clamp01 (f);
			renderer.material.color = c;
			yield return new WaitForSeconds (speedSeconds);
			f += 0.1f;
		}
	}

	public static IEnumerator FadeOut(SpriteRenderer renderer, float speedSeconds) {
		float f = 1f;
		// Mirrors FadeIn, starting opaque and lowering alpha by 0.1 per wait down to fully
		// transparent.
		while (f > -0.05f) {
			if (renderer == null) {
				break;
			}
			Color c = renderer.material.color;
			c.a = Mathf.Clamp01 (f);
			renderer.material.color = c;
			yield return new WaitForSeconds (speedSeconds);
			f -= 0.1f;
		}
	}
}
