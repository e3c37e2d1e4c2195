// Stand-in for UnityEngine's GameObject, Component and Behaviour: components, activation and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool IsAsset;
        internal SceneManagement.Scene SceneOf;
        private bool _activeSelf = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            IsAsset = asset;
            AddComponentInternal(typeof(Transform), false);
            if (!asset)
            {
                SceneOf = SceneManager.GetActiveScene();
                UnityHost.SceneObjects.Add(this);
            }
        }

        public Transform transform
        {
            get { return (Transform)Components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is stored as the layer here, so a value such as 40 goes unnoticed, whereas Unity
        /// reports an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is stored as a tag here, while Unity throws when a tag that is not defined in
        /// its tag list is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (IsAsset || _destroyed)
                {
                    return false;
                }
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (!t.gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public SceneManagement.Scene scene
        {
            get { return transform.root.gameObject.SceneOf; }
        }

        public bool CompareTag(string value)
        {
            return tag == value;
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            List<GameObject> before = SubtreeActive();
            _activeSelf = value;
            UnityHost.ApplyActivation(before, this);
        }

        internal List<GameObject> SubtreeActive()
        {
            return transform.Subtree().Select(t => t.gameObject).Where(g => g.activeInHierarchy).ToList();
        }

        internal void SetActiveSilently(bool value)
        {
            _activeSelf = value;
        }

        internal void SetSceneRecursive(SceneManagement.Scene scene)
        {
            SceneOf = scene;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return AddComponentInternal(componentType, true);
        }

        internal Component AddComponentInternal(Type componentType, bool runLifecycle)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type needed in require.Types.Where(t => t != null && GetComponent(t) == null))
                {
                    AddComponentInternal(needed, runLifecycle);
                }
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            if (component is Transform newTransform && Components.Count > 0)
            {
                if (Components[0].GetType() != typeof(Transform))
                {
                    return Components[0];
                }
                ((Transform)Components[0]).ReplaceWith(newTransform);
                Components[0] = newTransform;
                return newTransform;
            }
            Components.Add(component);
            if (runLifecycle && activeInHierarchy)
            {
                UnityHost.Activate(component);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return Components.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            return Components.Where(c => !c._destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return transform.Subtree()
                .Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.GetComponents<T>())
                .ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null && t.gameObject.activeInHierarchy)
                {
                    return found;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component component in Components.ToArray())
            {
                received |= UnityHost.CallMessage(component, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        /// <summary>
        /// The options argument is ignored and each object on the way up gets DontRequireReceiver,
        /// so nothing is logged when no component receives the message, unlike Unity, where
        /// RequireReceiver reports that case.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// As in SendMessageUpwards, options is ignored here, so a broadcast that no component
        /// receives logs nothing, unlike Unity with RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (Transform t in transform.Subtree().ToArray())
            {
                t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
            }
        }

        public static GameObject Find(string name)
        {
            string[] path = name.TrimStart('/').Split('/');
            foreach (GameObject go in UnityHost.SceneObjects.ToArray())
            {
                if (go.activeInHierarchy && go.name == path[path.Length - 1] && MatchesPath(go.transform, path))
                {
                    return go;
                }
            }
            return null;
        }

        private static bool MatchesPath(Transform t, string[] path)
        {
            for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (t == null || t.name != path[i])
                {
                    return false;
                }
            }
            return true;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindWithTag(tag);
        }

        /// <summary>
        /// Tags are not checked against a list of defined ones. An unknown tag gives an empty array
        /// here, and null from FindWithTag, where Unity throws for a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return UnityHost.SceneObjects.Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        /// <summary>A component's name is its object's, as in Unity.</summary>
        public override string name
        {
            get { return gameObject == null ? base.name : gameObject.name; }
            set
            {
                if (gameObject == null)
                {
                    base.name = value;
                }
                else
                {
                    gameObject.name = value;
                }
            }
        }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public bool CompareTag(string value)
        {
            return gameObject.CompareTag(value);
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            gameObject.SendMessage(methodName, value, options);
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            gameObject.SendMessageUpwards(methodName, value, options);
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            gameObject.BroadcastMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                UnityHost.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        internal void SetEnabledSilently(bool value)
        {
            _enabled = value;
        }
    }
}
