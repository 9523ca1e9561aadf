/*
 * Moves a meteor in a straight line at constant speed from start to end with iTween and destroys
 * it on arrival. Each frame it hides the animated part unless the core or tail point lies inside
 * the camera view.
 */
using UnityEngine;

public class MeteorController : MovieClipBase {
	public Transform corePosition;
	public Transform tailPosition;

	Camera mainCamera;

    /// <summary>
    /// Must run right after instantiation, because it sets mainCamera, which Update reads.
    /// </summary>
    public void InitMeteorit(float __speedFlying, float __frameDelay, Vector3 __startPosition, Vector3 __endPosition)
    {
		InitMovieClipBase(0, false);
		mainCamera = Camera.main;
		transform.position = __startPosition;
		_animation.PlayAnimation("onlyOneAnimation", null, false, true, 1, __frameDelay);
        iTween.MoveTo(gameObject, iTween.Hash("name", "meteoritFlyingTween", "position", __endPosition, "speed", __speedFlying, "oncomplete", "_EndFlying", "easetype", iTween.EaseType.linear, "oncompletetarget", gameObject));
	}

	void _EndFlying()
	{
		Destroy(gameObject);
	}

	void Update()
	{
		Vector2 __viewPortCorePosition = mainCamera.WorldToViewportPoint(corePosition.position);
		Vector2 __viewPortTailPosition = mainCamera.WorldToViewportPoint(tailPosition.position);
		
		// Viewport coordinates strictly between 0 and 1 count as on screen; for example, a core at
		// x 1.2 with a tail at x 0.9 keeps the meteor visible.
		if((__viewPortCorePosition.x > 0 && __viewPortCorePosition.x < 1 && __viewPortCorePosition.y > 0  && __viewPortCorePosition.y < 1) ||
			(__viewPortTailPosition.x > 0 && __viewPortTailPosition.x < 1 && __viewPortTailPosition.y > 0  && __viewPortTailPosition.y < 1))
		{
			_animation.gameObject.SetActive(true);
		}
		else
		{
			_animation.gameObject.SetActive(false);
		}
	}
}
