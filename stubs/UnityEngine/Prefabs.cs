// Stand-in for Unity's prefabs, serializer and Resources: a prefab loaded by name is an object carrying the
// MonoBehaviour of that name, with what the serializer would have filled (each public or [SerializeField]
// field of an engine-object type gets a child object carrying that component, each list an empty list, each
// serializable class a new instance), and the values of its data file where one ships. Instantiate copies a
// tree with its serialized fields, references inside the tree pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Prefabs
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();
        /// <summary>Folders searched for a prefab's data file (Name.json) and for text assets: by default the
        /// Resources folder beside the program, where the game's build copies its data.</summary>
        public static readonly List<string> dataFolders = new List<string> { Path.Combine(AppContext.BaseDirectory, "Resources") };


        /// <summary>The MonoBehaviour type of that name in the loaded assemblies, the game's before the stand-ins'.</summary>
        public static Type FindType(string name)
        {
            lock (types)
            {
                if (types.TryGetValue(name, out Type t)) return t;
                Assembly own = typeof(Prefabs).Assembly;
                t = AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a == own ? 1 : 0)
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                    .FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x) && !x.IsAbstract);
                types[name] = t;
                return t;
            }
        }

        /// <summary>The prefab of that path: null when no component of its name exists and no data file ships; a data file
        /// may name the component its prefab carries ("component"), a variant of that component's prefab.</summary>
        public static GameObject Load(string path)
        {
            string name = path.Replace('\\', '/').Split('/').Last();
            if (cache.TryGetValue(path, out GameObject cached) && cached) return cached;
            string data = FindFile(name + ".json");
            JObject json = data != null ? JObject.Parse(File.ReadAllText(data)) : null;
            // A prefab variant: a data file of another name giving the component it carries ("component").
            Type t = FindType(name) ?? (json?["component"] != null ? FindType((string)json["component"]) : null);
            if (t == null && data == null) return null;
            var go = new GameObject(name, true);
            if (t != null)
            {
                Component c = go.AddComponent(t);
                Fill(c, 0, new HashSet<Type> { t });
            }
            if (json != null) Apply(go, json);
            cache[path] = go;
            return go;
        }

        public static string FindFile(string file)
        {
            foreach (string folder in dataFolders)
            {
                string p = Path.Combine(folder, file);
                if (File.Exists(p)) return p;
            }
            return null;
        }

        static IEnumerable<FieldInfo> Serialized(Type type, bool all)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || f.FieldType.IsPointer) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (all || f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) yield return f;
                }
        }

        static bool IsStandIn(Type t) { return t.Assembly == typeof(Prefabs).Assembly; }

        static void Fill(object target, int depth, HashSet<Type> ancestors)
        {
            GameObject owner = (target as Component)?.gameObject;
            foreach (FieldInfo f in Serialized(target.GetType(), false))
            {
                Type ft = f.FieldType;
                object current = f.GetValue(target);
                if (current != null && !(current is Object o && !o)) continue;
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    if (owner == null || depth > 4 || f.GetCustomAttribute<HideInInspector>() != null) continue;
                    f.SetValue(target, Ancestor(owner, ft) ?? MakeObject(ft, f.Name, owner, depth, ancestors));
                }
                else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
                else if (ft.IsClass && ft != typeof(string) && (ft.IsSerializable || IsStandIn(ft)) && ft.GetConstructor(Type.EmptyTypes) != null && depth < 6 && !ancestors.Contains(ft))
                {
                    object v = Activator.CreateInstance(ft);
                    f.SetValue(target, v);
                    ancestors.Add(ft);
                    Fill(v, depth + 1, ancestors);
                    ancestors.Remove(ft);
                }
            }
        }

        /// <summary>A game component of that type above the object: a child's reference to the screen that holds it.</summary>
        static Component Ancestor(GameObject owner, Type ft)
        {
            if (!typeof(Component).IsAssignableFrom(ft) || IsStandIn(ft)) return null;
            for (Transform t = owner.transform.parentValue; t != null; t = t.parentValue)
            {
                Component c = t.gameObjectValue.GetComponent(ft);
                if (c != null) return c;
            }
            return null;
        }

        static Object MakeObject(Type ft, string name, GameObject owner, int depth, HashSet<Type> ancestors)
        {
            if (ft == typeof(GameObject) || ft == typeof(Transform) || ft == typeof(RectTransform) || ft == typeof(Object))
            {
                var child = new GameObject(name, true);
                child.transform.SetParent(owner.transform, false);
                return ft == typeof(GameObject) || ft == typeof(Object) ? child : (Object)child.transform;
            }
            if (typeof(Component).IsAssignableFrom(ft))
            {
                Type concrete = ft.IsAbstract ? ConcreteOf(ft) : ft;
                if (concrete == null) return null;
                var child = new GameObject(name, true);
                child.transform.SetParent(owner.transform, false);
                Component c = child.AddComponent(concrete);
                if (!ancestors.Contains(concrete))
                {
                    ancestors.Add(concrete);
                    Fill(c, depth + 1, ancestors);
                    ancestors.Remove(concrete);
                }
                return c;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(ft)) return ft.IsAbstract ? null : ScriptableObject.CreateInstance(ft);
            if (!ft.IsAbstract && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var o = (Object)Activator.CreateInstance(ft, true);
                o.name = name;
                return o;
            }
            return null;
        }

        static Type ConcreteOf(Type abstractType)
        {
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                .FirstOrDefault(x => abstractType.IsAssignableFrom(x) && !x.IsAbstract);
        }

        /// <summary>Applies a prefab data file: field name to value; an array of engine objects given as a count
        /// gets that many new elements, filled as any child, and given as a list of objects one such element for
        /// each, with the fields that object sets; a nested object sets the fields of the object the field holds, a name
        /// sets a prefab or asset of that name, "activeSelf" whether the object starts active, and null empties a field (the child it held goes).</summary>
        public static void Apply(object target, JObject data)
        {
            if (target is GameObject go)
            {
                if (data["activeSelf"] != null) go.activeSelfValue = data["activeSelf"].ToObject<bool>();
                foreach (Component c in go.components) if (c is MonoBehaviour) Apply(c, data);
                return;
            }
            foreach (var p in data.Properties())
            {
                if (p.Name == "activeSelf" && target is Component holder)
                {
                    holder.gameObject.activeSelfValue = p.Value.ToObject<bool>();
                    continue;
                }
                FieldInfo f = null;
                for (Type t = target.GetType(); t != null && f == null; t = t.BaseType)
                    f = t.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null) continue;
                Type ft = f.FieldType;
                Type elem = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
                JArray items = p.Value as JArray;
                if (elem != null && typeof(Object).IsAssignableFrom(elem)
                    && (p.Value.Type == JTokenType.Integer || items != null && items.Count > 0 && items.All(x => x is JObject) && (typeof(Component).IsAssignableFrom(elem) || elem == typeof(GameObject))))
                {
                    int n = items != null ? items.Count : p.Value.ToObject<int>();
                    GameObject owner = (target as Component)?.gameObject;
                    IList list = ft.IsArray ? Array.CreateInstance(elem, n) : (IList)Activator.CreateInstance(ft);
                    for (int i = 0; i < n; i++)
                    {
                        Object o = owner != null ? MakeObject(elem, p.Name + i, owner, 0, new HashSet<Type>()) : null;
                        if (o != null && items != null) Apply(o, (JObject)items[i]);
                        if (ft.IsArray) list[i] = o; else list.Add(o);
                    }
                    f.SetValue(target, list);
                }
                else if (typeof(Object).IsAssignableFrom(ft) && p.Value.Type == JTokenType.String)
                    f.SetValue(target, Resources.Load(p.Value.ToObject<string>(), ft));
                else if (p.Value is JObject jo && (typeof(Object).IsAssignableFrom(ft) || !ft.IsValueType))
                {
                    object v = f.GetValue(target);
                    if (v != null) Apply(v, jo); else f.SetValue(target, jo.ToObject(ft));
                }
                else
                {
                    // a field the data empties holds no child of its own
                    if (p.Value.Type == JTokenType.Null && f.GetValue(target) is Component held && target is Component owner
                        && held.transform.parentValue == owner.transform)
                    {
                        owner.transform.children.Remove(held.transform);
                        held.transform.parentValue = null;
                    }
                    f.SetValue(target, p.Value.ToObject(ft));
                }
            }
        }

        internal static void AddRequired(GameObject go, Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes<RequireComponent>(true))
                foreach (Type t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && go.GetComponent(t) == null) go.AddComponent(t);
        }

        internal static void SetAsset(GameObject root, bool asset)
        {
            var all = new List<GameObject>();
            PlayerLoop.Subtree(root, all);
            foreach (GameObject g in all)
            {
                if (g.isAsset == asset) continue;
                g.isAsset = asset;
                if (asset) PlayerLoop.Unregister(g); else PlayerLoop.Register(g);
            }
            if (!asset) Messages.ActiveChanged(root);
        }

        // ---- Instantiate ----

        internal static GameObject CloneGameObject(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component oc && !(oc is Transform)) CopyFields(oc, pair.Value, map, IsStandIn(oc.GetType()));
            if (parent != null)
            {
                copy.transform.parentValue = parent;
                parent.children.Add(copy.transform);
                // A row made under a screen refers to the screen that holds it, as an item kept in the screen's prefab does.
                var made = new HashSet<Object>(map.Values);
                foreach (Object o in made)
                    if (o is Component nc && !IsStandIn(nc.GetType()))
                        foreach (FieldInfo f in Serialized(nc.GetType(), false))
                            if (f.GetValue(nc) is Component held && made.Contains(held) && Ancestor(copy, f.FieldType) is Component above)
                            {
                                f.SetValue(nc, above);
                                // The copy of the screen that the prefab held in that field is taken out of the row.
                                Transform t = held.transform;
                                if (t.gameObjectValue != copy && t.parentValue != null) { t.parentValue.children.Remove(t); t.parentValue = null; }
                            }
            }
            SetAsset(copy, parent != null ? parent.gameObjectValue.isAsset : false);
            return copy;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true) { tag = src.tag, layer = src.layer };
            go.activeSelfValue = src.activeSelfValue;
            map[src] = go;
            var st = (RectTransform)src.transform;
            var dt = (RectTransform)go.transform;
            map[st] = dt;
            dt.localPosition = st.localPosition; dt.localScale = st.localScale; dt.localRotation = st.localRotation;
            dt.sizeDelta = st.sizeDelta; dt.anchorMin = st.anchorMin; dt.anchorMax = st.anchorMax; dt.pivot = st.pivot;
            dt.offsetMin = st.offsetMin; dt.offsetMax = st.offsetMax;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObjectValue = go;
                if (c is Behaviour b) ((Behaviour)nc).enabledValue = b.enabledValue;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CopyTree(child.gameObjectValue, map);
                cc.transform.parentValue = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, bool all)
        {
            foreach (FieldInfo f in Serialized(src.GetType(), all))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return v;
                case Delegate _: return null;
            }
            Type t = v.GetType();
            if (t.IsValueType) return v;
            if (depth > 8) return v;
            if (v is Array arr)
            {
                Array na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) if (!(e is Delegate)) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (t.IsSerializable || IsStandIn(t))
            {
                if (v is IEnumerable && !IsStandIn(t)) return v;
                object n = RuntimeHelpers.GetUninitializedObject(t);
                for (Type x = t; x != null && x != typeof(object); x = x.BaseType)
                    foreach (FieldInfo f in x.GetFields(Fields))
                        if (!f.IsStatic) f.SetValue(n, typeof(Delegate).IsAssignableFrom(f.FieldType) ? null : CopyValue(f.GetValue(v), map, depth + 1));
                return n;
            }
            return v;
        }

        internal static object ShallowCopy(object o)
        {
            return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
        }
    }


    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(GameObject)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = Prefabs.Load(path);
                if (go == null || type == typeof(GameObject)) return go;
                return go.GetComponent(type);
            }
            string name = path.Replace('\\', '/').Split('/').Last();
            if (type == typeof(TextAsset))
            {
                string file = Prefabs.FindFile(path) ?? Prefabs.FindFile(path + ".txt") ?? Prefabs.FindFile(path + ".json");
                return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = name };
            }
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var o = (Object)Activator.CreateInstance(type, true);
                o.name = name;
                string data = Prefabs.FindFile(name + ".json");
                if (data != null) Prefabs.Apply(o, JObject.Parse(File.ReadAllText(data)));
                return o;
            }
            return null;
        }
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest { asset = Load<T>(path) }; }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset;
    }
}
