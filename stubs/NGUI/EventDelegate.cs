// Stands in for NGUI's EventDelegate: a call to a named method of a script, or to a plain callback.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField]
	MonoBehaviour mTarget;
	[SerializeField]
	string mMethodName;

	Callback m_callback;

	public EventDelegate()
	{
	}

	// A callback on a script is kept as that script and method name, as NGUI does, so it can be found by name.
	public EventDelegate(Callback call)
	{
		mTarget = call.Target as MonoBehaviour;
		if (mTarget != null)
		{
			mMethodName = call.Method.Name;
		}
		else
		{
			m_callback = call;
		}
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	public MonoBehaviour target
	{
		get { return mTarget; }
	}

	public string methodName
	{
		get { return mMethodName; }
	}

	public bool isValid
	{
		get { return m_callback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); }
	}

	public bool Execute()
	{
		if (m_callback != null)
		{
			m_callback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName))
		{
			return false;
		}
		for (Type type = mTarget.GetType(); type != null; type = type.BaseType)
		{
			MethodInfo method = type.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (method != null)
			{
				method.Invoke(mTarget, BindingFlags.DoNotWrapExceptions, null, null, null);
				return true;
			}
		}
		Debug.LogError("EventDelegate: " + mTarget.GetType() + " has no method " + mMethodName + "()");
		return false;
	}

	public override string ToString()
	{
		return (mTarget != null) ? mTarget.GetType() + "." + mMethodName : (m_callback != null ? "[delegate]" : null);
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		// Copied, so a handler that changes the list does not disturb this pass.
		foreach (EventDelegate del in list.ToArray())
		{
			if (del != null)
			{
				del.Execute();
			}
		}
	}

	public static bool IsValid(List<EventDelegate> list)
	{
		return list != null && list.Exists(x => x != null && x.isValid);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}
}
