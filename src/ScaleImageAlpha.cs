/*
 * Animates the alpha of an attached Image and/or SpriteRenderer along an AnimationCurve, stepping
 * by real time so it runs while the game is paused. scaleAlpha enables the renderers and starts
 * the animation, using curveDown when the target is 0 and curveUp otherwise. Update advances the
 * curve time by scaleSpeed each second; once that time reaches 1 it snaps alpha to the target and
 * can disable the renderers. The Image uses colorRGB as its grey level, while the sprite stays
 * white.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScaleImageAlpha : MonoBehaviour {

	public bool loop;
	public AnimationCurve curveUp;
	public AnimationCurve curveDown;
	public float colorRGB;


	[Range(.01f, 20f)]
	public float scaleSpeed = 1.0f;
	private AnimationCurve currentCurve;
	private float end;
	private float current;
	private bool isScaling;
	private Image image;
	private SpriteRenderer sprite;
	bool hideImg=true;
	float lastTime;
	float timeEv;

	void Awake()
	{		image = GetComponent<Image>();
		sprite = GetComponent<SpriteRenderer>();
	}
	public void scaleAlpha(float start_, float end_,bool hideImage=true)
	{
		isScaling = true;
		end = end_;
		current = start_;
		lastTime = Time.realtimeSinceStartup;
		if (image)
			image.enabled = true;
		if (sprite)
			sprite.enabled = true;
		if (end == 0) {
			currentCurve = curveDown;
		} else {
			currentCurve = curveUp;
		}
			timeEv = 0;
			hideImg = hideImage;
	}

	public bool isStillScaling()
	{
		return isScaling;
	}

	public void instantEnd()
	{
		if (image)
			image.color = new Color (colorRGB, colorRGB, colorRGB, 1.0f);
		if (sprite)
			sprite.color = new Color (1.0f,1.0f,1.0f, 1.0f);
	}
	
	public void instantHide()
	{
		if (image)
			image.color = new Color (colorRGB, colorRGB, colorRGB, 0.0f);
		if (sprite)
			sprite.color = new Color (1.0f,1.0f,1.0f, 0.0f);
	}

	/// <summary>
	/// This uses exact float equality, so it matches only alphas set exactly, such as the end value
	/// snapped in Update or the 0 and 1 from the instant methods.
	/// </summary>
	public bool targetAlpaReached(float a)
	{
		if (image) {
			if(image.color.a==a)
				return true;
		}
		if (sprite) {
			if(sprite.color.a==a)
			return true;
		}
		return false;
	}

	void Update () {
		if (isScaling) {

			float currentTime = Time.realtimeSinceStartup;
			float deltaTime = currentTime - lastTime;
			lastTime = currentTime;

			// With scaleSpeed 2, the curve reaches time 1 after half a second of real time.
			timeEv += deltaTime * scaleSpeed;
			current = currentCurve.Evaluate (timeEv);
			if (image)
				image.color = new Color (colorRGB, colorRGB, colorRGB, current);
			if (sprite)
				sprite.color = new Color (1.0f,1.0f,1.0f, current);
			if (timeEv >= 1) {
				if (image)
					image.color = new Color (colorRGB, colorRGB, colorRGB, end);
				if (sprite)
					sprite.color = new Color (1.0f,1.0f,1.0f, end);
				isScaling = false;
				if (hideImg&&image)
					image.enabled = false;
				if(hideImg&&sprite)
					sprite.enabled = false;
				timeEv = 0;
			}
		}
	}
}
