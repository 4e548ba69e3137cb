// Stands in for NGUI's EventDelegate: a call to a named method of a script.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	[SerializeField]
	MonoBehaviour mTarget;
	[SerializeField]
	string mMethodName;

	public string methodName
	{
		get { return mMethodName; }
	}

	public bool isValid
	{
		get { return mTarget != null && !string.IsNullOrEmpty(mMethodName); }
	}

	public bool Execute()
	{
		if (mTarget == null || string.IsNullOrEmpty(mMethodName))
		{
			return false;
		}
		for (Type type = mTarget.GetType(); type != null; type = type.BaseType)
		{
			// Only parameterless methods are found here, unlike NGUI, whose delegates can pass
			// parameters.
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
		return (mTarget != null) ? mTarget.GetType() + "." + mMethodName : null;
	}

	/// <summary>
	/// No one-shot delegates in this stub; NGUI removes those from the list after they run.
	/// </summary>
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
}
