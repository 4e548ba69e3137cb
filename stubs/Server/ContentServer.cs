// Stands in for the download server (asset bundles, cross-promotion art): it serves the files of a folder on this machine, the TYCOON_CONTENT_DIR setting, else the content folder shipped beside this stand-in.
using System;
using System.Collections.Generic;
using System.IO;

public static class ContentServer
{
	static string s_folder;

	// Paths asked for, for tests to read.
	public static readonly List<string> Requests = new List<string>();

	public static string Folder
	{
		get
		{
			if (s_folder == null)
			{
				string folder = Environment.GetEnvironmentVariable("TYCOON_CONTENT_DIR");
				s_folder = string.IsNullOrEmpty(folder) ? Path.Combine(AppContext.BaseDirectory, "content") : Path.GetFullPath(folder);
			}
			return s_folder;
		}
		set { s_folder = value == null ? null : Path.GetFullPath(value); }
	}

	// The file's bytes, or null when the server has no such file.
	public static byte[] fetch(string path)
	{
		Requests.Add(path);
		string file = Path.GetFullPath(Path.Combine(Folder, path));
		if (!file.StartsWith(Folder, StringComparison.Ordinal) || !File.Exists(file))
		{
			return null;
		}
		return File.ReadAllBytes(file);
	}
}
