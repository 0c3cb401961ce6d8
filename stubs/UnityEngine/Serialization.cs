// Stands in for the Unity engine: its serializer. Which fields are serialized, the defaults the
// serializer gives them, Instantiate's deep copy, placeholders for references the data leaves out,
// reading objects from JSON data (Resources, scenes) and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

#pragma warning disable SYSLIB0050 // the [Serializable]/[NonSerialized] flags are what the engine's serializer reads

namespace UnityEngine
{
	internal static class Serializer
	{
		const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

		internal static bool IsEngineType(Type t) { return t.Assembly == s_EngineAssembly; }

		// The engine's own base classes: their bookkeeping fields are never serialized or copied.
		internal static bool IsBaseClass(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform)
				|| t == typeof(GameObject) || t == typeof(object) || t == typeof(ValueType);
		}

		static readonly Dictionary<Type, List<FieldInfo>> s_SerializedFields = new Dictionary<Type, List<FieldInfo>>();
		static readonly Dictionary<Type, List<FieldInfo>> s_AllFields = new Dictionary<Type, List<FieldInfo>>();

		/// <summary>Fields the serializer keeps: public or [SerializeField], not static/const/readonly/[NonSerialized], of a serializable type; base classes first.</summary>
		internal static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> list;
			if (s_SerializedFields.TryGetValue(type, out list)) return list;
			list = new List<FieldInfo>();
			foreach (FieldInfo f in AllFields(type))
				if (IsSerializedField(f)) list.Add(f);
			s_SerializedFields[type] = list;
			return list;
		}

		/// <summary>Every instance field below the engine base classes, base classes first.</summary>
		internal static List<FieldInfo> AllFields(Type type)
		{
			List<FieldInfo> list;
			if (s_AllFields.TryGetValue(type, out list)) return list;
			list = new List<FieldInfo>();
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && !IsBaseClass(t); t = t.BaseType) chain.Add(t);
			chain.Reverse();
			foreach (Type t in chain)
				foreach (FieldInfo f in t.GetFields(Inst))
					if (!f.IsLiteral) list.Add(f);
			s_AllFields[type] = list;
			return list;
		}

		internal static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
			if (!f.IsPublic && f.GetCustomAttribute(typeof(SerializeField)) == null) return false;
			// A name containing '<' belongs to an auto-property's backing field, and this stub
			// never keeps such a field, whereas Unity does serialize an auto-property's backing
			// field marked [field: SerializeField].
			if (f.Name.Contains("<")) return false;
			return IsSerializableType(f.FieldType, true);
		}

		internal static bool IsSerializableType(Type t, bool allowCollections)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (t.IsPointer || t == typeof(IntPtr) || t == typeof(UIntPtr) || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray)
				return allowCollections && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return allowCollections && IsSerializableType(t.GetGenericArguments()[0], false);
			// A field of interface or abstract type is never kept here, not even with
			// [SerializeReference], under which Unity would serialize it.
			if (t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition) return false;
			if (IsEngineType(t)) return true;
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			return (t.Attributes & TypeAttributes.Serializable) != 0;
		}

		static bool IsPlainSerializableClass(Type t)
		{
			return t.IsClass && !t.IsArray && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
				&& !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(t, false);
		}

		internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		internal static object CreateInstance(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			ConstructorInfo best = null;
			foreach (ConstructorInfo c in t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (best == null || c.GetParameters().Length < best.GetParameters().Length) best = c;
			if (best != null)
			{
				ParameterInfo[] ps = best.GetParameters();
				object[] args = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
				{
					Type pt = ps[i].ParameterType;
					if (pt == typeof(int) || pt == typeof(float) || pt == typeof(double) || pt == typeof(long)) args[i] = System.Convert.ChangeType(1, pt);
					else if (pt == typeof(string)) args[i] = "";
					else args[i] = pt.IsValueType ? Activator.CreateInstance(pt) : null;
				}
				try { return best.Invoke(args); }
				catch (Exception) { }
			}
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		// ---------------------------------------------------------------- defaults

		/// <summary>What the engine's serializer gives fields it knows: "" for strings, empty arrays/lists, new plain objects.</summary>
		internal static void ApplyUnityDefaults(object target)
		{
			if (target == null || IsEngineType(target.GetType())) return;
			ApplyDefaults(target, 0);
		}

		static void ApplyDefaults(object target, int depth)
		{
			// Recursion ends past depth 7, so nested plain objects below the eighth level get no
			// defaults here, while Unity's serializer goes on to its depth limit of 10.
			if (depth > 7) return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (IsEngineType(f.DeclaringType)) continue;
				object v = f.GetValue(target);
				Type t = f.FieldType;
				if (v == null)
				{
					if (t == typeof(string)) f.SetValue(target, "");
					else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
					else if (IsList(t)) f.SetValue(target, Activator.CreateInstance(t));
					else if (IsPlainSerializableClass(t) && depth < 7)
					{
						object inst = CreateInstance(t);
						ApplyDefaults(inst, depth + 1);
						f.SetValue(target, inst);
					}
				}
				else if (IsPlainSerializableClass(v.GetType()))
				{
					ApplyDefaults(v, depth + 1);
				}
				else if (v is IList && !(v is string))
				{
					IList list = (IList)v;
					for (int i = 0; i < list.Count; i++)
					{
						object e = list[i];
						if (e == null)
						{
							Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
							if (et == typeof(string)) list[i] = "";
							else if (IsPlainSerializableClass(et)) { object inst = CreateInstance(et); ApplyDefaults(inst, depth + 1); list[i] = inst; }
						}
						else if (IsPlainSerializableClass(e.GetType())) ApplyDefaults(e, depth + 1);
					}
				}
			}
		}

		// ---------------------------------------------------------------- placeholders

		static readonly HashSet<string> s_ArtTypes = new HashSet<string>
		{
			"UnityEngine.Sprite", "UnityEngine.Texture", "UnityEngine.AudioClip", "UnityEngine.Material",
			"UnityEngine.Mesh", "UnityEngine.Font", "UnityEngine.Shader"
		};

		internal static bool IsArtType(Type t)
		{
			for (; t != null; t = t.BaseType)
				if (s_ArtTypes.Contains(t.FullName)) return true;
			return false;
		}

		internal static Object CreateBlankAsset(Type t, string name)
		{
			Object o = (Object)CreateInstance(t);
			o.m_Name = name;
			ApplyUnityDefaults(o);
			return o;
		}

		/// <summary>Fills every serialized UnityEngine.Object reference still null with a blank placeholder.</summary>
		internal static void FillPlaceholders(object target, GameObject holder, List<Type> chain)
		{
			FillPlaceholders(target, holder, chain, 0);
		}

		static void FillPlaceholders(object target, GameObject holder, List<Type> chain, int depth)
		{
			if (target == null || depth > 7) return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				Type t = f.FieldType;
				object v = f.GetValue(target);
				if (typeof(Object).IsAssignableFrom(t))
				{
					// a reference hidden from the inspector was never set there, so it stays null
					if (v != null || f.IsDefined(typeof(HideInInspector), true)) continue;
					// Unity leaves an unassigned serialized reference null. This stub instead puts
					// a new blank object there: a child GameObject under the holder for GameObject
					// and component fields, or a blank asset for anything else. It skips fields
					// marked [HideInInspector], abstract types, interfaces, fields typed Object or
					// Component, and types already on the chain.
					Object ph = MakePlaceholder(t, f.Name, holder, chain);
					if (ph != null) f.SetValue(target, ph);
				}
				else if (v != null && IsPlainSerializableClass(v.GetType()))
				{
					FillPlaceholders(v, holder, chain, depth + 1);
				}
				else if (v is IList && !(v is string))
				{
					foreach (object e in (IList)v)
						if (e != null && IsPlainSerializableClass(e.GetType())) FillPlaceholders(e, holder, chain, depth + 1);
				}
			}
		}

		static Object MakePlaceholder(Type t, string name, GameObject holder, List<Type> chain)
		{
			if (t.IsAbstract || t.IsInterface || t == typeof(Object) || t == typeof(Component)) return null;
			if (chain.Contains(t)) return null;
			List<Type> next = new List<Type>(chain);
			next.Add(t);
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				GameObject child = new GameObject(name, holder != null && holder.m_InScene);
				if (holder != null)
				{
					if (holder.m_Transform is RectTransform) child.UpgradeToRectTransform();
					child.m_Transform.m_Parent = holder.m_Transform;
					holder.m_Transform.m_Children.Add(child.m_Transform);
					if (child.m_InScene) Runtime.s_Roots.Remove(child);
				}
				if (t == typeof(GameObject)) return child;
				if (typeof(Transform).IsAssignableFrom(t))
				{
					if (t == typeof(RectTransform)) child.UpgradeToRectTransform();
					return child.m_Transform;
				}
				Component c = child.AddComponentInternal(t, false);
				foreach (Component other in child.m_Components.ToArray())
					if (!(other is Transform)) FillPlaceholders(other, child, next);
				return c;
			}
			Object asset = CreateBlankAsset(t, name);
			if (!IsEngineType(t)) FillPlaceholders(asset, null, next);
			return asset;
		}

		// ---------------------------------------------------------------- JSON reading

		internal sealed class PrefabContext
		{
			internal GameObject root;
			internal readonly List<KeyValuePair<string, KeyValuePair<Type, Action<object>>>> pathRefs = new List<KeyValuePair<string, KeyValuePair<Type, Action<object>>>>();
			internal readonly List<KeyValuePair<object, GameObject>> filled = new List<KeyValuePair<object, GameObject>>();
		}

		static readonly Dictionary<string, Type> s_TypeCache = new Dictionary<string, Type>();

		internal static Type ResolveType(string name)
		{
			Type found;
			if (s_TypeCache.TryGetValue(name, out found)) return found;
			found = null;
			LoadReferencedAssemblies();
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			// Game types first, then the engine, then everything else.
			Array.Sort(assemblies, (a, b) => Rank(a).CompareTo(Rank(b)));
			foreach (Assembly a in assemblies)
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
				{
					if (t == null) continue;
					if (t.FullName == name || t.Name == name || (t.FullName != null && t.FullName.Replace('+', '.') == name)) { found = t; break; }
				}
				if (found != null) break;
			}
			s_TypeCache[name] = found;
			return found;
		}

		static List<Type> s_AssetTypes;

		/// <summary>
		/// For an untyped load of a JSON object without "$type": the ScriptableObject class whose
		/// serialized fields include every key (the one with fewest fields when several do); null if none.
		/// </summary>
		internal static Type InferAssetType(JsonElement root)
		{
			List<string> keys = new List<string>();
			foreach (JsonProperty p in root.EnumerateObject())
				if (!p.Name.StartsWith("$") && p.Name != "name") keys.Add(p.Name);
			if (keys.Count == 0) return null;
			if (s_AssetTypes == null)
			{
				LoadReferencedAssemblies();
				s_AssetTypes = new List<Type>();
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (Rank(a) == 3) continue;
					Type[] types;
					try { types = a.GetTypes(); }
					catch (ReflectionTypeLoadException e) { types = e.Types; }
					foreach (Type t in types)
						if (t != null && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition) s_AssetTypes.Add(t);
				}
			}
			Type best = null;
			int bestCount = int.MaxValue;
			foreach (Type t in s_AssetTypes)
			{
				List<FieldInfo> fields = SerializedFields(t);
				bool all = true;
				foreach (string k in keys)
					if (!fields.Exists(f => f.Name == k)) { all = false; break; }
				if (all && fields.Count < bestCount) { best = t; bestCount = fields.Count; }
			}
			return best;
		}

		static bool s_AssembliesLoaded;

		// Game types live in assemblies the runtime may not have loaded yet: load the start-up
		// assembly's references (transitively) and the assembly "Game".
		static void LoadReferencedAssemblies()
		{
			if (s_AssembliesLoaded) return;
			s_AssembliesLoaded = true;
			HashSet<string> seen = new HashSet<string>();
			Queue<Assembly> queue = new Queue<Assembly>();
			Assembly entry = Assembly.GetEntryAssembly();
			if (entry != null) queue.Enqueue(entry);
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) queue.Enqueue(a);
			try { queue.Enqueue(Assembly.Load(new AssemblyName("Game"))); } catch (Exception) { }
			while (queue.Count > 0)
			{
				Assembly a = queue.Dequeue();
				if (!seen.Add(a.FullName)) continue;
				string n = a.GetName().Name;
				if (n.StartsWith("System") || n.StartsWith("Microsoft") || n == "mscorlib" || n == "netstandard") continue;
				foreach (AssemblyName r in a.GetReferencedAssemblies())
				{
					if (seen.Contains(r.FullName)) continue;
					try { queue.Enqueue(Assembly.Load(r)); } catch (Exception) { }
				}
			}
		}

		static int Rank(Assembly a)
		{
			string n = a.GetName().Name;
			if (n == "Game") return 0;
			if (a == s_EngineAssembly) return 1;
			if (n.StartsWith("System") || n.StartsWith("Microsoft") || n == "mscorlib" || n == "netstandard") return 3;
			return 2;
		}

		/// <summary>Builds a template (not in the scene, no messages) from the prefab form.</summary>
		internal static GameObject BuildPrefab(JsonElement root, string defaultName)
		{
			PrefabContext ctx = new PrefabContext();
			GameObject go = BuildObject(root, null, ctx, defaultName);
			ctx.root = go;
			FinishPrefab(ctx);
			return go;
		}

		static void FinishPrefab(PrefabContext ctx)
		{
			foreach (var r in ctx.pathRefs)
			{
				string path = r.Key;
				Type t = r.Value.Key;
				// "/a/b:TypeName" names the component wanted (for fields typed Object, such as a stored call's target).
				int colon = path.LastIndexOf(':');
				if (colon > path.LastIndexOf('/'))
				{
					Type named = ResolveType(path.Substring(colon + 1));
					path = path.Substring(0, colon);
					if (named == null || !t.IsAssignableFrom(named)) { Debug.WarnData("prefab '" + ctx.root.m_Name + "': bad component type in '" + r.Key + "'"); continue; }
					t = named;
				}
				Transform tr = path == "/" ? ctx.root.m_Transform : ctx.root.m_Transform.Find(path.Substring(1));
				if (tr == null) { Debug.WarnData("prefab '" + ctx.root.m_Name + "': no object at path '" + path + "'"); continue; }
				r.Value.Value(RefFromObject(tr.m_GameObject, t));
			}
			foreach (var p in ctx.filled.ToArray()) ApplyUnityDefaults(p.Key);
			foreach (var p in ctx.filled.ToArray()) FillPlaceholders(p.Key, p.Value, new List<Type> { p.Key.GetType() });
		}

		static object RefFromObject(GameObject go, Type t)
		{
			if (t == typeof(GameObject) || t == typeof(Object)) return go;
			if (typeof(Transform).IsAssignableFrom(t))
			{
				if (t == typeof(RectTransform)) go.UpgradeToRectTransform();
				return go.m_Transform;
			}
			Component c = go.GetComponent(t);
			if (c == null && !t.IsAbstract && !t.IsInterface && typeof(Component).IsAssignableFrom(t)) c = go.AddComponentInternal(t, false);
			return c;
		}

		static GameObject BuildObject(JsonElement e, Transform parent, PrefabContext ctx, string defaultName)
		{
			string name = defaultName ?? "GameObject";
			bool active = true;
			JsonElement comps = default(JsonElement), children = default(JsonElement);
			bool hasComps = false, hasChildren = false;
			if (e.ValueKind == JsonValueKind.Object)
			{
				foreach (JsonProperty p in e.EnumerateObject())
				{
					if (p.Name == "name" && p.Value.ValueKind == JsonValueKind.String) name = p.Value.GetString();
					else if (p.Name == "active" && (p.Value.ValueKind == JsonValueKind.True || p.Value.ValueKind == JsonValueKind.False)) active = p.Value.GetBoolean();
					else if (p.Name == "components" && p.Value.ValueKind == JsonValueKind.Object) { comps = p.Value; hasComps = true; }
					else if (p.Name == "children" && p.Value.ValueKind == JsonValueKind.Array) { children = p.Value; hasChildren = true; }
				}
			}
			GameObject go = new GameObject(name, false);
			go.m_ActiveSelf = active;
			if (ctx.root == null) ctx.root = go;
			if (parent != null)
			{
				if (parent is RectTransform) go.UpgradeToRectTransform();
				go.m_Transform.m_Parent = parent;
				parent.m_Children.Add(go.m_Transform);
			}
			List<KeyValuePair<Component, JsonElement>> created = new List<KeyValuePair<Component, JsonElement>>();
			List<KeyValuePair<Type, JsonElement>> types = new List<KeyValuePair<Type, JsonElement>>();
			List<JsonElement> transformData = new List<JsonElement>();
			if (hasComps)
			{
				foreach (JsonProperty p in comps.EnumerateObject())
				{
					if (p.Name == "Transform" || p.Name == "RectTransform")
					{
						if (p.Name == "RectTransform") go.UpgradeToRectTransform();
						transformData.Add(p.Value);
						continue;
					}
					Type t = ResolveType(p.Name);
					if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract)
					{
						Debug.WarnData("unknown component type '" + p.Name + "' on '" + name + "'");
						continue;
					}
					if (GameObject.NeedsRectTransform(t)) go.UpgradeToRectTransform();
					types.Add(new KeyValuePair<Type, JsonElement>(t, p.Value));
				}
			}
			// The transform first, so that children are placed in their parent's final rect.
			foreach (JsonElement td in transformData)
				if (td.ValueKind == JsonValueKind.Object) ApplyFields(go.m_Transform, td, ctx, go);
			foreach (var kv in types)
			{
				Component c = null;
				foreach (Component existing in go.m_Components)
					if (existing.GetType() == kv.Key && !(existing is Transform)) { c = existing; break; }
				if (c == null || created.Exists(x => ReferenceEquals(x.Key, c))) c = go.AddComponentInternal(kv.Key, false);
				created.Add(new KeyValuePair<Component, JsonElement>(c, kv.Value));
			}
			if (hasChildren)
				foreach (JsonElement child in children.EnumerateArray()) BuildObject(child, go.m_Transform, ctx, null);
			foreach (var kv in created)
				if (kv.Value.ValueKind == JsonValueKind.Object) ApplyFields(kv.Key, kv.Value, ctx, go);
			foreach (Component c in go.m_Components)
				if (!(c is Transform)) ctx.filled.Add(new KeyValuePair<object, GameObject>(c, go));
			return go;
		}

		/// <summary>writeBack stores a boxed struct again where it came from once a deferred reference lands in it.</summary>
		internal static void ApplyFields(object target, JsonElement obj, PrefabContext ctx, GameObject holder, Action<object> writeBack = null)
		{
			Type type = target.GetType();
			foreach (JsonProperty p in obj.EnumerateObject())
			{
				if (p.Name.StartsWith("$")) continue;
				FieldInfo f = FindField(type, p.Name);
				if (f != null)
				{
					object box = target;
					FieldInfo field = f;
					object v = Convert(p.Value, f.FieldType, ctx, holder, p.Name, x => { field.SetValue(box, x); if (writeBack != null) writeBack(box); });
					f.SetValue(target, v);
					continue;
				}
				PropertyInfo prop = FindProperty(type, p.Name);
				if (prop != null)
				{
					object box = target;
					PropertyInfo pr = prop;
					object v = Convert(p.Value, prop.PropertyType, ctx, holder, p.Name, x => pr.SetValue(box, x));
					try { prop.SetValue(target, v); }
					catch (TargetInvocationException e) { Debug.WarnData("setting " + type.Name + "." + p.Name + ": " + e.InnerException.Message); }
					continue;
				}
				if (target is Object || ctx != null) Debug.WarnData("no field '" + p.Name + "' on " + type.Name);
			}
		}

		static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Inst);
				if (f != null && !f.IsStatic) return f;
			}
			return null;
		}

		static PropertyInfo FindProperty(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				PropertyInfo p = t.GetProperty(name, Inst);
				if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) return p;
			}
			return null;
		}

		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		internal static object Convert(JsonElement v, Type t, PrefabContext ctx, GameObject holder, string nameHint, Action<object> deferredSet)
		{
			if (v.ValueKind == JsonValueKind.Null || v.ValueKind == JsonValueKind.Undefined)
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string))
				return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool))
			{
				if (v.ValueKind == JsonValueKind.True) return true;
				if (v.ValueKind == JsonValueKind.False) return false;
				if (v.ValueKind == JsonValueKind.Number) return v.GetDouble() != 0;
				return bool.Parse(v.GetString());
			}
			if (t.IsEnum)
			{
				if (v.ValueKind == JsonValueKind.Number) return Enum.ToObject(t, v.GetInt64());
				string s = v.GetString().Trim();
				long n;
				if (long.TryParse(s, NumberStyles.Integer, Inv, out n)) return Enum.ToObject(t, n);
				return Enum.Parse(t, s.Replace('|', ','), true);
			}
			if (t.IsPrimitive || t == typeof(decimal))
			{
				if (t == typeof(char)) { string s = v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText(); return s.Length > 0 ? s[0] : '\0'; }
				if (v.ValueKind == JsonValueKind.True) return System.Convert.ChangeType(1, t);
				if (v.ValueKind == JsonValueKind.False) return System.Convert.ChangeType(0, t);
				string raw = v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
				if (t == typeof(float) || t == typeof(double) || t == typeof(decimal))
					return System.Convert.ChangeType(double.Parse(raw, NumberStyles.Float, Inv), t, Inv);
				decimal d = decimal.Parse(raw, NumberStyles.Float, Inv);
				return System.Convert.ChangeType(decimal.Truncate(d), t, Inv);
			}
			if (typeof(Object).IsAssignableFrom(t))
				return ConvertReference(v, t, ctx, holder, nameHint, deferredSet);
			if (t.IsArray)
			{
				Type et = t.GetElementType();
				if (v.ValueKind != JsonValueKind.Array) return Array.CreateInstance(et, 0);
				Array arr = Array.CreateInstance(et, v.GetArrayLength());
				int i = 0;
				foreach (JsonElement e in v.EnumerateArray())
				{
					int idx = i;
					arr.SetValue(Convert(e, et, ctx, holder, nameHint + idx, x => arr.SetValue(x, idx)), i);
					i++;
				}
				return arr;
			}
			if (IsList(t))
			{
				Type et = t.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(t);
				if (v.ValueKind != JsonValueKind.Array) return list;
				int i = 0;
				foreach (JsonElement e in v.EnumerateArray())
				{
					int idx = i;
					list.Add(Convert(e, et, ctx, holder, nameHint + idx, x => list[idx] = x));
					i++;
				}
				return list;
			}
			if (t.IsValueType)
			{
				object box = Activator.CreateInstance(t);
				// A colour the data gives without alpha is opaque.
				if (t.FullName == "UnityEngine.Color" || t.FullName == "UnityEngine.Color32")
				{
					FieldInfo a = t.GetField("a");
					if (a != null) a.SetValue(box, a.FieldType == typeof(byte) ? (object)(byte)255 : 1f);
				}
				if (v.ValueKind == JsonValueKind.Array)
				{
					int i = 0;
					List<FieldInfo> fs = new List<FieldInfo>();
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public)) fs.Add(f);
					foreach (JsonElement e in v.EnumerateArray())
					{
						if (i >= fs.Count) break;
						fs[i].SetValue(box, Convert(e, fs[i].FieldType, ctx, holder, nameHint, null));
						i++;
					}
				}
				else if (v.ValueKind == JsonValueKind.Object) ApplyFields(box, v, ctx, holder, deferredSet);
				return box;
			}
			if (v.ValueKind == JsonValueKind.Object)
			{
				Type actual = t;
				JsonElement typeName;
				if (v.TryGetProperty("$type", out typeName) && typeName.ValueKind == JsonValueKind.String)
				{
					Type named = ResolveType(typeName.GetString());
					if (named != null && t.IsAssignableFrom(named)) actual = named;
				}
				if (actual.IsAbstract || actual.IsInterface) return null;
				object inst = CreateInstance(actual);
				ApplyFields(inst, v, ctx, holder);
				return inst;
			}
			return null;
		}

		static object ConvertReference(JsonElement v, Type t, PrefabContext ctx, GameObject holder, string nameHint, Action<object> deferredSet)
		{
			if (v.ValueKind == JsonValueKind.String)
			{
				string s = v.GetString();
				if (s.StartsWith("/") && ctx != null)
				{
					if (deferredSet != null)
						ctx.pathRefs.Add(new KeyValuePair<string, KeyValuePair<Type, Action<object>>>(s, new KeyValuePair<Type, Action<object>>(t, deferredSet)));
					return null;
				}
				if (s.Length == 0) return null;
				// a mixer group is named by its mixer and its path in it: "Audios/Mixer:Master/Music"
				if (t == typeof(Audio.AudioMixerGroup) && s.Contains(":"))
				{
					string[] parts = s.Split(':');
					Audio.AudioMixer mixer = (Audio.AudioMixer)Resources.Load(parts[0], typeof(Audio.AudioMixer));
					return mixer == null ? null : mixer.FindMatchingGroups(parts[1])[0];
				}
				Object o = Resources.Load(s, t);
				if (o == null) Debug.WarnData("reference to '" + s + "' (" + t.Name + ") not found");
				return o;
			}
			if (v.ValueKind == JsonValueKind.Object)
			{
				if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
				{
					if (ctx == null) ctx = new PrefabContext();
					GameObject child;
					if (holder != null) child = BuildObject(v, holder.m_Transform, ctx, nameHint);
					else
					{
						PrefabContext own = new PrefabContext();
						child = BuildObject(v, null, own, nameHint);
						own.root = child;
						FinishPrefab(own);
					}
					return RefFromObject(child, t);
				}
				Type actual = t;
				JsonElement typeName;
				if (v.TryGetProperty("$type", out typeName) && typeName.ValueKind == JsonValueKind.String)
				{
					Type named = ResolveType(typeName.GetString());
					if (named != null && t.IsAssignableFrom(named)) actual = named;
				}
				if (actual.IsAbstract) return null;
				Object asset = (Object)CreateInstance(actual);
				asset.m_Name = nameHint;
				JsonElement n;
				if (v.TryGetProperty("name", out n) && n.ValueKind == JsonValueKind.String) asset.m_Name = n.GetString();
				ApplyFields(asset, v, ctx, holder);
				ApplyUnityDefaults(asset);
				if (!IsEngineType(actual) && ctx != null) ctx.filled.Add(new KeyValuePair<object, GameObject>(asset, null));
				return asset;
			}
			return null;
		}

		/// <summary>An asset (ScriptableObject or other non-GameObject) from one JSON object of its fields.</summary>
		internal static Object BuildAsset(JsonElement v, Type t, string name)
		{
			Type actual = t;
			JsonElement typeName;
			if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("$type", out typeName) && typeName.ValueKind == JsonValueKind.String)
			{
				Type named = ResolveType(typeName.GetString());
				if (named != null && t.IsAssignableFrom(named)) actual = named;
			}
			if (actual.IsAbstract || actual.IsInterface || actual == typeof(Object)) return null;
			Object asset = (Object)CreateInstance(actual);
			asset.m_Name = name;
			PrefabContext ctx = new PrefabContext();
			if (v.ValueKind == JsonValueKind.Object) ApplyFields(asset, v, ctx, null);
			ApplyUnityDefaults(asset);
			foreach (var r in ctx.pathRefs) Debug.WarnData("asset '" + name + "': path reference '" + r.Key + "' outside a prefab");
			FillPlaceholders(asset, null, new List<Type> { actual });
			foreach (var p in ctx.filled.ToArray()) FillPlaceholders(p.Key, p.Value, new List<Type> { p.Key.GetType() });
			return asset;
		}

		// ---------------------------------------------------------------- JsonUtility

		internal static object FromJson(string json, Type type, object target)
		{
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
			{
				if (target == null) target = CreateInstance(type);
				if (doc.RootElement.ValueKind == JsonValueKind.Object) ApplyJsonUtilityFields(target, doc.RootElement);
				ApplyDefaults(target, 0);
				return target;
			}
		}

		static void ApplyJsonUtilityFields(object target, JsonElement obj)
		{
			Dictionary<string, FieldInfo> fields = new Dictionary<string, FieldInfo>();
			foreach (FieldInfo f in SerializedFields(target.GetType())) fields[f.Name] = f;
			foreach (JsonProperty p in obj.EnumerateObject())
			{
				FieldInfo f;
				if (!fields.TryGetValue(p.Name, out f)) continue;
				if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
				try { f.SetValue(target, ConvertPlain(p.Value, f.FieldType)); }
				catch (Exception) { }
			}
		}

		static object ConvertPlain(JsonElement v, Type t)
		{
			if (t.IsArray || IsList(t))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				List<object> items = new List<object>();
				if (v.ValueKind == JsonValueKind.Array)
					foreach (JsonElement e in v.EnumerateArray())
					{
						if (typeof(Object).IsAssignableFrom(et)) { items.Add(null); continue; }
						items.Add(ConvertPlain(e, et));
					}
				if (t.IsArray)
				{
					Array arr = Array.CreateInstance(et, items.Count);
					for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
					return arr;
				}
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object o in items) list.Add(o);
				return list;
			}
			if (IsPlainSerializableClass(t) && v.ValueKind == JsonValueKind.Object)
			{
				object inst = CreateInstance(t);
				ApplyJsonUtilityFields(inst, v);
				return inst;
			}
			return Convert(v, t, null, null, "", null);
		}

		internal static string ToJson(object obj, bool pretty)
		{
			if (obj == null) return "";
			using (MemoryStream ms = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = pretty, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
					WriteObject(w, obj, 0);
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		static void WriteObject(Utf8JsonWriter w, object obj, int depth)
		{
			w.WriteStartObject();
			if (obj != null && depth < 8)
			{
				foreach (FieldInfo f in SerializedFields(obj.GetType()))
				{
					w.WritePropertyName(f.Name);
					WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
				}
			}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
		{
			if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
			if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
			if (t.IsEnum) { w.WriteNumberValue(System.Convert.ToInt64(v, Inv)); return; }
			if (t == typeof(float)) { w.WriteRawValue(FormatFloat((float)v)); return; }
			if (t == typeof(double)) { w.WriteRawValue(FormatDouble((double)v)); return; }
			if (t == typeof(char)) { w.WriteStringValue(v.ToString()); return; }
			if (t.IsPrimitive || t == typeof(decimal))
			{
				if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
				else if (t == typeof(decimal)) w.WriteNumberValue((decimal)v);
				else w.WriteNumberValue(System.Convert.ToInt64(v, Inv));
				return;
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				w.WriteStartObject();
				w.WriteNumber("instanceID", ReferenceEquals(v, null) ? 0 : ((Object)v).GetInstanceID());
				w.WriteEndObject();
				return;
			}
			if (t.IsArray || IsList(t))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				if (v != null) foreach (object e in (IList)v) WriteValue(w, e, et, depth);
				w.WriteEndArray();
				return;
			}
			if (t.IsValueType && IsEngineType(t))
			{
				w.WriteStartObject();
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsStatic) continue;
					w.WritePropertyName(f.Name);
					WriteValue(w, f.GetValue(v), f.FieldType, depth + 1);
				}
				w.WriteEndObject();
				return;
			}
			WriteObject(w, v ?? (depth < 8 ? SafeCreate(t) : null), depth);
		}

		static object SafeCreate(Type t)
		{
			try { return CreateInstance(t); } catch (Exception) { return null; }
		}

		static string FormatFloat(float f)
		{
			if (float.IsNaN(f) || float.IsInfinity(f)) return "0";
			string s = f.ToString("R", Inv);
			return s;
		}

		static string FormatDouble(double f)
		{
			if (double.IsNaN(f) || double.IsInfinity(f)) return "0";
			return f.ToString("R", Inv);
		}
	}

	// ------------------------------------------------------------------------ Instantiate

	internal static class Cloner
	{
		sealed class RefEq : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		internal static Object Instantiate(Object original, Transform parent, bool worldSpace)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp != null) go = comp.m_GameObject;
			if (go == null)
			{
				Dictionary<object, object> amap = new Dictionary<object, object>(new RefEq());
				Object copy = (Object)Serializer.CreateInstance(original.GetType());
				amap[original] = copy;
				CopyFields(original, copy, amap);
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map;
			List<GameObject> roots = CloneHierarchies(new List<GameObject> { go }, out map);
			GameObject root = roots[0];
			root.m_Name = go.m_Name + "(Clone)";
			Vector3 worldPos = go.m_Transform.position;
			Quaternion worldRot = go.m_Transform.rotation;
			if (parent != null)
			{
				root.m_Transform.m_Parent = parent;
				parent.m_Children.Add(root.m_Transform);
				if (worldSpace)
				{
					root.m_Transform.position = worldPos;
					root.m_Transform.rotation = worldRot;
				}
			}
			else if (go.m_Transform.m_Parent != null)
			{
				root.m_Transform.m_LocalPosition = worldPos;
				root.m_Transform.m_LocalRotation = worldRot;
			}
			bool sceneParent = parent == null || parent.m_GameObject.m_InScene;
			if (sceneParent) EnterScene(root, parent == null);
			if (sceneParent && root.activeInHierarchy) Runtime.ActivateHierarchy(root);
			if (comp != null) return (Object)map[comp];
			return root;
		}

		/// <summary>Instantiates scene roots together (references between them are kept), without "(Clone)".</summary>
		internal static List<GameObject> InstantiateScene(List<GameObject> templates)
		{
			Dictionary<object, object> map;
			List<GameObject> roots = CloneHierarchies(templates, out map);
			foreach (GameObject r in roots) EnterScene(r, true);
			foreach (GameObject r in roots)
				if (!r.m_Destroyed && r.activeInHierarchy) Runtime.ActivateHierarchy(r);
			return roots;
		}

		static void EnterScene(GameObject go, bool isRoot)
		{
			go.m_InScene = true;
			Runtime.s_SceneObjects.Add(go);
			if (isRoot) Runtime.s_Roots.Add(go);
			foreach (Transform child in go.m_Transform.m_Children) EnterScene(child.m_GameObject, false);
		}

		static List<GameObject> CloneHierarchies(List<GameObject> originals, out Dictionary<object, object> map)
		{
			map = new Dictionary<object, object>(new RefEq());
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject o in originals) roots.Add(CreateStructure(o, null, map, pairs));
			foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
			return roots;
		}

		static GameObject CreateStructure(GameObject orig, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject copy = new GameObject(orig.m_Name, false);
			copy.m_ActiveSelf = orig.m_ActiveSelf;
			Transform ot = orig.m_Transform;
			if (ot is RectTransform)
			{
				copy.UpgradeToRectTransform();
				RectTransform ort = (RectTransform)ot, crt = (RectTransform)copy.m_Transform;
				crt.m_AnchorMin = ort.m_AnchorMin;
				crt.m_AnchorMax = ort.m_AnchorMax;
				crt.m_Pivot = ort.m_Pivot;
				crt.m_SizeDelta = ort.m_SizeDelta;
			}
			Transform ct = copy.m_Transform;
			ct.m_LocalPosition = ot.m_LocalPosition;
			ct.m_LocalRotation = ot.m_LocalRotation;
			ct.m_LocalScale = ot.m_LocalScale;
			if (parent != null)
			{
				ct.m_Parent = parent;
				parent.m_Children.Add(ct);
			}
			map[orig] = copy;
			map[ot] = ct;
			foreach (Component c in orig.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component cc = (Component)Serializer.CreateInstance(c.GetType());
				cc.m_GameObject = copy;
				copy.m_Components.Add(cc);
				map[c] = cc;
				pairs.Add(new KeyValuePair<Component, Component>(c, cc));
			}
			foreach (Transform child in ot.m_Children) CreateStructure(child.m_GameObject, ct, map, pairs);
			return copy;
		}

		internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			Behaviour sb = src as Behaviour;
			if (sb != null) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
			foreach (FieldInfo f in Serializer.AllFields(src.GetType()))
			{
				bool engine = Serializer.IsEngineType(f.DeclaringType);
				if (!engine && !Serializer.IsSerializedField(f)) continue;
				if ((f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
				if (f.IsInitOnly && !engine) continue;
				f.SetValue(dst, CopyValue(f.GetValue(src), map, engine));
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map, bool engine)
		{
			if (v == null) return null;
			Object o = v as Object;
			if (!ReferenceEquals(o, null))
			{
				object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (t.IsValueType && !t.IsPrimitive && !t.IsEnum && !engine && !Serializer.IsEngineType(t) && Serializer.IsSerializableType(t, false))
			{
				// a serializable struct of the game may hold references into the copied hierarchy
				object box = Activator.CreateInstance(t);
				CopyPlainFields(v, box, map, false);
				return box;
			}
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || v is Delegate || t.IsValueType) return v;
			object done;
			if (map.TryGetValue(v, out done)) return done;
			if (t.IsArray)
			{
				Array a = (Array)v;
				if (a.Rank != 1) return v;
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = copy;
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, engine), i);
				return copy;
			}
			if (Serializer.IsList(t))
			{
				IList src = (IList)v;
				IList copy = (IList)Activator.CreateInstance(t);
				map[v] = copy;
				foreach (object e in src) copy.Add(CopyValue(e, map, engine));
				return copy;
			}
			if (Serializer.IsEngineType(t) || (!engine && Serializer.IsSerializableType(t, false)))
			{
				object copy = Serializer.CreateInstance(t);
				// The copy is stored by identity before its fields are copied. So two fields
				// holding the same plain object end up sharing one copy, and a cycle ends at the
				// copy made earlier. Unity's serializer handles this differently: without
				// [SerializeReference] it writes each field's plain object inline, so shared
				// instances become separate copies after Instantiate.
				map[v] = copy;
				CopyPlainFields(v, copy, map, Serializer.IsEngineType(t));
				return copy;
			}
			return v;
		}

		static void CopyPlainFields(object src, object dst, Dictionary<object, object> map, bool all)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!all && !Serializer.IsSerializedField(f)) continue;
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, all));
				}
			}
		}
	}
}
