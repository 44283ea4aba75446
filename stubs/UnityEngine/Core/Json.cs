// Stand-in for UnityEngine: JsonUtility (public and [SerializeField] fields, enums as numbers, arrays, lists, nested [Serializable] types).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
namespace UnityEngine
{
	/// <summary>
	/// Maps objects to JSON and back with System.Text.Json, using a cached per-type list of public
	/// and [SerializeField] fields, base class first. Reading overwrites only fields whose names
	/// appear in the text, and keeps the old value where the JSON kind does not fit the field's
	/// type.
	/// </summary>
	public static class JsonUtility
	{
		public static T FromJson<T>(string pJson) => (T)FromJson(pJson, typeof(T));
		public static object FromJson(string pJson, Type pType)
		{
			if (string.IsNullOrWhiteSpace(pJson)) return null;
			// This stub creates and fills types derived from UnityEngine.Object, while Unity's
			// FromJson throws ArgumentException for them and needs FromJsonOverwrite instead.
			object o = New(pType);
			using (JsonDocument d = Parse(pJson)) o = Fill(d.RootElement, o);
			return o;
		}
		public static string ToJson(object pObj) => ToJson(pObj, false);
		public static string ToJson(object pObj, bool pPretty)
		{
			if (pObj == null) return "";
			MemoryStream lStream = new MemoryStream();
			using (Utf8JsonWriter w = new Utf8JsonWriter(lStream, new JsonWriterOptions { Indented = pPretty, IndentSize = 4, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				WriteObject(w, pObj);
			return Encoding.UTF8.GetString(lStream.ToArray());
		}

		static JsonDocument Parse(string pJson)
		{
			try { return JsonDocument.Parse(pJson); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
		}

		static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
			? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

		// the fields Unity serialises, base class first
		static readonly Dictionary<Type, List<FieldInfo>> sFields = new Dictionary<Type, List<FieldInfo>>();
		static List<FieldInfo> Fields(Type pType)
		{
			if (sFields.TryGetValue(pType, out List<FieldInfo> l)) return l;
			l = new List<FieldInfo>();
			for (Type t = pType; t != null && t != typeof(object); t = t.BaseType)
			{
				List<FieldInfo> lLevel = new List<FieldInfo>();
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Supported(f.FieldType)) lLevel.Add(f);
				l.InsertRange(0, lLevel);
			}
			return sFields[pType] = l;
		}
		static bool Supported(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			Type e = Element(t);
			if (e != null) return Element(e) == null && Supported(e);
			if (t.IsValueType && t.Namespace == "UnityEngine") return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
		}
		static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

		// ---- reading ----
		static object Fill(JsonElement pObj, object pTarget)
		{
			if (pObj.ValueKind != JsonValueKind.Object) return pTarget;
			foreach (FieldInfo f in Fields(pTarget.GetType()))
				if (pObj.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(pTarget, Read(v, f.FieldType, f.GetValue(pTarget)));
			return pTarget;
		}
		static object Read(JsonElement v, Type t, object pOld)
		{
			switch (v.ValueKind)
			{
				case JsonValueKind.True: case JsonValueKind.False:
					return t == typeof(bool) ? v.GetBoolean() : pOld;
				case JsonValueKind.Number:
					if (t.IsEnum) return Enum.ToObject(t, v.TryGetInt64(out long le) ? le : (long)v.GetDouble());
					if (t == typeof(bool)) return v.GetDouble() != 0;
					if (!t.IsPrimitive) return pOld;
					if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(v.GetDouble(), t);
					if (t == typeof(ulong)) return v.TryGetUInt64(out ulong lu) ? lu : pOld;
					return Convert.ChangeType(v.TryGetInt64(out long ln) ? ln : (long)v.GetDouble(), t);
				case JsonValueKind.String:
					return t == typeof(string) ? v.GetString() : pOld;
				case JsonValueKind.Null:
					return t == typeof(string) ? "" : pOld;
				case JsonValueKind.Array:
					Type e = Element(t);
					if (e == null) return pOld;
					IList lItems = new List<object>();
					foreach (JsonElement item in v.EnumerateArray()) lItems.Add(Read(item, e, e.IsValueType ? Activator.CreateInstance(e) : e == typeof(string) || typeof(Object).IsAssignableFrom(e) ? null : New(e)));
					if (t.IsArray) { Array a = Array.CreateInstance(e, lItems.Count); for (int i = 0; i < a.Length; i++) a.SetValue(lItems[i], i); return a; }
					IList l = (IList)Activator.CreateInstance(t);
					foreach (object o in lItems) l.Add(o);
					return l;
				case JsonValueKind.Object:
					if (t.IsPrimitive || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || Element(t) != null) return pOld;
					return Fill(v, pOld ?? New(t));
			}
			return pOld;
		}

		// ---- writing ----
		static void WriteObject(Utf8JsonWriter w, object pObj)
		{
			w.WriteStartObject();
			foreach (FieldInfo f in Fields(pObj.GetType()))
			{
				w.WritePropertyName(f.Name);
				Write(w, f.GetValue(pObj), f.FieldType);
			}
			w.WriteEndObject();
		}
		static void Write(Utf8JsonWriter w, object v, Type t)
		{
			if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
			if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
			if (typeof(Object).IsAssignableFrom(t))
			{
				w.WriteStartObject(); w.WriteNumber("instanceID", v is Object o && o ? o.mId : 0); w.WriteEndObject();
				return;
			}
			switch (v)
			{
				case bool b: w.WriteBooleanValue(b); return;
				case float f: w.WriteNumberValue(f); return;
				case double d: w.WriteNumberValue(d); return;
				case ulong u: w.WriteNumberValue(u); return;
				case char c: w.WriteNumberValue(c); return;
			}
			if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
			Type e = Element(t);
			if (e != null)
			{
				w.WriteStartArray();
				if (v != null) foreach (object item in (IEnumerable)v) Write(w, item, e);
				w.WriteEndArray();
				return;
			}
			WriteObject(w, v ?? New(t));
		}
	}
}
