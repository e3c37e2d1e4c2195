// Part of the Unity stand-in: Object.Instantiate. Clones a GameObject tree with its components' serialized
// fields; references inside the cloned tree point at the clones, references outside it are kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldPositionStays)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var map = new Dictionary<Object, Object>();
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                copy.name = original.name + "(Clone)";
                CopyFields(original, copy, map);
                return copy;
            }
            var clones = new Dictionary<Object, Object>();
            GameObject root = CloneTree(source, clones);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in clones.ToArray())
            {
                if (pair.Key is Component component)
                {
                    CopyFields(component, pair.Value, clones);
                }
            }
            if (parent != null)
            {
                root.transform.SetParent(parent, worldPositionStays);
            }
            if (position.HasValue)
            {
                root.transform.position = position.Value;
                root.transform.rotation = rotation.Value;
            }
            Scene scene = parent != null ? parent.gameObject.scene : SceneManager.GetActiveScene();
            foreach (GameObject go in clones.Values.OfType<GameObject>())
            {
                go.IsAsset = false;
                go.SceneOf = scene;
                UnityHost.SceneObjects.Add(go);
            }
            UnityHost.ApplyActivation(new List<GameObject>(), root);
            return clones[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> clones)
        {
            var go = new GameObject(source.name, true);
            go.SetActiveSilently(source.activeSelf);
            go.layer = source.layer;
            go.tag = source.tag;
            clones[source] = go;
            foreach (Component component in source.Components.Where(c => !c._destroyed))
            {
                Component copy = go.AddComponentInternal(component.GetType(), false);
                if (copy is Behaviour behaviour)
                {
                    behaviour.SetEnabledSilently(((Behaviour)component).enabled);
                }
                clones[component] = copy;
            }
            foreach (Transform child in source.transform.Cast<Transform>())
            {
                GameObject childClone = CloneTree(child.gameObject, clones);
                childClone.transform.SetParent(go.transform, false);
            }
            return go;
        }

        private static bool IsEngineBookkeeping(Type declaring)
        {
            return declaring == typeof(Object) || declaring == typeof(Component) || declaring == typeof(Behaviour)
                || declaring == typeof(MonoBehaviour) || declaring == typeof(GameObject);
        }

        private static bool IsStandIn(Type type)
        {
            return type.Assembly == typeof(Object).Assembly;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> clones)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (IsEngineBookkeeping(t))
                {
                    continue;
                }
                foreach (FieldInfo field in t.GetFields(InstanceFields))
                {
                    if ((field.IsInitOnly && !IsStandIn(t)) || typeof(Transform).IsAssignableFrom(field.FieldType) && t == typeof(Transform))
                    {
                        continue;
                    }
                    if (IsStandIn(t))
                    {
                        object value = field.GetValue(from);
                        if (field.FieldType.IsValueType || value is string || value is Object || value is Array)
                        {
                            field.SetValue(to, Copy(value, field.FieldType, clones));
                        }
                    }
                    else if (IsSerialized(field))
                    {
                        field.SetValue(to, Copy(field.GetValue(from), field.FieldType, clones));
                    }
                }
            }
        }

        internal static bool IsSerialized(FieldInfo field)
        {
            return !field.IsStatic && !field.IsDefined(typeof(NonSerializedAttribute), false) && (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                && !typeof(Delegate).IsAssignableFrom(field.FieldType);
        }

        private static object Copy(object value, Type type, Dictionary<Object, Object> clones)
        {
            // A null field of a [Serializable] class type stays null in the clone here, whereas
            // Unity's serializer gives the clone a new default instance of that class.
            if (value == null || value is string || type.IsPrimitive || type.IsEnum)
            {
                return value;
            }
            if (value is Object obj)
            {
                return clones.TryGetValue(obj, out Object clone) ? clone : obj;
            }
            if (value is Array array)
            {
                Type element = array.GetType().GetElementType();
                Array result = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    result.SetValue(Copy(array.GetValue(i), element, clones), i);
                }
                return result;
            }
            Type valueType = value.GetType();
            if (valueType.IsGenericType && valueType.GetGenericTypeDefinition() == typeof(List<>))
            {
                var result = (IList)Activator.CreateInstance(valueType);
                foreach (object item in (IList)value)
                {
                    result.Add(Copy(item, valueType.GetGenericArguments()[0], clones));
                }
                return result;
            }
            if (valueType.IsDefined(typeof(SerializableAttribute), false) && !IsStandIn(valueType) && !valueType.IsValueType)
            {
                object result = Activator.CreateInstance(valueType, true);
                CopyFields(value, result, clones);
                return result;
            }
            // A serialized field of a type that Unity does not serialize, such as a Dictionary, is
            // handed over as the same reference here, so original and clone share it. Unity
            // instead leaves such a field at the value the new instance was constructed with.
            return value;
        }
    }
}
