// Stands in for NGUI's UIAtlas: a named set of sprites (no art here).
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[SerializeField]
	List<UISpriteData> mSprites = new List<UISpriteData>();

	// An atlas given no sprite list is a blank placeholder for missing art: it has every name.
	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		if (mSprites.Count == 0)
		{
			return new UISpriteData() { name = name };
		}
		return mSprites.Find(x => x.name == name);
	}
}
