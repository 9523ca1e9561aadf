/*
 * Shows a tutorial hand sprite that fades in, loops a "touch" animation, and fades out and
 * deactivates once it is tapped or its brick is reported exposed. InitHand must run first: it
 * zeroes every child's alpha and starts _ChangeAlpha, which steps the alphas each frame and then
 * calls actionAfterAlphaChanging. Each finished touch animation calls StopAndStartNextAnimation,
 * which either replays after 0.8 seconds or, if an expose is pending, starts the fade-out. Update
 * reads the first touch on Android and iOS, or the left mouse button elsewhere, and reports hits
 * inside tapRadius to the hands controller.
 */
using UnityEngine;
using System.Collections;
using System;

public class TutorialHandController : MovieClipBase {
    [HideInInspector]
    public Transform pointForTap;
    [HideInInspector]
    public Transform pointForVisualTap;

    private HandsTutorialController _handsControllerScript;
    /// <summary>
    /// Set once, by a tap or by BrickOfEliminatorHandExposed; after that Update ignores input.
    /// </summary>
    private bool _isExposed = false;

    /// <summary>
    /// Compared squared against the x/y distance to pointForTap, so z is ignored.
    /// </summary>
    public float tapRadius = 1f;
    /// <summary>
    /// Added to every child's alpha each frame, so 0.1 takes roughly ten frames from 0 to 1; Expose
    /// makes it negative.
    /// </summary>
    private float alphaSpeed = 0.1f;

    /// <summary>
    /// Defers the fade-out until the current touch animation ends, since only
    /// StopAndStartNextAnimation acts on it.
    /// </summary>
    private bool _isExposePending = false;

    private SpriteRenderer _firstAnimationChild;
    /// <summary>
    /// Run once when a fade finishes: playAnimTouch after the fade-in, DeactivateHand after the
    /// fade-out.
    /// </summary>
    private Action actionAfterAlphaChanging;

    /// <summary>
    /// Such a hand skips input in Update and only leaves through BrickOfEliminatorHandExposed.
    /// </summary>
    public bool eliminatorHand = false;

    // Use this for initialization
    public void InitHand(HandsTutorialController pHandsControllerScript) {
        InitMovieClipBase ();
        _animation.SetConcreteFrame ("wholeHandFrame", 0);

        _handsControllerScript = pHandsControllerScript;
        // Animation alpha stays off while the coroutine drives the fade; playAnimTouch and the end
        // of _ChangeAlpha turn it back on.
        _animation.UseAlphaChangingInAnimation (false);

        int _childCount = GetMainChild ().childCount;

        for (int x = 0 ; x < _childCount ; x++ ) {
            SpriteRenderer _spriteRenderer = GetMainChild ().GetChild (x).GetComponent<SpriteRenderer> ();
            Color _color = _spriteRenderer.color;
            _color.a = 0f;
            _spriteRenderer.color = _color;
        }

        // Only this child's alpha decides when a fade ends; all children start at 0 and are
        // stepped together.
        _firstAnimationChild = GetMainChild ().GetChild (0).GetComponent<SpriteRenderer> ();

        actionAfterAlphaChanging = playAnimTouch;

        StartCoroutine (_ChangeAlpha ());

    }

    private void StopAndStartNextAnimation() {
        if(_isExposePending) { 
            _isExposePending = false;
            Expose();
        } else {
            // Invoked by name so _HandWasTapped can cancel this pending replay with CancelInvoke.
            Invoke("playAnimTouch", 0.8f);
        }
    }

    private void playAnimTouch() {
        _animation.UseAlphaChangingInAnimation(true);
        actionAfterAlphaChanging = null;
        // Passing StopAndStartNextAnimation as the end callback is what makes the animation loop.
        _animation.PlayAnimation("touch", StopAndStartNextAnimation, true, false, 1, delayBetweenFrames);
    }
     

