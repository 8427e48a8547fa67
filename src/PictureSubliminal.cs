/*
 * Flashes a textured picture briefly. SetTexture assigns the image and a random scale that keeps
 * its aspect ratio. Appear uses DOTween to raise the material's alpha, hold it, and fade it back
 * to zero. Start makes the material fully transparent white, so the picture stays hidden until
 * Appear runs.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class PictureSubliminal : Subliminal
{
	public enum Mode
	{
		Mode_Default
	}

	public bool debugAppear;

	public float FadeInTime = 0.1337f;
	public float FadeOutTime = 0.1337f;
	public float StayTime = 0.1337f;
	public float MaxAlpha = 1.0f;
	public float minScale = 1f;
	public float maxScale = 2f;
	public Mode RenderMode;

	// Use this for initialization
	void Start()
	{
		DOTween.Init();
		switch (RenderMode)
		{
			case Mode.Mode_Default:
				GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 0f);
				break;
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Inspector trigger: setting it plays one Appear with the default timings and then clears
		// itself.
		if (debugAppear)
		{
			debugAppear = false;
			Appear(FadeInTime, StayTime, FadeOutTime);
		}
	}

	public void Appear(float fadeIn, float stay, float fadeout)
	{
		switch (RenderMode)
		{
			case Mode.Mode_Default:
				Material mat = gameObject.GetComponent<Renderer>().material;
				DOTween.To(() => { return mat.color; }, x => mat.color = x, new Color(1f, 1f, 1f, MaxAlpha), fadeIn);
				// Both tweens are created at once, but the fade-out waits fadeIn plus stay; with
				// the 0.1337 s defaults it starts at 0.2674 s and ends at about 0.401 s.
				DOTween.To(() => { return mat.color; }, x => mat.color = x, new Color(1f, 1f, 1f, 0f), fadeout)
					.SetDelay(stay + fadeIn);
				break;
		}
	}

	public void SetTexture(Texture texture2D)
	{
		switch (RenderMode)
		{
			case Mode.Mode_Default:
				gameObject.GetComponent<Renderer>().material.mainTexture = texture2D;
				float height = texture2D.height;
				float width = texture2D.width;
				float scale = UnityEngine.Random.Range(minScale, maxScale);
				// The longer side gets the random scale and the shorter side is shrunk by the
				// aspect ratio: a 200×100 texture with scale 1.5 gets a scale of (1.5, 0.75, 1.5).
				if (height > width)
				{
					transform.localScale = new Vector3(scale * width / height, scale, scale);
				}
				else
				{
					transform.localScale = new Vector3(scale, scale * height / width, scale);
				}

				break;
		}
	}

	public void Appear()
	{
		Appear(FadeInTime, StayTime, FadeOutTime);
	}
}
