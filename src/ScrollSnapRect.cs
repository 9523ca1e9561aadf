using UnityEngine;

public class ScrollSnapRect : MonoBehaviour
{
	public RectTransform content;
	public float pageWidth = 1280f;
	public float speed = 4000f;
	public int startingPage;
	public bool selfMoving;

	private int _pageCount;
	private int _currentPage;
	private bool _moving;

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
