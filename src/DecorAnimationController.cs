/*
 * Drives background decorations in one of two modes. The first is a single looping animation
 * started after a random delay. The second is a self-rescheduling cycle: pick a random animation,
 * optionally shift the position, play it a number of times, then wait a random pause. Sounds
 * follow the chosen animation index and play once at the start or once per cycle, depending on
 * soundsRepeating. PAUSE_DECOR_SOUND_NOTIFY pauses the audio, and the subscription is removed on
 * destroy.
 */
using UnityEngine;

public class DecorAnimationController : MovieClipBase
{
	public float maxDelay = 15.00f;

	public int maxTimesPerAnimation = 4;

	public int concreteTimes;

	public string[] animationNames;

	public AudioClip[] soundsOfAnimations;
	public bool[] soundsRepeating;


	public bool firstSoundInfinite;





	public bool infinite;
	public bool useForInfiniteFirstSpecifiedAnimation;

	public float maxPredelForRandomInfiniteAnimation;
	public bool needToSetToFirstFrameWnehStart;


	public PositionInterval useInterval;
	public float intervalMin ;
	public float intervalMax ;





	public AudioSource audioSourceDecor;

	int currentNumAnimation;

	void Start()
	{
		InitDecorAnimation();


		// The callback is removed in OnDestroy, so the notification center holds no callback to a
		// destroyed component.
		NotificationCenter.getI.addCallback(Constants.PAUSE_DECOR_SOUND_NOTIFY, PauseSounds);
	}

	private Vector3 _initPosition;




	protected void InitDecorAnimation()
	{
		InitMovieClipBase(0);

		// Captured once, so each shift is an offset from the start point and does not accumulate.
		_initPosition = transform.position;

		if (infinite) 
			{
			if(needToSetToFirstFrameWnehStart)
				{
				_animation.SetConcreteFrame("first", 0);
				}

			// Float Random.Range includes both ends, so the loop starts 0 to
			// maxPredelForRandomInfiniteAnimation seconds in.
			Invoke("_StartInfiniteAnimation", Random.Range(0, maxPredelForRandomInfiniteAnimation));
			}
		else 
			{
			// The first one-shot play waits 1 to maxDelay seconds, which is 1 to 15 with the
			// default.
			Invoke("_PlayRag", Random.Range(1, maxDelay));
			}
	}


	void PauseSounds(object sender)
		{
		if(audioSourceDecor)	
			{
			audioSourceDecor.Pause();
			}
		}

	public void PlayInfiniteSound()
		{
		if(audioSourceDecor)
			{
			audioSourceDecor.enabled = true;
			audioSourceDecor.Play();
			}
		}

	protected void _StartInfiniteAnimation()
		{
		string nameOfAnimation = Constants.NAME_ONLY_ONE_ANIMATION;

		// When set, animationNames must hold at least one entry.
		if(useForInfiniteFirstSpecifiedAnimation)
			{
			nameOfAnimation = animationNames[0];
			}

		_animation.PlayAnimation(nameOfAnimation,null, true, true, 0, delayBetweenFrames);
		}

		


	protected void _PlayRag()
	{
	
			// Returning here ends the cycle for good, because _NextDelay is only reached when an
			// animation finishes. Decorations stop once there is no level controller or the level
			// is passed.
			if (!LevelController.levelController)
			{
				return;
			}

			if (LevelController.levelController.IsLevelPassed()) 
				{
				return ;
				}



				// PositionInterval.X or Y moves the decoration to a random offset between
				// intervalMin and intervalMax along that axis. Any other value leaves it where it
				// is.
				if (useInterval == PositionInterval.X) {
					transform.position = _initPosition + new Vector3 (Random.Range (intervalMin, intervalMax), 0, 0);
				} else if (useInterval == PositionInterval.Y) {
					transform.position = _initPosition + new Vector3 (0, Random.Range (intervalMin, intervalMax), 0);
				}



				// Integer Random.Range excludes the maximum, so maxTimesPerAnimation + 1 allows 1
				// through maxTimesPerAnimation repeats.
				int numTimes = Random.Range(1, maxTimesPerAnimation + 1);

				// A positive concreteTimes replaces the random repeat count.
				if(concreteTimes > 0)
				{
					numTimes = concreteTimes;
				}

				currentNumAnimation = Random.Range(0, animationNames.Length);

				string nameOfAnimation = animationNames[currentNumAnimation];

				// _NextDelay runs when the plays finish. _StartCycle is passed as the further
				// callback, and that is where repeating sounds start.
				_animation.PlayAnimation(nameOfAnimation, _NextDelay, true, false, numTimes, delayBetweenFrames, 0, null, 0, null, _StartCycle);



		// Non-repeating sounds play once as the animation starts. Whenever soundsOfAnimations is
		// non-empty, soundsRepeating must have an entry for every animation index, and
		// audioSourceDecor must be set.
		if (soundsOfAnimations.Length > 0 && ! soundsRepeating[currentNumAnimation] && soundsOfAnimations [currentNumAnimation] != null) {
			audioSourceDecor.clip = soundsOfAnimations [currentNumAnimation];
			GameManager.Instance.PlaySound (audioSourceDecor);
		}
	}

	void _StartCycle()
	{
	if (soundsOfAnimations.Length == 0 || ! soundsRepeating [currentNumAnimation] || soundsOfAnimations [currentNumAnimation] == null) {
			return;
		}

		audioSourceDecor.clip = soundsOfAnimations [currentNumAnimation];
		GameManager.Instance.PlaySound (audioSourceDecor);
	}

	protected void _NextDelay()
	{
	// Later pauses are shorter than the first: half to the full maxDelay, which is 7.5 to 15
	// seconds with the default.
	Invoke("_PlayRag", Random.Range(maxDelay/2.0f, maxDelay));


	}

	void OnDestroy()
	{
		NotificationCenter.getI.removeCallback(Constants.PAUSE_DECOR_SOUND_NOTIFY, PauseSounds);
	}

}
