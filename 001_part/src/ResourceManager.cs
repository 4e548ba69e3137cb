using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools instances per resource file path so prefabs are reused instead of instantiated again; all
/// pool state is static and shared across instances.
/// </summary>
public class ResourceManager : MonoBehaviourSingletonTycoon<ResourceManager> 
{
	// Key = file path
	// Value = List of pool resources
	private static Dictionary<string, List<Component>> s_pool_objects = new Dictionary<string, List<Component>>();

	// Async load requests
	private static Dictionary<string, ResourceRequest> s_requests = new Dictionary<string, ResourceRequest>();

	// Async asset bundle load requests
	private static Dictionary<string, AssetBundleRequest> s_bundle_requests = new Dictionary<string, AssetBundleRequest>();

	public static void flush()
	{
		// Go through all of the pool objects and destroy them
		foreach (KeyValuePair<string, List<Component>> pair in s_pool_objects)
		{
			for (int i = 0; i < pair.Value.Count; i++)
			{
				// Every pooled object is destroyed, but the path keys stay in the dictionary with
				// empty lists.
				GameHelper.destroy_object(pair.Value[i]);
			}
			
			pair.Value.Clear();
		}

		// Call the garbage collector
		System.GC.Collect();
	}

	// pool prefab and instantiate it
	public static T create<T>(ResourceID resource_id, Transform parent, bool reset_transform = true) where T : Component, IPoolResource
	{
		if (resource_id == null)
		{
			return null;
		}
		// This either pops a pooled instance or instantiates a new one, so a null here means the
		// prefab could not be loaded or lacks a T component.
		T pool_resource = fetch_pool_resource<T>(resource_id);
		if (pool_resource == null)
		{
			return null;
		}

		// Set parent and set locals to 0
		pool_resource.transform.parent = parent;
		if (reset_transform)
		{
			GameHelper.reset_locals(pool_resource.transform);
		}
		
		// Return the resource
		return pool_resource;
	}

	// load prefab and instantiate it
	public static GameObject create(ResourceID resource_id, Transform parent = null, bool reset_transform = true)
	{
		if (resource_id == null)
		{
			return null;
		}

		GameObject instantiated_object = null;
		// The pool is read by file path only, so any component type pooled under this path is
		// reused here.
		Component pool_resource = fetch_pool_resource(resource_id.FilePath);
		if (pool_resource == null)
		{
			// Load
			GameObject prefab = load_prefab(resource_id);
			if (prefab == null)
			{
				return null;
			}

			// Instantiate
			instantiated_object = (GameObject) Instantiate(prefab);
			// Dropping the "(Clone)" suffix keeps instance names equal to the prefab name.
			instantiated_object.name = instantiated_object.name.Replace("(Clone)", "");
		}
		else
		{
			// Reuse the pool resource
			instantiated_object = pool_resource.gameObject;
		}
		
		// Set parent and set locals to 0
		if (parent != null)
		{
			instantiated_object.transform.parent = parent;
		}
		if (reset_transform)
		{
			GameHelper.reset_locals(instantiated_object.transform);
		}

		// Return instantiated object
		return instantiated_object;
	}

	// preload pool resources
	public static void preload<T>(ResourceID resource_id, Transform parent = null) where T : Component, IPoolResource
	{
		if (resource_id == null || resource_id.PreloadCount <= 0)
		{
			return;
		}

		// Only preload amount that is needed
		int amount_to_preload = resource_id.PreloadCount - fetch_pool_list(resource_id.FilePath).Count;
		if (amount_to_preload <= 0)
		{
			return;
		}

		// Create items and store in local scope list
		List<T> items = new List<T>(amount_to_preload);
		for (; amount_to_preload > 0; amount_to_preload--)
		{
			// Passing false skips the local transform reset, since these items go straight back to
			// the pool.
			T pool_resource = create<T>(resource_id, parent, false);
			if (pool_resource != null)
			{
				items.Add(pool_resource);
			}
		}
		
		// Return all items to the pool
		while (items.Count > 0)
		{
			// All items are created before any is returned, so create does not pop the item just
			// pooled.
			T pool_resource = items.pop();
			pool_resource.gameObject.SetActive(false);
			return_to_pool(pool_resource);
		}
	}

