// Stands in for the Facebook plug-in's friend record (the local user and its local friends).
using System;
using System.Collections.Generic;
using UnityEngine;

public class GCFacebookFriend
{
	public string Id { get; private set; }
	public string FirstName { get; private set; }
	public string LastName { get; private set; }
	public string FullName { get { return FirstName + " " + LastName; } }
	public DateTime LastPlayedTime { get; set; }
	public Texture Picture { get; set; }
	public bool PictureLoaded { get; set; }
	public Dictionary<string, string> SecondaryIds { get; private set; } = new Dictionary<string, string>();
	public List<string> TotalAppRequestsAccepted { get; private set; } = new List<string>();
	public List<string> RecentAppRequestsAccepted { get; private set; } = new List<string>();
	public List<string> RecentAppRequestsSent { get; private set; } = new List<string>();

	public GCFacebookFriend(string id, string first_name, string last_name, DateTime last_played_time)
	{
		Id = id;
		FirstName = first_name;
		LastName = last_name;
		LastPlayedTime = last_played_time;
	}
}
