// Stands in for the engine's scene and prefab loading: builds object trees from a plain JSON form.
//   object:    {"name":..,"active":true,"layer":0,"tag":..,"position":[x,y,z],"rotation":[x,y,z],"scale":[x,y,z],
//               "components":[{"type":"FullTypeName","fields":{..}}],"children":[..]}
//   a scene:   a list of root objects.  An asset: {"type":"FullTypeName","fields":{..}}.
//   fields:    numbers, strings, bools, enums by name, lists, objects for plain serializable values (vectors and
//              colours may be lists of numbers), {"ref":"child/path"[,"component":"TypeName"]} for an object of the
//              same prefab (in a scene the path starts with a root's name), {"asset":"path"} for a Resources asset,
//              or an object of fields for a new asset of the field's type (e.g. an AnimationClip).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class PrefabLoader
	{
		/// <summary>
		/// Caps how many placeholder levels fill_component nests below one component; the type path
		/// it carries also stops a type from nesting inside itself.
		/// </summary>
		const int MAX_PLACEHOLDER_DEPTH = 8;
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		// Where a {"ref":..} path starts: the prefab's root, or in a scene the root named by its first part.
		sealed class Context
		{
			internal GameObject[] m_roots;
			internal bool m_scene;
			/// <summary>
			/// Each component's fields wait here until finish runs after the whole tree is built,
			/// so a {"ref"} may name an object that comes later in the JSON.
			/// </summary>
			internal readonly List<KeyValuePair<object, JsonElement>> m_pending = new List<KeyValuePair<object, JsonElement>>();

			internal GameObject find(string path)
			{
				path = path.Trim('/');
				if (!m_scene)
				{
					if (path == "" || path == ".")
					{
						return m_roots[0];
					}
					return m_roots[0].transform.Find(path)?.gameObject;
				}
				int slash = path.IndexOf('/');
				string root_name = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject root in m_roots)
				{
					if (root.name == root_name)
					{
						Transform t = slash < 0 ? root.transform : root.transform.Find(path.Substring(slash + 1));
						if (t != null)
						{
							return t.gameObject;
						}
					}
				}
				return null;
			}
		}

		// Builds a scene (a list of root objects, or one object) into the running scene; Awake runs once all is set.
		public static GameObject[] build_scene(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				List<JsonElement> items = new List<JsonElement>();
				if (doc.RootElement.ValueKind == JsonValueKind.Array)
				{
					items.AddRange(doc.RootElement.EnumerateArray());
				}
				else
				{
					items.Add(doc.RootElement);
				}
				Context ctx = new Context { m_scene = true };
				GameObject[] roots = new GameObject[items.Count];
				for (int i = 0; i < items.Count; i++)
				{
					roots[i] = create(items[i], null, ctx, "GameObject");
				}
				// New roots go first and objects already in the scene follow, so refs can reach
				// both and, when a name is shared, find tries a new root first.
				List<GameObject> scene_roots = new List<GameObject>(roots);
				foreach (GameObject go in EngineLoop.scene_objects())
				{
					if (go.transform.parent == null)
					{
						scene_roots.Add(go);
					}
				}
				ctx.m_roots = scene_roots.ToArray();
				finish(ctx, roots);
				foreach (GameObject root in roots)
				{
					EngineLoop.set_in_scene(root, true);
				}
				foreach (GameObject root in roots)
				{
					EngineLoop.refresh(root);
				}
				return roots;
			}
		}

		// Gives every still-empty serialized reference to an object or component a blank child object named after the field.
		public static void fill_placeholders(GameObject root)
		{
			foreach (Component c in root.GetComponentsInChildren<Component>(true))
			{
				fill_component(c, new List<Type> { c.GetType() }, 0);
			}
		}

		internal static GameObject build_template(string json, string name)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				Context ctx = new Context();
				GameObject root = create(doc.RootElement, null, ctx, name);
				ctx.m_roots = new[] { root };
				finish(ctx, ctx.m_roots);
				return root;
			}
		}

		// An asset: {"type":..,"fields":{..}}; a ScriptableObject gets Awake and OnEnable.
		internal static Object build_asset(string json, string name)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				Type type = find_type(doc.RootElement.GetProperty("type").GetString());
				if (type == null || !typeof(Object).IsAssignableFrom(type))
				{
					return null;
				}
				Object asset = (Object)Activator.CreateInstance(type, true);
				asset.name = name;
				if (doc.RootElement.TryGetProperty("fields", out JsonElement fields))
				{
					set_fields(asset, fields, new Context { m_roots = new GameObject[0] });
				}
				SerializedFields.fill_defaults(asset, 0);
				if (asset is ScriptableObject so)
				{
					ScriptableObject.awaken(so);
				}
				return asset;
			}
		}

		// A blank asset of the type asked for: an empty template object (with the component asked for), an empty text, or a new asset.
		internal static Object build_placeholder(Type type, string name)
		{
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = new GameObject(name, false);
				if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Transform))
				{
					SerializedFields.fill_defaults(go.AddComponent(type), 0);
				}
				fill_placeholders(go);
				return go;
			}
			if (type == typeof(TextAsset))
			{
				return new TextAsset("") { name = name };
			}
			if (type.IsAbstract)
			{
				return null;
			}
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			SerializedFields.fill_defaults(asset, 0);
			if (asset is ScriptableObject so)
			{
				ScriptableObject.awaken(so);
			}
			return asset;
		}

		static GameObject create(JsonElement e, Transform parent, Context ctx, string default_name)
		{
			GameObject go = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : default_name, false);
			if (e.TryGetProperty("active", out JsonElement active))
			{
				go.m_active_self = active.GetBoolean();
			}
			if (e.TryGetProperty("layer", out JsonElement layer))
			{
				go.layer = layer.ValueKind == JsonValueKind.String ? LayerMask.NameToLayer(layer.GetString()) : layer.GetInt32();
			}
			if (e.TryGetProperty("tag", out JsonElement tag))
			{
				go.tag = tag.GetString();
			}
			if (e.TryGetProperty("position", out JsonElement position))
			{
				go.transform.localPosition = (Vector3)convert(position, typeof(Vector3), ctx);
			}
			if (e.TryGetProperty("rotation", out JsonElement rotation))
			{
				go.transform.localEulerAngles = (Vector3)convert(rotation, typeof(Vector3), ctx);
			}
			if (e.TryGetProperty("scale", out JsonElement scale))
			{
				go.transform.localScale = (Vector3)convert(scale, typeof(Vector3), ctx);
			}
			if (parent != null)
			{
				go.transform.m_parent = parent;
				parent.m_children.Add(go.transform);
			}
			if (e.TryGetProperty("components", out JsonElement components))
			{
				foreach (JsonElement c in components.EnumerateArray())
				{
					string type_name = c.GetProperty("type").GetString();
					Type type = find_type(type_name);
					if (type == null || !typeof(Component).IsAssignableFrom(type))
					{
						Debug.LogError("PrefabLoader: no component type " + type_name);
						continue;
					}
					Component component = type == typeof(Transform) ? go.transform : (Component)Activator.CreateInstance(type, true);
					if (component != go.transform)
					{
						component.m_game_object = go;
						go.m_components.Add(component);
					}
					if (c.TryGetProperty("fields", out JsonElement fields))
					{
						ctx.m_pending.Add(new KeyValuePair<object, JsonElement>(component, fields.Clone()));
					}
				}
			}
			if (e.TryGetProperty("children", out JsonElement children))
			{
				foreach (JsonElement child in children.EnumerateArray())
				{
					create(child, go.transform, ctx, "GameObject");
				}
			}
			return go;
		}

		static void finish(Context ctx, GameObject[] roots)
		{
			foreach (KeyValuePair<object, JsonElement> pending in ctx.m_pending)
			{
				set_fields(pending.Key, pending.Value, ctx);
			}
			foreach (GameObject root in roots)
			{
				foreach (Component c in root.GetComponentsInChildren<Component>(true))
				{
					if (!(c is Transform))
					{
						SerializedFields.fill_defaults(c, 0);
					}
				}
				fill_placeholders(root);
			}
		}

		static void fill_component(Component c, List<Type> path, int depth)
		{
			foreach (FieldInfo f in SerializedFields.of(c.GetType()))
			{
				Type t = f.FieldType;
				bool is_game_object = t == typeof(GameObject);
				if (!(is_game_object || typeof(Component).IsAssignableFrom(t)) || t.IsAbstract || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
					|| (typeof(Transform).IsAssignableFrom(t) && t != typeof(Transform)))
				{
					continue;
				}
				// A field that already holds a value is kept, and a type already on the path or a
				// depth of MAX_PLACEHOLDER_DEPTH stops the recursion.
				if (f.GetValue(c) != null || path.Contains(t) || depth >= MAX_PLACEHOLDER_DEPTH)
				{
					continue;
				}
				// A reference to a type that a scene root carries (a manager, a HUD) points at that object, as the scene wires it.
				Component on_root = is_game_object || t == typeof(Transform) ? null : scene_root_component(t);
				if (on_root != null)
				{
					f.SetValue(c, on_root);
					continue;
				}
				GameObject child = new GameObject(f.Name, false);
				Component made = is_game_object ? null : (t == typeof(Transform) ? child.transform : child.AddComponent(t));
				if (made != null && !(made is Transform))
				{
					SerializedFields.fill_defaults(made, 0);
					path.Add(t);
					fill_component(made, path, depth + 1);
					path.RemoveAt(path.Count - 1);
				}
				f.SetValue(c, is_game_object ? child : (object)made);
				child.transform.SetParent(c.transform, false);
			}
		}

		static Component scene_root_component(Type t)
		{
			foreach (GameObject go in EngineLoop.scene_objects())
			{
				// Only an exact type match counts, so a subclass on a root does not fill a field
				// of its base type.
				if (go.transform.parent == null && go.GetComponent(t) is Component found && found.GetType() == t)
				{
					return found;
				}
			}
			return null;
		}

		static void set_fields(object target, JsonElement fields, Context ctx)
		{
			foreach (JsonProperty p in fields.EnumerateObject())
			{
				if (p.Name == "type")
				{
					continue;
				}
				FieldInfo field = SerializedFields.find(target.GetType(), p.Name) ?? find_field(target.GetType(), p.Name);
				PropertyInfo property = field == null ? find_property(target.GetType(), p.Name) : null;
				if (field == null && property == null)
				{
					Debug.LogWarning("PrefabLoader: " + target.GetType().Name + " has no field " + p.Name);
					continue;
				}
				object value = convert(p.Value, field != null ? field.FieldType : property.PropertyType, ctx);
				if (field != null)
				{
					field.SetValue(target, value);
				}
				else
				{
					property.SetValue(target, value);
				}
			}
		}

		static FieldInfo find_field(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null && !f.IsInitOnly)
				{
					return f;
				}
			}
			return null;
		}

		static PropertyInfo find_property(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				PropertyInfo p = t.GetProperty(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (p != null && p.CanWrite)
				{
					return p;
				}
			}
			return null;
		}

		static object convert(JsonElement v, Type t, Context ctx)
		{
			if (v.ValueKind == JsonValueKind.Null)
			{
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				return resolve(v, t, ctx);
			}
			if (t == typeof(string))
			{
				return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			}
			if (t.IsEnum)
			{
				return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
			}
			if (t == typeof(bool))
			{
				return v.GetBoolean();
			}
			if (t.IsPrimitive || t == typeof(decimal))
			{
				// Reading as decimal first keeps integers exact, so 3 becomes decimal 3 and then
				// int 3; a number decimal cannot hold is read as double.
				object number = v.TryGetDecimal(out decimal d) ? d : (object)v.GetDouble();
				return Convert.ChangeType(number, t, CultureInfo.InvariantCulture);
			}
			Type element = SerializedFields.element_type(t);
			if (element != null)
			{
				List<object> items = new List<object>();
				foreach (JsonElement item in v.EnumerateArray())
				{
					items.Add(convert(item, element, ctx));
				}
				if (t.IsArray)
				{
					Array array = Array.CreateInstance(element, items.Count);
					for (int i = 0; i < items.Count; i++)
					{
						array.SetValue(items[i], i);
					}
					return array;
				}
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in items)
				{
					list.Add(item);
				}
				return list;
			}
			object value = SerializedFields.create(t);
			if (v.ValueKind == JsonValueKind.Array)
			{
				// Numbers in the order of the value's fields: [x,y,z], [r,g,b(,a)], [x,y,width,height].
				FieldInfo[] fields = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
				// Starting from white means a three-number colour keeps white's alpha.
				if (t == typeof(Color))
				{
					value = Color.white;
				}
				int i = 0;
				foreach (JsonElement item in v.EnumerateArray())
				{
					fields[i].SetValue(value, convert(item, fields[i].FieldType, ctx));
					i++;
				}
				return value;
			}
			set_fields(value, v, ctx);
			if (!t.IsValueType)
			{
				SerializedFields.fill_defaults(value, 0);
			}
			return value;
		}

		static Object resolve(JsonElement v, Type t, Context ctx)
		{
			if (v.TryGetProperty("ref", out JsonElement reference))
			{
				GameObject go = ctx.m_roots == null ? null : ctx.find(reference.GetString());
				if (go == null)
				{
					Debug.LogWarning("PrefabLoader: no object at " + reference.GetString());
					return null;
				}
				if (v.TryGetProperty("component", out JsonElement component))
				{
					return go.GetComponent(find_type(component.GetString()));
				}
				if (t.IsInstanceOfType(go))
				{
					return go;
				}
				return go.GetComponent(t);
			}
			if (v.TryGetProperty("asset", out JsonElement asset))
			{
				string path = asset.GetString();
				// A leading "Resources/" is dropped, so "Resources/ui/icon" and "ui/icon" load the
				// same asset.
				return Resources.Load(path.StartsWith("Resources/") ? path.Substring("Resources/".Length) : path, t);
			}
			Type type = v.TryGetProperty("type", out JsonElement type_name) ? find_type(type_name.GetString()) : t;
			if (type == null || type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
			{
				Debug.LogWarning("PrefabLoader: cannot make a " + t.Name + " from " + v.GetRawText());
				return null;
			}
			Object made = (Object)Activator.CreateInstance(type, true);
			set_fields(made, v, ctx);
			SerializedFields.fill_defaults(made, 0);
			return made;
		}

		// A type by its full name, or by its plain name when that is unique, in any loaded assembly.
		static Type find_type(string name)
		{
			// The cache is keyed by the name as asked, so a full name and a plain name of one type
			// each get their own entry.
			if (s_types.TryGetValue(name, out Type found))
			{
				return found;
			}
			// The game's assemblies as loaded beside this engine (a test may run several games, each in its own load context).
			IEnumerable<Assembly> assemblies = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(PrefabLoader).Assembly).Assemblies;
			foreach (Assembly assembly in assemblies)
			{
				found = assembly.GetType(name);
				if (found != null)
				{
					break;
				}
			}
			if (found == null)
			{
				foreach (Assembly assembly in assemblies)
				{
					Type[] types;
					try
					{
						types = assembly.GetTypes();
					}
					catch (ReflectionTypeLoadException e)
					{
						// A type that fails to load is null in e.Types, which the null check below
						// skips.
						types = e.Types;
					}
					foreach (Type t in types)
					{
						if (t != null && t.Name == name && typeof(Object).IsAssignableFrom(t))
						{
							found = t;
							break;
						}
					}
					if (found != null)
					{
						break;
					}
				}
			}
			if (found != null)
			{
				s_types[name] = found;
			}
			return found;
		}
	}
}
