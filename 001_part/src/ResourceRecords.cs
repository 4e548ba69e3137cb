/*
 * Maps integer resource IDs to asset paths and file extensions from a list serialized in a
 * ScriptableObject asset, reached through a lazily loaded singleton. While the application is
 * playing, the singleton copies the list into an ID-to-path dictionary once, on first load, and
 * get_path reads from that; outside play mode get_path, and in every mode find_id and
 * get_extension, scan the list in order instead.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.IO;

public class ResourceRecords : ScriptableObject
{
	private const string ASSET_FILE_NAME = "ResourceRecords";
	private const string TEMPORARY_PATH = "/temp/";

	[SerializeField]
	private List<ResourceMetaData> m_resources;

	private Dictionary<int, string> m_resource_dictionary = new Dictionary<int, string>(); //ID:Path


	public ResourceRecords()
	{

	}

	[System.Serializable]
	private class ResourceMetaData
	{
		[SerializeField]
		private string m_path;

		[SerializeField]
		private string m_file_extension;
		
		[SerializeField]
		private int m_id;

		public ResourceMetaData(int id, string path, string file_extension)
		{
			ID = id;
			Path = path;
			FileExtension = file_extension;
		}

		public string Path
		{
			get
			{
				return (m_path);
			}
			set
			{
				m_path = value;
			}
		}


		public string FileExtension
		{
			get
			{
				return (m_file_extension);
			}
			set
			{
				m_file_extension = value;
			}
		}


		public int ID
		{
			get
			{
				return (m_id);
			}
			private set
			{
				m_id = value;
			}
		}
	}


	public int LastID
	{
		get
		{
			return (0);
		}
	}

	private static ResourceRecords s_instance = null;
	public static ResourceRecords Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = Resources.Load(ASSET_FILE_NAME) as ResourceRecords;
				if (s_instance == null)
				{
					// s_instance stays null here, so each later access retries the load and logs
					// the error again.
					Debug.LogError("ResourceRecords.asset does not exists!");
				}
				else if (Application.isPlaying)
				{
					s_instance.init ();
				}
			}

			return (s_instance);
		}
	}


	public string get_path(ResourceID resource_id)
	{
		if ((resource_id == null) ||
			!resource_id.IsValid)
		{
			return (null);
		}
		return (get_path(resource_id.ID));
	}


	public string get_path(int id)
	{
		// The dictionary is only filled by init when Instance loads the asset during play, so
		// play-mode lookups rely on having gone through Instance.
		if (Application.isPlaying)
		{
			string path = null;
			if (m_resource_dictionary.TryGetValue (id, out path))
			{
				return (path);
			}
			return (null);
		}

		ResourceMetaData player_record = m_resources.FirstOrDefault(r => (r.ID == id));
		if (player_record != null)
		{
			return (player_record.Path);
		}

		return (null);
	}


	// We assume the passed in file can be found in the resource file, 
	// focus on the last xxx.png name.
	public int find_id(string filename)
	{
		// Ensure the file name is lower case
		filename = filename.ToLower();

		// Matching is a case-insensitive suffix test on the whole path, and the first record in
		// list order wins: "Icon.PNG" matches "ui/icon.png" but would equally match
		// "ui/bigicon.png" if that came first.
		ResourceMetaData player_record = m_resources.FirstOrDefault(r => (r.Path.ToLower().EndsWith(filename)));
		if (player_record != null)
		{
			return (player_record.ID);
		}

		return (-1);
	}


	// Get the file extension by ID
	public string get_extension(int id)
	{
		ResourceMetaData player_record = m_resources.FirstOrDefault(r => (r.ID == id));
		if (player_record != null)
		{
			return (player_record.FileExtension);
		}

		return (null);
	}



	/// <summary>
	/// Save the resource id : path map into a Dictionary in memory, this
	/// only happens at the beginning of the game.
	/// </summary>
	private void init()
	{
		int count = m_resources.Count;
		for (int i = 0; i < count; ++i)
		{
			ResourceMetaData player_record = m_resources[i];
			// Indexer assignment rather than Add means a repeated ID does not throw; the record
			// later in the list replaces the earlier path.
			m_resource_dictionary[player_record.ID] = player_record.Path;
		}
	}
}
