// Stands in for the devices' native side handing service answers back to the game: they run on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ServiceCallbacks : MonoBehaviour
{
	static ServiceCallbacks s_instance;
	static readonly List<Action> s_pending = new List<Action>();

	public static void later(Action callback)
	{
		if (s_instance == null)
		{
			// A new engine world (e.g. after a test's reset) drops what the old one had pending.
			s_pending.Clear();
			GameObject go = new GameObject("ServiceCallbacks");
			DontDestroyOnLoad(go);
			s_instance = go.AddComponent<ServiceCallbacks>();
		}
		s_pending.Add(callback);
	}

	void Update()
	{
		Action[] due = s_pending.ToArray();
		s_pending.Clear();
		foreach (Action callback in due)
		{
			callback();
		}
	}
}
