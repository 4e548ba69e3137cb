/*
 * Sets this object's local position in Awake from lists of config entries, one list per platform.
 * It picks the Amazon list, the iOS handler, or the Google list for any other platform.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeviceBasedPositionOffset : MonoBehaviour
{
	#region Data
	[SerializeField] private List<AmazonConfig> m_amazon_configs;
	[SerializeField] private List<GoogleConfig> m_google_configs;
	[SerializeField] private List<iPhoneConfig> m_iphone_configs;
	#endregion
	
	#region Support
	void process_amazon()
	{
		// The first entry with AllDevices set wins. Its offset replaces the local position rather
		// than being added to it. Entries without the flag are skipped, so a list with none of
		// them set leaves the position as it is.
		foreach (var pair in m_amazon_configs)
		{
			if (pair.AllDevices)
			{
				transform.localPosition = pair.Offset;
				break;
			}
		}
	}
	
	void process_google()
	{
		foreach (var pair in m_google_configs)
		{
			if (pair.AllDevices)
			{
				transform.localPosition = pair.Offset;
				break;
			}
		}
	}
	
	void process_iphone()
	{
		
	}
	#endregion
	
	#region MonoBehaviour
	private void Awake()
	{
		if (Platforms.IsAmazon)
		{
			process_amazon();
		}
		else if (Platforms.IsiOS)
		{
			process_iphone();
		}
		else
		{
			process_google();
		}
	}
	#endregion
	
	[System.Serializable]
	private class AmazonConfig
	{
		public bool AllDevices;
		public Vector3 Offset = Vector3.zero;
	}
	
	[System.Serializable]
	private class GoogleConfig
	{
		public bool AllDevices;
		public Vector3 Offset = Vector3.zero;
	}
	
	[System.Serializable]
	private class iPhoneConfig
	{
		public bool AllGenerations;
		public Vector3 Offset = Vector3.zero;
	}
}
