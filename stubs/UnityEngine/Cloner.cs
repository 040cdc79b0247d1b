// Part of the Unity engine stand-in: Instantiate. Copies a hierarchy and its components'
// serialized fields (public or [SerializeField]), remapping references inside the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceRoot = original as GameObject;
			if (sourceRoot == null && original is Component) sourceRoot = ((Component)original).gameObject;
			if (sourceRoot == null) return original.CloneAsset();

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			Engine.BeginDefer();
			try
			{
				GameObject copy = CopyHierarchy(sourceRoot, null, map);
				copy.name = sourceRoot.name + "(Clone)";
				Func<object, object> remap = o =>
				{
					object m;
					return o != null && map.TryGetValue(o, out m) ? m : o;
				};
				foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				{
					Component src = pair.Key as Component;
					if (src != null) ((Component)pair.Value).CopyFrom(src, remap);
				}
				if (position.HasValue) copy.transform.position = position.Value;
				if (rotation.HasValue) copy.transform.rotation = rotation.Value;
				object result;
				map.TryGetValue(original, out result);
				return (Object)result;
			}
			finally { Engine.EndDefer(); }
		}

		static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			bool wasAsset = Engine.BuildingAsset;
			Engine.BuildingAsset = false;
			GameObject copy = new GameObject(source.name);
			Engine.BuildingAsset = wasAsset;
			copy.layer = source.layer;
			copy.tag = source.tag;
			copy.activeSelfValue = source.activeSelfValue;
			map[source] = copy;
			map[source.transform] = copy.transform;
			if (parent != null)
			{
				copy.transform.parentValue = parent;
				parent.children.Add(copy.transform);
			}
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.AttachComponent(cc);
				map[c] = cc;
				Engine.ComponentAdded(cc);
			}
			foreach (Transform child in source.transform.children) CopyHierarchy(child.gameObject, copy.transform, map);
			return copy;
		}

		/// <summary>Copies fields from one object to another of the same type. For scripts, only
		/// the fields Unity serializes; for engine components, all their own state.</summary>
		internal static void CopyFields(object source, object target, Func<object, object> remap, bool isComponent)
		{
			for (Type t = source.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour)) continue;
				bool script = isComponent && typeof(MonoBehaviour).IsAssignableFrom(t) && t.Assembly != typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (script && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					f.SetValue(target, CopyValue(f.GetValue(source), remap, script));
				}
			}
		}

		static object CopyValue(object value, Func<object, object> remap, bool deep)
		{
			// A null field stays null in the copy here, while Unity's serialization gives a
			// script's copy an empty array or list, or a new instance of a serializable class, in
			// place of null.
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
			if (value is Object) return remap(value);
			Type type = value.GetType();
			if (type.IsValueType) return value;
			if (value is Array)
			{
				Array a = (Array)((Array)value).Clone();
				if (a.Rank == 1)
					for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), remap, deep), i);
				return a;
			}
			if (value is IList && type.IsGenericType)
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object o in (IList)value) list.Add(CopyValue(o, remap, deep));
				return list;
			}
			if (deep && type.IsSerializable && !(value is Delegate) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				object copy = Activator.CreateInstance(type);
				CopyFields(value, copy, remap, false);
				return copy;
			}
			// Other reference values, such as a Dictionary, are shared with the copy here, while
			// Unity does not serialize them and leaves the copy's field as the new instance's own
			// constructor set it.
			return value;
		}
	}
}
