using UnityEngine;

public class ScrollSnapRect : MonoBehaviour
{
	public RectTransform content;
	public float pageWidth = 1280f;
	public float speed = 4000f;
	public float swipeDistance = 50f;
	public int startingPage;
	public bool selfMoving;

	private int _pageCount;
	private int _currentPage;
	private bool _moving;
	private Vector2 _touchStart;

	public void Init(int pPageCount)
	{
		_pageCount = pPageCount;
		_currentPage = ClampPage(startingPage);
		_moving = false;

		Vector3 pos = content.localPosition;
		pos.x = -_currentPage * pageWidth;
		content.localPosition = pos;
	}

	public void NextScreen()
	{
		_currentPage = ClampPage(_currentPage + 1);
		_moving = true;
	}

	public int GetCurrentRoom()
	{
		return _currentPage + 1;
	}

	public bool IsNotMoving()
	{
		return !_moving && !selfMoving;
	}

	private int ClampPage(int pPage)
	{
		if (pPage > _pageCount - 1)
		{
			pPage = _pageCount - 1;
		}
		if (pPage < 0)
		{
			pPage = 0;
		}
		return pPage;
	}

	void Update()
	{
		// A horizontal swipe past swipeDistance turns one page, against the finger, and snaps there once it
		// ends; a shorter touch is a tap. The pages count as moving from the swipe's first move until they
		// have snapped, so the swipe's end is no tap.
		if (Input.touchCount > 0)
		{
			Touch touch = Input.touches[0];
			if (touch.phase == TouchPhase.Began)
			{
				_touchStart = touch.position;
			}
			else if (Mathf.Abs(touch.position.x - _touchStart.x) > swipeDistance)
			{
				_moving = true;
				if (touch.phase == TouchPhase.Ended)
				{
					_currentPage = ClampPage(_currentPage + (touch.position.x < _touchStart.x ? 1 : -1));
				}
				return;
			}
		}

		if (!_moving)
		{
			return;
		}

		Vector3 pos = content.localPosition;
		float target = -_currentPage * pageWidth;
		float step = speed * Time.deltaTime;

		if (Mathf.Abs(target - pos.x) <= step)
		{
			pos.x = target;
			_moving = false;
			selfMoving = false;
		}
		else
		{
			pos.x += Mathf.Sign(target - pos.x) * step;
		}
		content.localPosition = pos;
	}
}
