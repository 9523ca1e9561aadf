using System;
using System.Collections.Generic;

public class NotificationCenter
{
	private static NotificationCenter _instance;

	private Dictionary<string, List<Action<object>>> _callbacks = new Dictionary<string, List<Action<object>>>();

	public static NotificationCenter getI
	{
		get
		{
			if (_instance == null)
			{
				_instance = new NotificationCenter();
			}
			return _instance;
		}
	}

	public void addCallback(string pName, Action<object> pCallback)
	{
		List<Action<object>> list;
		if (!_callbacks.TryGetValue(pName, out list))
		{
			list = new List<Action<object>>();
			_callbacks[pName] = list;
		}
		list.Add(pCallback);
	}

	public void removeCallback(string pName, Action<object> pCallback)
	{
		List<Action<object>> list;
		if (_callbacks.TryGetValue(pName, out list))
		{
			list.Remove(pCallback);
		}
	}

	public void postNotification(string pName, object pSender)
	{
		List<Action<object>> list;
		if (!_callbacks.TryGetValue(pName, out list))
		{
			return;
		}
		foreach (Action<object> callback in list.ToArray())
		{
			callback(pSender);
		}
	}
}