	// free pool by count
	public static void unload(ResourceID resource_id)
	{
		if (resource_id == null || resource_id.PreloadCount <= 0)
		{
			return;
		}
		List<Component> pool_list = fetch_pool_list(resource_id.FilePath);
		if (pool_list == null)
		{
			return;
		}

		// Destroy the pool object up to the preload count
		for (int count = 0; count < resource_id.PreloadCount && pool_list.Count > 0; count++)
		{
			// Destroy it!
			GameHelper.destroy_object(pool_list.pop());
		}
	}

	public static void clear_request(ResourceID resource_id)
	{
		if (resource_id == null)
		{
			return;
		}

		if (s_requests.ContainsKey(resource_id.FilePath))
		{
			s_requests.Remove(resource_id.FilePath);
		}
	}

	// get request for async loading of the resource
	public static ResourceRequest get_request(ResourceID resource_id)
	{
		if (resource_id == null)
		{
			return null;
		}

		ResourceRequest request = null;
		s_requests.TryGetValue(resource_id.FilePath, out request);
		return request;
	}
	
	// load a prefab
	public static GameObject load_prefab(ResourceID resource_id)
	{
		return load<GameObject>(resource_id);
	}
	
	// non-instantiate load a file
	public static T load<T>(ResourceID resource_id) where T : Object
	{
		if (resource_id == null)
		{
			return null;
		}

		if (string.IsNullOrEmpty(resource_id.FilePath))
		{
			return null;
		}
		
		// If we're using an asset bundle, use that
		T asset = null;
		// The asset bundle is tried first; a null result from it falls through to Resources
		// loading.
		if (resource_id.AssetBundleType != AssetBundleType.Invalid)
		{
			asset = load_from_asset_bundle<T>(resource_id, resource_id.FilePath);
		}
		
		// Use the normal load methods
		if (asset == null)
		{
			// On the async path a null result means the load is still pending; callers must call
			// again later.
			if (resource_id.IsLoadedAsync)
			{
				asset = load_async<T>(resource_id, resource_id.FilePath);
			}
			else
			{
				asset = Resources.Load<T>(resource_id.FilePath);
			}
		}
		
		return asset;
	}
	
	// requests an asset to be loaded asyncsly
	public static ResourceRequest request_prefab(ResourceID resource_id)
	{
		return request_prefab<GameObject>(resource_id);
	}

	// requests an asset to be loaded asyncsly
	public static ResourceRequest request_prefab<T>(ResourceID resource_id) where T : Object
	{
		// Return if there is already a request for the asset
		ResourceRequest request = get_request(resource_id);
		if (request != null)
		{
			return request;
		}

		// No request, create one with the resource manager
		if (resource_id == null || string.IsNullOrEmpty(resource_id.FilePath))
		{
			return null;
		}
		// Starts the load and stores its request, so the following lookup returns it.
		load_async<T>(resource_id, resource_id.FilePath);
		return get_request(resource_id);
	}

	public static void return_to_pool(IPoolResource pool_resource, bool send_to_recycling = false)
	{
		Component pool_component = pool_resource as Component;
		if (pool_resource == null || pool_component == null)
		{
			return;
		}

		// Add resource to the pool
		List<Component> pool_list = fetch_pool_list(pool_resource.ResourceFilePath);
		// An object already in the pool is destroyed instead of being added twice, keeping each
		// pool entry unique.
		if (pool_list.Contains(pool_component))
		{
			GameHelper.destroy_object(pool_component);
		}
		else
		{
			pool_list.Add(pool_component);
		}

		if (!send_to_recycling)
		{
			return;
		}
		
		// Set parent to recycling bin
		GameObject go_recycling = pool_component.gameObject;
		if (go_recycling == null)
		{
			return;
		}

		if (go_recycling.activeSelf)
		{
			// Objects on the UI layer are deactivated through NGUI rather than by a plain
			// SetActive.
			if (go_recycling.layer == LayerDefinitions.UI)
			{
				NGUITools.SetActive(go_recycling, false);
			}
			else
			{
				go_recycling.SetActive(false);
			}
		}
		go_recycling.transform.parent = Main.RecyclingBin;
	}

	public static bool resource_exists_in_pool(ResourceID resource_id) 
	{
		if (resource_id == null)
		{
			return false;
		}

		List<Component> pool_list = null;
		if (!s_pool_objects.TryGetValue(resource_id.FilePath, out pool_list))
		{
			return false;
		}
		return pool_list.Count > 0;
	}

