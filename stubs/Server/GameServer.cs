// Stands in for the game's servers on this machine: the TYCOON_SERVER_HOST setting names the host every connection goes to (default localhost); calls to it are answered by the receipt validation and tournament stand-ins. The TYCOON_SERVER_DIR setting names the folder the servers keep what they hold in (default beside the save folder: <save folder>-servers).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class GameServer
{
	const string PATH_RECEIPT_VALIDATION = "/core.php";
	const string PATH_TOURNAMENTS = "/t2rtournaments.php";

	static string s_host;
	static string s_folder;

	// Calls made, for tests to read: the url and the parameters sent.
	public static readonly List<KeyValuePair<string, Dictionary<string, object>>> Calls = new List<KeyValuePair<string, Dictionary<string, object>>>();

	public static string Host
	{
		get
		{
			if (s_host == null)
			{
				string host = Environment.GetEnvironmentVariable("TYCOON_SERVER_HOST");
				s_host = string.IsNullOrEmpty(host) ? "localhost" : host;
			}
			return s_host;
		}
		set { s_host = value; }
	}

	public static string Folder
	{
		get
		{
			if (s_folder == null)
			{
				string dir = Environment.GetEnvironmentVariable("TYCOON_SERVER_DIR");
				s_folder = Path.GetFullPath(string.IsNullOrEmpty(dir) ? Path.TrimEndingDirectorySeparator(Application.persistentDataPath) + "-servers" : dir);
			}
			Directory.CreateDirectory(s_folder);
			return s_folder;
		}
		set { s_folder = value; }
	}

	// Answers on the next frame, as a network reply comes: {"success": true, "data": {...}} or {"errorstr": text, "code": int}.
	public static void request(string url, Dictionary<string, object> parameters, Dictionary<string, object> controls, Action<Dictionary<string, object>> on_response)
	{
		Calls.Add(new KeyValuePair<string, Dictionary<string, object>>(url, parameters));
		Dictionary<string, object> response = answer(new Uri(url), parameters);
		ServiceCallbacks.later(() => on_response(response));
	}

	public static Dictionary<string, object> error(string text)
	{
		var response = new Dictionary<string, object>();
		response["errorstr"] = text;
		response["code"] = 1;
		return response;
	}

	public static Dictionary<string, object> success(Dictionary<string, object> data)
	{
		var response = new Dictionary<string, object>();
		response["success"] = true;
		response["data"] = data;
		return response;
	}

	static Dictionary<string, object> answer(Uri address, Dictionary<string, object> parameters)
	{
		// Only this machine's server answers; any other host cannot be reached.
		if (address.Host != Host || (Host != "localhost" && Host != "127.0.0.1"))
		{
			return error("server unreachable: " + address.Host);
		}
		switch (address.AbsolutePath)
		{
			case PATH_RECEIPT_VALIDATION:
				return ReceiptValidationServer.answer(parameters);
			case PATH_TOURNAMENTS:
				return TournamentServer.answer(parameters);
			default:
				return error("no such service: " + address.AbsolutePath);
		}
	}
}
