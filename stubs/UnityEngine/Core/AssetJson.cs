// Part of the Unity stand-in: reads an asset file. A ScriptableObject is {"type": "Full.Name", "fields": {...}}; a piece of
// art (AudioClip, Sprite ...) is {"type": "Full.Name"} and loads as a blank of that type;
// a prefab is {"name", "active", "layer", "tag", "components": [{"type", "enabled", "fields"}], "children": [...]}.
// A field naming an object inside the prefab is {"ref": "Child/Path:TypeName"}, another asset {"asset": "path"}.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class AssetJson
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Load(string file, string path)
        {
            return Load(JObject.Parse(File.ReadAllText(file)), path);
        }

        internal static Object Load(JObject json, string path)
        {
            if (json["components"] != null || json["children"] != null)
            {
                var fieldsToSet = new List<Action>();
                GameObject root = BuildObject(json, null, fieldsToSet);
                root.name = (string)json["name"] ?? Path.GetFileName(path);
                fieldsToSet.ForEach(set => set());
                return root;
            }
            Type type = FindType((string)json["type"]);
            if (Resources.IsArt(type))
            {
                // Art that the repo leaves out: the file names only its type, so a load that asks
                // for no type still gets a blank of the right one.
                var art = (Object)Activator.CreateInstance(type, true);
                art.name = Path.GetFileName(path);
                return art;
            }
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            asset.name = Path.GetFileName(path);
            SetFields(asset, json["fields"] as JObject, null);
            UnityHost.CallMessage(asset, "OnEnable");
            return asset;
        }

        private static GameObject BuildObject(JObject json, Transform parent, List<Action> fieldsToSet)
        {
            var go = new GameObject((string)json["name"] ?? "GameObject", true);
            go.SetActiveSilently((bool?)json["active"] ?? true);
            go.layer = json["layer"] == null ? 0 : json["layer"].Type == JTokenType.String ? LayerMask.NameToLayer((string)json["layer"]) : (int)json["layer"];
            go.tag = (string)json["tag"] ?? "Untagged";
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            if (json["position"] != null)
            {
                go.transform.localPosition = json["position"].ToObject<Vector3>();
            }
            if (json["rotation"] != null)
            {
                go.transform.localEulerAngles = json["rotation"].ToObject<Vector3>();
            }
            foreach (JObject entry in (json["components"] as JArray ?? new JArray()).Cast<JObject>())
            {
                Type type = FindType((string)entry["type"]);
                Component component = go.GetComponent(type) is Transform existing && typeof(Transform).IsAssignableFrom(type)
                    ? existing : go.AddComponentInternal(type, false);
                if (component is Behaviour behaviour && entry["enabled"] != null)
                {
                    behaviour.SetEnabledSilently((bool)entry["enabled"]);
                }
                if (entry["fields"] is JObject fields)
                {
                    fieldsToSet.Add(() => SetFields(component, fields, go.transform.root));
                }
            }
            foreach (JObject child in (json["children"] as JArray ?? new JArray()).Cast<JObject>())
            {
                BuildObject(child, go.transform, fieldsToSet);
            }
            return go;
        }

        internal static Type FindType(string name)
        {
            Type type = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(AssetJson).Assembly).Assemblies.Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
                ?? System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(AssetJson).Assembly).Assemblies.SelectMany(SafeTypes).FirstOrDefault(t => t.Name == name);
            if (type == null)
            {
                throw new InvalidOperationException("Asset type not found: " + name);
            }
            return type;
        }

        private static IEnumerable<Type> SafeTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        internal static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, InstanceFields);
                if (field != null)
                {
                    return field;
                }
            }
            PropertyInfo property = type.GetProperty(name);
            throw new InvalidOperationException("No field " + name + " on " + type.FullName + (property != null ? " (it is a property)" : ""));
        }

        private static void SetFields(object target, JObject fields, Transform root)
        {
            if (fields == null)
            {
                return;
            }
            foreach (JProperty property in fields.Properties())
            {
                FieldInfo field = FindField(target.GetType(), property.Name);
                field.SetValue(target, Convert(property.Value, field.FieldType, root));
            }
        }

        private static object Convert(JToken token, Type type, Transform root)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                // A null field of a Serializable class or a List stays null here; Unity's
                // serializer would give it a fresh instance.
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Reference(token, type, root);
            }
            if (type.IsArray && token is JArray array)
            {
                Type element = type.GetElementType();
                Array result = Array.CreateInstance(element, array.Count);
                for (int i = 0; i < array.Count; i++)
                {
                    result.SetValue(Convert(array[i], element, root), i);
                }
                return result;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && token is JArray list)
            {
                var result = (IList)Activator.CreateInstance(type);
                foreach (JToken item in list)
                {
                    result.Add(Convert(item, type.GetGenericArguments()[0], root));
                }
                return result;
            }
            if (token is JObject obj && type.IsDefined(typeof(SerializableAttribute), false) && !type.IsPrimitive && type.Namespace != "UnityEngine")
            {
                object result = Activator.CreateInstance(type, true);
                SetFields(result, obj, root);
                return result;
            }
            return token.ToObject(type);
        }

        private static Object Reference(JToken token, Type type, Transform root)
        {
            if (token is JObject obj && obj["asset"] != null)
            {
                return Resources.Load((string)obj["asset"], type);
            }
            if (token is JObject reference && reference["ref"] != null && root != null)
            {
                string[] parts = ((string)reference["ref"]).Split(':');
                Transform target = parts[0] == "" || parts[0] == "." ? root : root.Find(parts[0]);
                if (target == null)
                {
                    throw new InvalidOperationException("Prefab " + root.name + " has no child " + parts[0]);
                }
                if (parts.Length > 1)
                {
                    return target.gameObject.GetComponent(FindType(parts[1]));
                }
                return type == typeof(GameObject) || type == typeof(Object) ? target.gameObject : (Object)target.gameObject.GetComponent(type);
            }
            throw new InvalidOperationException("Cannot read an object reference from " + token);
        }
    }
}