	public static bool resource_exists_in_pool<T>(T pool_resource) where T : Component, IPoolResource
	{
		if (pool_resource == null)
		{
			return false;
		}

		List<Component> pool_list = null;
		if (!s_pool_objects.TryGetValue(pool_resource.ResourceFilePath, out pool_list))
		{
			return false;
		}
		return pool_list.Contains(pool_resource);
	}

	public override void editor_validate()
	{
	}

	/// <summary>
	/// Pops a pooled item of type T, or instantiates the prefab and stamps its ResourceFilePath so
	/// return_to_pool can file it under the right key.
	/// </summary>
	private static T fetch_pool_resource<T>(ResourceID resource_id) where T : Component, IPoolResource
	{
		if (resource_id == null)
		{
			return null;
		}

		// If it exists, return the pool resource
		T pool_resource = fetch_pool_resource(resource_id.FilePath) as T;
		if (pool_resource != null)
		{
			return pool_resource;
		}

		// Otherwise load and instantiate the game object
		GameObject prefab = load_prefab(resource_id);
		if (prefab == null)
		{
			return null;
		}
		
		// Create and return the new instance
		GameObject go_new = (GameObject) Instantiate(prefab);
		go_new.name = go_new.name.Replace("(Clone)", "");
		pool_resource = go_new.GetComponent<T>();
		if (pool_resource == null)
		{
			// A prefab without a T component is destroyed, so no untracked instance is left in the
			// scene.
			GameHelper.destroy(go_new);
			return null;
		}
		
		// Set the new object's resource file path
		pool_resource.ResourceFilePath = resource_id.FilePath;
		return pool_resource;
	}

	// Returns the first item of the pool list
	private static Component fetch_pool_resource(string pool_key)
	{
		List<Component> pool_list = fetch_pool_list(pool_key);
		if (pool_list.Count == 0)
		{
			return null;
		}
		// Pops from the end of the list, so the most recently returned item is reused first.
		return pool_list.pop();
	}

	// Returns the pool list
	private static List<Component> fetch_pool_list(string pool_key)
	{
		// Check if pool list exists
		List<Component> pool_list = null;
		// Creates the list on first use, so this never returns null and callers can add to it
		// directly.
		if (!s_pool_objects.TryGetValue(pool_key, out pool_list))
		{
			pool_list = new List<Component>(3);
			s_pool_objects[pool_key] = pool_list;
		}
		return pool_list;
	}

	private static T load_async<T>(ResourceID resource_id, string path) where T : Object
	{
		if (resource_id == null || string.IsNullOrEmpty(path))
		{
			return null;
		}

		ResourceRequest request = null;
		// Only one request per file path is started; later calls poll the same request.
		if (!s_requests.TryGetValue(resource_id.FilePath, out request))
		{
			// No request exists, let's start a new one
			request = Resources.LoadAsync<T>(path);
			s_requests[resource_id.FilePath] = request;
		}
		
		if (request == null || !request.isDone)
		{
			return null;
		}

		// Request is done, nuke it and return the asset
		s_requests.Remove(resource_id.FilePath);
		return request.asset as T;
	}

	private static T load_from_asset_bundle<T>(ResourceID resource_id, string path) where T : Object
	{
		if (resource_id == null)
		{
			return null;
		}

		// Get the asset bundle
		AssetBundle asset_bundle = AssetBundleManager.get_asset_bundle(resource_id.AssetBundleType);
		if (asset_bundle == null)
		{
			return null;
		}
		
		// Load the asset
		T asset = null;
		// Bundle assets are looked up by path plus extension, unlike Resources paths.
		string path_modified = path + resource_id.FileExtension;
		if (resource_id.IsLoadedAsync)
		{
			AssetBundleRequest bundle_request = null;
			if (!s_bundle_requests.TryGetValue(path_modified, out bundle_request))
			{
				bundle_request = asset_bundle.LoadAssetAsync<T>(path_modified);
				s_bundle_requests[path_modified] = bundle_request;
			}
			if (bundle_request != null && bundle_request.isDone)
			{
				s_bundle_requests.Remove(path_modified);
				asset = bundle_request.asset as T;
			}
		}
		else
		{
			asset = asset_bundle.LoadAsset<T>(path_modified);
		}
		
		return asset;
	}
}
