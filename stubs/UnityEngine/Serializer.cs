// Stand-in for the engine: the serializer's part. A new component gets the inspector's defaults,
// and a clone gets copies of the serialized fields of the original.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serializer
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		/// <summary>
		/// Nesting stops after seven levels in this stub. Unity's serializer goes to a depth of
		/// ten.
		/// </summary>
		const int MaxDepth = 7;
		static readonly object Skip = new object();

		static bool IsSerializableClass(Type type)
		{
			return type.IsClass && (type.Attributes & TypeAttributes.Serializable) != 0
				&& !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type) && type != typeof(string);
		}

		static bool IsList(Type type) { return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>); }

		/// <summary>The fields the engine serializes: public ones of scripts, all but the runtime ones of its own types.</summary>
		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour)) continue;
				bool engineType = t.Assembly == typeof(Serializer).Assembly;
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute))) continue;
					// This stub leaves out private script fields marked SerializeField, so
					// defaults and clones miss them. Unity serializes those fields.
					if (engineType || f.IsPublic) yield return f;
				}
			}
		}

		/// <summary>Null strings become "", null arrays and lists empty ones, null serializable objects new ones.</summary>
		internal static void ApplyDefaults(object target) { ApplyDefaults(target, 0); }

		static void ApplyDefaults(object target, int depth)
		{
			if (depth > MaxDepth) return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (f.DeclaringType.Assembly == typeof(Serializer).Assembly) continue;
				object value = f.GetValue(target);
				if (value == null) value = NewValue(f.FieldType, depth);
				else if (IsSerializableClass(f.FieldType)) ApplyDefaults(value, depth + 1);
				if (value != null) f.SetValue(target, value);
			}
		}

		static object NewValue(Type type, int depth)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (IsList(type) || type == typeof(AnimationCurve) || type == typeof(GUIStyle)) return Activator.CreateInstance(type);
			if (IsSerializableClass(type) && depth < MaxDepth)
			{
				object value = Activator.CreateInstance(type, true);
				ApplyDefaults(value, depth + 1);
				return value;
			}
			return null;
		}

		/// <summary>Copies the serialized fields; references into the cloned hierarchy point at the clones.</summary>
		internal static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(source.GetType()))
			{
				object value = Copy(f.GetValue(source), map, 0);
				if (value != Skip) f.SetValue(target, value);
			}
		}

		static object Copy(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out Object clone) ? clone : o;
			Type type = value.GetType();
			if (type.IsValueType || value is string) return value;
			if (depth > MaxDepth) return Skip;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (IsList(type))
			{
				var copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) copy.Add(Copy(item, map, depth + 1));
				return copy;
			}
			if (value is AnimationCurve curve) return new AnimationCurve(curve.keys);
			if (value is GUIStyle style) return new GUIStyle(style);
			if (!IsSerializableClass(type)) return Skip;
			object result = Activator.CreateInstance(type, true);
			foreach (FieldInfo f in SerializedFields(type))
			{
				object fieldValue = Copy(f.GetValue(value), map, depth + 1);
				if (fieldValue != Skip) f.SetValue(result, fieldValue);
			}
			return result;
		}
	}
}
