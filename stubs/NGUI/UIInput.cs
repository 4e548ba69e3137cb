// Stands in for NGUI's UIInput: a text field; a new value is shown on its label and announced to its onChange delegates.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum Validation
	{
		None,
		Username,
	}

	public enum KeyboardType
	{
		Default,
		NumberPad,
	}

	public UILabel label;
	public Validation validation = Validation.None;
	public KeyboardType keyboardType = KeyboardType.Default;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField]
	string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			value = value ?? "";
			if (mValue == value)
			{
				return;
			}
			mValue = value;
			if (label != null)
			{
				label.text = mValue;
			}
			EventDelegate.Execute(onChange);
		}
	}
}