    IEnumerator _ChangeAlpha() {

        // Fade-in from 0 at 0.1 runs about ten passes, yielding at the end of each frame; fade-out
        // at -0.1 runs until alpha reaches 0.
        while (isFadeUnfinished()) {
            int _childCount = GetMainChild ().childCount;

            for (int x = 0 ; x < _childCount ; x++ ) {
                SpriteRenderer _spriteRenderer = GetMainChild ().GetChild (x).GetComponent<SpriteRenderer> ();
                Color _color = _spriteRenderer.color;
                _color.a += alphaSpeed;
                _spriteRenderer.color = _color;
            }
            yield return new WaitForEndOfFrame ();
        }
        if(actionAfterAlphaChanging != null) {
            actionAfterAlphaChanging();
        }
        _animation.UseAlphaChangingInAnimation (true);
    }

    private bool isFadeUnfinished() {
        if (alphaSpeed > 0f) {
            return _firstAnimationChild.color.a < 1f;
        } else {
            return _firstAnimationChild.color.a > 0f;
        }
    }



    public void BrickOfEliminatorHandExposed() {

        // Both _isExposed and _isExposePending are set once; the guard keeps the controller from being
        // notified twice.
        if ( _isExposed == true ) return;
        _isExposed = true;
        _handsControllerScript.EliminatorHandExposed ();
        _isExposePending = true;
    }


    private void Expose() {
        // Stops a fade-in that may still be running so two coroutines don't step the alphas at
        // once.
        StopAllCoroutines ();
        // A negative speed turns the same coroutine into a fade-out, and isFadeUnfinished then waits for
        // alpha to reach 0.
        alphaSpeed = - Mathf.Abs (alphaSpeed);

        actionAfterAlphaChanging = DeactivateHand;
        _animation.StopAnimation ();

        // Resetting to the whole-hand frame makes the fade-out show the full hand, not a mid-touch
        // frame.
        _animation.SetConcreteFrame ("wholeHandFrame", 0);

        StartCoroutine (_ChangeAlpha ());
    }

    private void DeactivateHand() {
        gameObject.SetActive (false); 
    }


    /// <summary>
    /// Update passes pointForTap.position here, not the touch point.
    /// </summary>
    private void _HandWasTapped(Vector3 __pos) {

        if (_isExposed == true) return;
        _isExposed = true;

        _handsControllerScript.CurrentHandExposed (__pos, pointForVisualTap.position);

        _isExposePending = true;

        // If the animation is idle, waiting on the 0.8-second replay, that replay is cancelled and
        // the pending flag is handled now; while playing, the end callback handles it.
        if (_animation.isPlaying == false) {
            CancelInvoke ("playAnimTouch");
            StopAndStartNextAnimation();
        }
    }

    bool _CheckTouch(Vector3 __pos) {

        // Example: offset (0.6, 0.8) gives 1.0, which is not below 1 for tapRadius 1, so the
        // boundary counts as a miss.
        float _sqrDistance = Mathf.Pow(__pos.x - pointForTap.position.x,2)+ Mathf.Pow(__pos.y - pointForTap.position.y,2);
        return (_sqrDistance < tapRadius * tapRadius);
    }

    private void Update() {
        if (_isExposed == true || eliminatorHand) return;

        if (Application.platform == RuntimePlatform.Android ||
           Application.platform == RuntimePlatform.IPhonePlayer) {
            if (Input.touches.Length > 0) {
                // Only the first touch, and only in the frame it begins, counts as a tap.
                if (Input.touches [0].phase == TouchPhase.Began) {

                    Vector3 _inputPosition = Camera.main.ScreenToWorldPoint (Input.touches [0].position);

                    if (_CheckTouch (_inputPosition)) {
                        _HandWasTapped (pointForTap.position);
                    } 
                }
            }
        } else if (Input.GetMouseButtonDown (0)) {

            Vector3 _inputPosition = Camera.main.ScreenToWorldPoint (Input.mousePosition);
            if (_CheckTouch (_inputPosition) ) {

                _HandWasTapped (pointForTap.position);
            } 
        }
    }




}
