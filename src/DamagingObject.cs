/*
 * Shows progressive damage by advancing one frame of the single animation on each Explode call.
 * Once the last frame is passed, further explosions are ignored.
 */
using UnityEngine;

public class DamagingObject : MovieClipBase {

	int _totalFrames;
	int _currentFrame ;

	bool _isFullDestroyed	;

	// Use this for initialization
	void Start () {
		InitMovieClipBase(0);

		InitDamagingObject();
	}

	public void InitDamagingObject()
		{
		_totalFrames =	_animation.GetFrameCountOfAnimation(Constants.NAME_ONLY_ONE_ANIMATION  );


		_animation.SetConcreteFrame(Constants.NAME_ONLY_ONE_ANIMATION, _currentFrame);
		}

	/// <summary>
	/// Example with 3 frames: starting at 0, the first two calls show frames 1 and 2. The third
	/// call reaches 3 and marks the object fully destroyed without changing the frame.
	/// </summary>
	public override void Explode(GameObject __object)
		{
		if (_isFullDestroyed) {
			return;
		}

		_currentFrame++;


		if(_currentFrame == _totalFrames)
			{
			_isFullDestroyed = true;
			}
		else
			{
				_animation.SetConcreteFrame(Constants.NAME_ONLY_ONE_ANIMATION, _currentFrame);
			}
			
		}
}
