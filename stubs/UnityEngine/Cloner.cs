// Stand-in for Unity's Object.Instantiate: clones a whole hierarchy with every component's
// serialized fields, pointing references inside the clone at the clone's own objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		internal static Object Clone(Object original, Action<Transform> place)
		{
			// Any other Object, such as an asset, comes back as the original itself, whereas Unity
			// returns a copy.
			if (!(original is GameObject) && !(original is Component))
				return original;
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var copies = new List<KeyValuePair<Component, Component>>();
			GameObject root = Copy(source, null, map, copies);
			root.objectName = source.objectName + "(Clone)";
			root.transform.localPosition = source.transform.position;
			root.transform.localRotation = source.transform.rotation;
			place?.Invoke(root.transform);
			foreach (var pair in copies) CopyFields(pair.Key, pair.Value, map);
			if (root.activeInHierarchy) Engine.Activated(root);
			return map[original];
		}

		static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> copies)
		{
			var go = new GameObject(source.objectName) { tag = source.tag, layer = source.layer };
			go.activeSelfFlag = false;
			map[source] = go;
			map[source.transform] = go.transform;
			if (parent != null) { go.transform.parentTransform = parent; parent.children.Add(go.transform); }
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (var c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = go;
				go.components.Add(copy);
				if (copy is MonoBehaviour mb) Engine.behaviours.Add(mb);
				map[c] = copy;
				copies.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (var child in source.transform.children) Copy(child.gameObject, go.transform, map, copies);
			go.activeSelfFlag = source.activeSelfFlag;
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour b) ((Behaviour)to).enabledFlag = b.enabledFlag;
			for (var t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case Object o:
					return map.TryGetValue(o, out var mapped) ? mapped : o;
				case Array array:
					var copy = (Array)array.Clone();
					for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
					return copy;
				case IList list when value.GetType().IsGenericType:
					var newList = (IList)Activator.CreateInstance(value.GetType());
					foreach (var item in list) newList.Add(Remap(item, map));
					return newList;
				// Any other reference, such as a serializable plain class or a dictionary, is
				// shared with the original; Unity copies a [Serializable] class by value and
				// leaves types it does not serialize at their initial value.
				default:
					return value;
			}
		}
	}
}
