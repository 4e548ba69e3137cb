// Stands in for the engine's serializer: which fields it keeps, and the values it never leaves null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class SerializedFields
	{
		/// <summary>
		/// Plain objects nested deeper than seven levels are left null here, in both default_value
		/// and clone, whereas Unity's serializer stops at a depth of ten.
		/// </summary>
		const int MAX_DEPTH = 7;
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		// Public or [SerializeField], not static/readonly/[NonSerialized], of a type the engine serializes.
		internal static FieldInfo[] of(Type type)
		{
			if (s_fields.TryGetValue(type, out FieldInfo[] found))
			{
				return found;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !serializable(f.FieldType, true))
					{
						continue;
					}
					list.Add(f);
				}
			}
			found = list.ToArray();
			s_fields[type] = found;
			return found;
		}

		internal static FieldInfo find(Type type, string name)
		{
			foreach (FieldInfo f in of(type))
			{
				if (f.Name == name)
				{
					return f;
				}
			}
			return null;
		}

		internal static Type element_type(Type type)
		{
			if (type.IsArray)
			{
				return type.GetElementType();
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return type.GetGenericArguments()[0];
			}
			return null;
		}

		static bool serializable(Type type, bool allow_collection)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
			{
				return true;
			}
			Type element = element_type(type);
			if (element != null)
			{
				return allow_collection && (!type.IsArray || type.GetArrayRank() == 1) && serializable(element, false);
			}
			if (type.IsInterface || type.IsAbstract || typeof(Delegate).IsAssignableFrom(type) || type == typeof(object) || type.IsGenericTypeDefinition)
			{
				return false;
			}
			return type.IsDefined(typeof(SerializableAttribute), false) && (type.IsValueType || type.Namespace == null || !type.Namespace.StartsWith("System"));
		}

		internal static bool is_plain_class(Type type)
		{
			return type.IsClass && type != typeof(string) && !typeof(Object).IsAssignableFrom(type) && element_type(type) == null;
		}

		// What the engine's serializer leaves in a field it has no value for: "" , empty lists, new plain objects.
		internal static object default_value(Type type, int depth)
		{
			if (type == typeof(string))
			{
				return "";
			}
			if (type.IsArray)
			{
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (element_type(type) != null)
			{
				return Activator.CreateInstance(type);
			}
			if (is_plain_class(type) && depth < MAX_DEPTH)
			{
				object o = create(type);
				fill_defaults(o, depth + 1);
				return o;
			}
			return null;
		}

		// As the engine's serializer: a plain class without a parameterless constructor is made without running one.
		internal static object create(Type type)
		{
			return type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
		}

		internal static void fill_defaults(object target, int depth)
		{
			foreach (FieldInfo f in of(target.GetType()))
			{
				if (!f.FieldType.IsValueType && f.GetValue(target) == null)
				{
					f.SetValue(target, default_value(f.FieldType, depth));
				}
			}
		}

		// Copies every serialized field; references found in the map are replaced by their copies.
		internal static void copy(object source, object target, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in of(source.GetType()))
			{
				f.SetValue(target, clone(f.GetValue(source), f.FieldType, map, depth));
			}
		}

		static object clone(object value, Type type, Dictionary<object, object> map, int depth)
		{
			if (value == null)
			{
				return default_value(type, depth);
			}
			if (value is Object o)
			{
				return map.TryGetValue(o, out object copy) ? copy : o;
			}
			if (type.IsValueType || value is string)
			{
				return value;
			}
			Type element = element_type(type);
			if (type.IsArray)
			{
				Array source = (Array)value;
				Array result = Array.CreateInstance(element, source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					result.SetValue(clone(source.GetValue(i), element, map, depth), i);
				}
				return result;
			}
			if (element != null)
			{
				IList result = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					result.Add(clone(item, element, map, depth));
				}
				return result;
			}
			if (depth >= MAX_DEPTH)
			{
				return null;
			}
			object plain = create(type);
			copy(value, plain, map, depth + 1);
			return plain;
		}
	}
}
