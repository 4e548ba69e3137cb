// Stands in for the plug-in's cloud save service: each user's saved states are files in a folder on this machine (cloud/ in the servers' folder, GameServer.Folder, which every save folder of the player reaches).
using System;
using System.Collections.Generic;
using System.IO;

public class GCCloudSaveManager
{
	public static event Action OnSaveStatePostSuccessEvent;
	public static event Action<string> OnSaveStatePostFailedEvent;
	public static event Action OnHeaderInfoLoadSuccessEvent;
	public static event Action<string> OnHeaderInfoLoadFailedEvent;
	public static event Action<string, int, string> OnSaveStateLoadSuccessEvent;
	public static event Action<string> OnSaveStateLoadFailedEvent;

	// The save types found by the last header load.
	static readonly List<string> s_header_types = new List<string>();

	public static string Folder
	{
		get { return Path.Combine(GameServer.Folder, "cloud"); }
	}

	// A state file holds the post time (seconds since 1970) on its first line, then the data.
	public static void post_state(string primary_id, string type, string data)
	{
		string folder = Path.Combine(Folder, primary_id);
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, type), DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "\n" + data);
		ServiceCallbacks.later(() =>
		{
			if (OnSaveStatePostSuccessEvent != null)
			{
				OnSaveStatePostSuccessEvent();
			}
		});
	}

	public static void load_header(string primary_id, Dictionary<string, string> secondary_ids)
	{
		string folder = Path.Combine(Folder, primary_id);
		ServiceCallbacks.later(() =>
		{
			s_header_types.Clear();
			if (Directory.Exists(folder))
			{
				foreach (string file in Directory.GetFiles(folder))
				{
					s_header_types.Add(Path.GetFileName(file));
				}
			}
			if (OnHeaderInfoLoadSuccessEvent != null)
			{
				OnHeaderInfoLoadSuccessEvent();
			}
		});
	}

	public static List<string> get_available_save_states(string type)
	{
		return s_header_types.FindAll(header_type => header_type == type);
	}

	public static void load_latest_save_state(string primary_id, Dictionary<string, string> secondary_ids, string type)
	{
		string path = Path.Combine(Folder, primary_id, type);
		ServiceCallbacks.later(() =>
		{
			if (!File.Exists(path))
			{
				if (OnSaveStateLoadFailedEvent != null)
				{
					OnSaveStateLoadFailedEvent("No saved state");
				}
				return;
			}
			string text = File.ReadAllText(path);
			int line_end = text.IndexOf('\n');
			if (OnSaveStateLoadSuccessEvent != null)
			{
				OnSaveStateLoadSuccessEvent(type, int.Parse(text.Substring(0, line_end)), text.Substring(line_end + 1));
			}
		});
	}
}
