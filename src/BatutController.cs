/*
 * A bouncing pad that plays its animation and a sound when hit, but only while enabled. It starts
 * disabled for one second and is disabled again when the level completes.
 */
using UnityEngine;

public class BatutController : MovieClipBase {

    public AudioSource batutSound;

    BoxCollider2D __batutCollider;

    PhysicsMaterial2D matBatud;

    public bool isPartOfPool = false;
    public BatutPool batutPoolController;

    bool _canWork = true;

    void Start() {
        InitMovieClipBase();

        __batutCollider = GetComponent<BoxCollider2D>();
        matBatud = __batutCollider.sharedMaterial;
        _CantWorkHandler(null);
        Invoke("CanWork", 1);
        NotificationCenter.getI.addCallback("LEVEL_COMPLETED_NOTIFY", _CantWorkHandler);

    }

    void CanWork() {
        _canWork = true;
        __batutCollider.sharedMaterial = matBatud;
    }

    void _BatutSound() {
        if (!isPartOfPool) {
            batutSound.Play();
        }
    }

    /// <summary>
    /// Removing the physics material takes away the bounce as well as the sound and animation.
    /// </summary>
    void _CantWorkHandler(object sender) {
        _canWork = false;
        __batutCollider.sharedMaterial = null;
    }

    void OnCollisionEnter2D(Collision2D __collision) {
        if (!_canWork) {
            return;
        }
        // The sound waits a random delay of up to 0.12 seconds. Pads in a pool stay silent here,
        // and the pool plays one shared sound instead.
        Invoke("_BatutSound", Random.Range(0f, 0.12f));
        if (batutPoolController != null) {
            batutPoolController.BatutJump();
        }
        _animation.PlayAnimation("onlyOneAnimation", null, true, false, 1, delayBetweenFrames, 0, null);

    }

    void OnDestroy() {
        NotificationCenter.getI.removeCallback("LEVEL_COMPLETED_NOTIFY", _CantWorkHandler);
    }

}
