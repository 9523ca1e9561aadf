/*
 * Runs a crushing press that drops and rises by iTween tweens, lowering the press object while
 * stretching its mount, with sounds, background and sky shakes and dust at impact. Start stores
 * both poses and, when cycled, schedules the first drop; each drop schedules the impact effects
 * and the rise, and the rise schedules the next drop, so the loop runs on Invoke timers. A button
 * message can break into the loop and force an immediate drop, and a level-completed notification
 * stops any further drops.
 */
using UnityEngine;

public class PressController : MonoBehaviour {
    public GameObject mountObject,pressObject;
    public AudioSource pressMovingAudioSource,pressPunchAudioSource;
    public AudioClip pressDownSound,pressUpSound,pressPunchSound;
    public PressDustController[] dustArray;

    /// <summary>
    /// Start fills these from the scene pose; the end pose is the start pose moved down by
    /// distance, with the mount's y scale grown by distance/50, so the default 100 lowers the press
    /// 100 local units and adds 2 to the mount's y scale.
    /// </summary>
    private Vector3 _initPositionOfPress,_initScaleOfMount,_endPositionOfPress,_endScaleOfMount;
    public bool cycled = true;
    public float distance = 100f,timeDown = .5f,pauseWhenDown = 1f,timeUp = 1f,
                           delayBeforeSoundPunch = .4f,delayBeforeDrop = 1.5f;
    public bool shakeBackground = true,shakeSky = true;
    private bool _canWork = true;
    private bool _buttonMessage = false;
	void Start () {
        _initPositionOfPress = pressObject.transform.localPosition;
        _initScaleOfMount = mountObject.transform.localScale;

        _endPositionOfPress = pressObject.transform.localPosition;
        _endPositionOfPress.y -= distance;
		_endScaleOfMount = mountObject.transform.localScale;
		_endScaleOfMount.y += distance/50f;

        if(cycled)
        {
            Invoke("_Drop",delayBeforeDrop);   
        }

        NotificationCenter.getI.addCallback("LEVEL_COMPLETED_NOTIFY",_CanWorkHandler);
	}
    void _CanWorkHandler(object sender)
    {
        _canWork = false;
    }
    void _Drop()
    {
        if(!LevelController.levelController)
            return;

        if(!_canWork)
            return;

        iTween.MoveTo(pressObject,iTween.Hash("name","pressDownTween",
                                             "easetype",iTween.EaseType.easeInOutQuint,
                                             "islocal",true,
		                                     "position",_endPositionOfPress,
		                                     "time",timeDown));
		iTween.ScaleTo(mountObject,iTween.Hash("name","scaleDownTween",
		                                       "easetype",iTween.EaseType.easeInOutQuint,
		                                       "islocal",true,
		                                       "scale",_endScaleOfMount,
		                                       "time",timeDown));
		pressMovingAudioSource.clip = pressDownSound;
        GameManager.Instance.PlaySound(pressMovingAudioSource);

        // Both delays count from the start of the drop, not from its end: with the defaults, a
        // drop begun at 1.5 s punches at 1.9 s, starts rising at 2.5 s, and the next drop, queued
        // by _Back, comes at 4.0 s.
        Invoke("_Back",pauseWhenDown);

        Invoke("_CompleteDown",delayBeforeSoundPunch);

        // Counts each drop that gets this far, button-forced ones included.
        LevelController.levelController.forPressChangingPC++;
    }
    void _Back() 
    {
        // _CompleteBack runs only when this rise tween finishes, and it is what lets the button
        // work again.
        iTween.MoveTo(pressObject,iTween.Hash("name","pressUpTween",
                                             "easetype",iTween.EaseType.easeInOutCubic,
                                             "islocal",true,
		                                     "position",_initPositionOfPress,
		                                     "time",timeUp,
		                                     "oncompletetarget",gameObject,
		                                     "oncomplete","_CompleteBack"));
		iTween.ScaleTo(mountObject,iTween.Hash("name","scaleUpTween",
		                                       "easetype",iTween.EaseType.easeInOutCubic,
		                                       "islocal",true, 
		                                       "scale",_initScaleOfMount,
		                                       "time",timeUp));

        // A cycled press goes on with its cycle after a drop set off by a button too.
        if(cycled)
            Invoke("_Drop",delayBeforeDrop);

        pressMovingAudioSource.Stop();
        pressMovingAudioSource.clip = pressUpSound;
        GameManager.Instance.PlaySound(pressMovingAudioSource);
    }
    void _CompleteBack()
    {
        _buttonMessage = false;
    }
    void _CompleteDown() 
    {
        if(!LevelController.levelController)
            return;

		if(shakeBackground) LevelController.levelController.ShakeBackground();
        if(shakeSky)LevelController.levelController.ShakeSky();

        pressPunchAudioSource.Stop();
        pressPunchAudioSource.clip = pressPunchSound;
        GameManager.Instance.PlaySound(pressPunchAudioSource);

        foreach(PressDustController pressDustController in dustArray)
        {
            pressDustController.Dust();
        }
    }
    void ButtonPressedMessage()
    {
        if(!LevelController.levelController)
            return;

        // Button presses are ignored from a forced drop until its rise completes.
        if(_buttonMessage)
            return;

        // Stopping the tweens and cancelling every pending timer restarts the cycle from this
        // forced drop, so no queued drop or rise fires on top of it.
        iTween.Stop(mountObject);
        iTween.Stop(pressObject);
        CancelInvoke("_Drop");
        CancelInvoke("_CompleteDown");
        CancelInvoke("_Back");

		if(Utils.IsArrayContainsGameObject(gameObject,LevelController.levelController.actionObjectCPTrue))
        {
            LevelController.levelController.propertyCP = true;
        }
        // Checked after the true list, so an object in both lists leaves propertyCP false.
        if(Utils.IsArrayContainsGameObject(gameObject,LevelController.levelController.actionObjectCPFalse))
        {
            LevelController.levelController.propertyCP = false;
        }
        _buttonMessage = true;
        _Drop();
    }
    void OnDestroy()
    {
        NotificationCenter.getI.removeCallback("LEVEL_COMPLETED_NOTIFY",_CanWorkHandler);
    }
}
