// Stands in for the engine's API: Resources (and AssetBundle), loading assets from the 001_part/Resources/ folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_bytes;

		public TextAsset(string text)
		{
			m_bytes = System.Text.Encoding.UTF8.GetBytes(text ?? "");
		}

		internal TextAsset(byte[] bytes)
		{
			m_bytes = bytes;
		}

		public string text => System.Text.Encoding.UTF8.GetString(m_bytes);

		public override string ToString()
		{
			return text;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_asset;

		public Object asset => m_asset;
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal Object m_asset;

		public Object asset => m_asset;
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	// A bundle file in JSON, {"assets":{"<asset name>": entry}}, holds the entries it lists: a prefab object (as
	// PrefabLoader reads), {"text":".."} for a TextAsset, or {"type":..,"fields":{..}} for another asset.
	// Any other file is a placeholder bundle: each asset asked of it is a blank one of the type asked for.
	public class AssetBundle : Object
	{
		JsonElement m_assets;
		bool m_placeholder;
		readonly Dictionary<string, Object> m_cache = new Dictionary<string, Object>();

		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path))
			{
				return null;
			}
			// Any file that exists gives a bundle here, even if it is not JSON or has no assets
			// member, whereas Unity gives null for a file it can't load as an asset bundle.
			AssetBundle bundle = new AssetBundle { name = Path.GetFileName(path), m_placeholder = true };
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
				{
					if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("assets", out JsonElement assets))
					{
						bundle.m_assets = assets.Clone();
						bundle.m_placeholder = false;
					}
				}
			}
			catch (JsonException)
			{
			}
			return bundle;
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			// The bundle is loaded at once and set on the request before it is returned, whereas
			// Unity loads it over later frames.
			return new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return LoadAsset(name, typeof(T)) as T;
		}

		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
		{
			return new AssetBundleRequest { m_asset = LoadAsset(name, typeof(T)) };
		}

		public Object LoadAsset(string name, Type type)
		{
			string key = m_placeholder ? name + "|" + type.FullName : name;
			if (!m_cache.TryGetValue(key, out Object asset) || !is_alive(asset))
			{
				string short_name = Path.GetFileNameWithoutExtension(name);
				if (m_placeholder)
				{
					asset = PrefabLoader.build_placeholder(type, short_name);
				}
				else if (!m_assets.TryGetProperty(name, out JsonElement entry))
				{
					return null;
				}
				else if (entry.TryGetProperty("text", out JsonElement text))
				{
					asset = new TextAsset(text.GetString()) { name = short_name };
				}
				else if (entry.TryGetProperty("type", out _) && entry.TryGetProperty("fields", out _))
				{
					asset = PrefabLoader.build_asset(entry.GetRawText(), short_name);
				}
				else
				{
					asset = PrefabLoader.build_template(entry.GetRawText(), short_name);
				}
				m_cache[key] = asset;
			}
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
			{
				return go.GetComponent(type);
			}
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (Object asset in m_cache.Values)
				{
					asset.m_destroyed = true;
				}
			}
			m_cache.Clear();
		}
	}

	public static class Resources
	{
		/// <summary>
		/// Only these five extensions are read as text here; Unity also takes text assets with
		/// other extensions, such as .html, .htm, .yaml and .fnt.
		/// </summary>
		static readonly string[] TEXT_EXTENSIONS = { ".txt", ".json", ".csv", ".bytes", ".xml" };
		static string s_root;
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		// The Resources folder: found by walking up from the working and the program's folder to 001_part/Resources; settable.
		public static string RootPath
		{
			get { return s_root ??= find_root(); }
			set
			{
				s_root = value;
				s_cache.Clear();
			}
		}

		static string find_root()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					string candidate = Path.Combine(dir.FullName, "001_part", "Resources");
					if (Directory.Exists(candidate))
					{
						return candidate;
					}
				}
			}
			return Path.GetFullPath(Path.Combine("001_part", "Resources"));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			return load_from(RootPath, path, systemTypeInstance, s_cache);
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return LoadAsync(path, typeof(T));
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			// The asset is loaded at once and set on the request before it is returned, whereas
			// Unity's request finishes on a later frame.
			return new ResourceRequest { m_asset = Load(path, type) };
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(s_cache))
			{
				if (ReferenceEquals(pair.Value, assetToUnload))
				{
					s_cache.Remove(pair.Key);
				}
			}
		}

		// <path>.prefab.json is a prefab (an inactive template), <path>.asset.json a ScriptableObject, a text file a TextAsset.
		internal static Object load_from(string folder, string path, Type type, Dictionary<string, Object> cache)
		{
			string full = Path.Combine(folder, path);
			string name = Path.GetFileName(path);
			bool any = type == typeof(Object);
			Object found = null;
			if (any || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				found = cached(cache, full + ".prefab.json", file => PrefabLoader.build_template(File.ReadAllText(file), name));
			}
			if (found == null && !(type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(TextAsset)))
			{
				found = cached(cache, full + ".asset.json", file => PrefabLoader.build_asset(File.ReadAllText(file), name));
			}
			if (found == null && (any || type == typeof(TextAsset)))
			{
				foreach (string extension in TEXT_EXTENSIONS)
				{
					found = cached(cache, full + extension, file => new TextAsset(File.ReadAllBytes(file)) { name = name });
					if (found != null)
					{
						break;
					}
				}
			}
			if (found is GameObject go && typeof(Component).IsAssignableFrom(type))
			{
				return go.GetComponent(type);
			}
			return found != null && type.IsInstanceOfType(found) ? found : null;
		}

		static Object cached(Dictionary<string, Object> cache, string file, Func<string, Object> load)
		{
			if (cache.TryGetValue(file, out Object asset) && Object.is_alive(asset))
			{
				return asset;
			}
			if (!File.Exists(file))
			{
				return null;
			}
			asset = load(file);
			cache[file] = asset;
			return asset;
		}
	}
}
