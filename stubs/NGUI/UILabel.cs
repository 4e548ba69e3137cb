// Stands in for NGUI's UILabel: a widget holding the text it shows.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField]
	string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}
}
