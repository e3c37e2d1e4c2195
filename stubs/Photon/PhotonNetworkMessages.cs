// Stand-in for Photon PUN's PhotonNetwork, second part: view ids, RPCs, callbacks by name, networked instantiation and the serialize pass.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class PhotonNetwork
{
    /// <summary>
    /// Dispatches Photon-style traffic inside one process. Views are kept by id. RPC checks the
    /// connection, room, view id and target, records online sends with PhotonServer, and runs the
    /// call here only when this client is a receiver; AllViaServer waits for a later frame and is
    /// dropped if the room changed. ExecuteRpc and SendCallback look up methods through the cached
    /// Methods, match arguments with Bind and Fits, and start any coroutine a call returns. Spawn
    /// primes the prefab's views with the new ids, clones it, restores the prefab, then registers
    /// the clone's views. RunViewUpdate stores the written state with PhotonServer instead of
    /// sending it.
    /// </summary>
    private static readonly Dictionary<(Type, string, bool), MethodInfo[]> s_methods = new Dictionary<(Type, string, bool), MethodInfo[]>();

    internal static void RegisterView(PhotonView view)
    {
        PhotonView existing;
        if (s_views.TryGetValue(view.viewID, out existing) && existing != null && !ReferenceEquals(existing, view))
        {
            Debug.LogError("PhotonView ID duplicate found: " + view.viewID + ". New: " + view + " old: " + existing + ". Maybe one wasn't destroyed on scene load?!");
        }
        s_views[view.viewID] = view;
    }

    internal static void UnregisterView(PhotonView view)
    {
        PhotonView existing;
        if (s_views.TryGetValue(view.viewID, out existing) && ReferenceEquals(existing, view))
        {
            s_views.Remove(view.viewID);
        }
    }

    internal static PhotonView FindView(int viewId)
    {
        PhotonView view;
        return s_views.TryGetValue(viewId, out view) && view != null ? view : null;
    }

    internal static object[] InstantiationDataFor(int instantiationId)
    {
        NetworkObject created;
        return instantiationId > 0 && s_instantiated.TryGetValue(instantiationId, out created) ? created.Data : null;
    }

    /// <summary>Sends a callback by name to every active MonoBehaviour, as PUN does; a method without parameters is called too, one taking object[] gets all the arguments.</summary>
    internal static void SendCallback(string methodName, params object[] args)
    {
        foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            if (behaviour == null)
            {
                continue;
            }
            foreach (MethodInfo method in Methods(behaviour.GetType(), methodName, false))
            {
                object[] call;
                if (Bind(method, args, null, out call))
                {
                    Invoke(behaviour, method, call);
                    break;
                }
            }
        }
    }

    internal static void RPC(PhotonView view, string methodName, PhotonTargets? target, PhotonPlayer targetPlayer, object[] parameters)
    {
        object[] args = parameters ?? new object[0];
        if (!connected)
        {
            Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!");
            return;
        }
        if (s_room == null)
        {
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
            return;
        }
        if (view.viewID < 1)
        {
            Debug.LogError("Illegal view ID:" + view.viewID + " method: " + methodName + " GO:" + view.gameObject.name);
            return;
        }
        if (target == null && targetPlayer == null)
        {
            Debug.LogError("RPC can't be sent to target PhotonPlayer being null! Did not send \"" + methodName + "\" call.");
            return;
        }
        int viewId = view.viewID;
        if (!s_offline)
        {
            PhotonServer.Record(new PhotonServer.SentMessage("RPC", viewId, methodName, target, targetPlayer, args));
        }
        if (targetPlayer != null)
        {
            if (targetPlayer.ID == s_player.ID)
            {
                ExecuteRpc(viewId, methodName, args, s_player);
            }
            return;
        }
        switch (target.Value)
        {
            case PhotonTargets.All:
                ExecuteRpc(viewId, methodName, args, s_player);
                break;
            case PhotonTargets.MasterClient:
                if (isMasterClient)
                {
                    ExecuteRpc(viewId, methodName, args, s_player);
                }
                break;
            case PhotonTargets.AllViaServer:
                if (s_offline)
                {
                    ExecuteRpc(viewId, methodName, args, s_player);
                }
                else
                {
                    Room sentIn = s_room;
                    PhotonServer.Post(() =>
                    {
                        if (s_room == sentIn)
                        {
                            ExecuteRpc(viewId, methodName, args, s_player);
                        }
                    });
                }
                break;
        }
    }

    /// <summary>Calls every [PunRPC] method of that name whose parameters fit, on the components of the view's GameObject.</summary>
    internal static void ExecuteRpc(int viewId, string methodName, object[] args, PhotonPlayer sender)
    {
        PhotonView view = FindView(viewId);
        if (view == null)
        {
            Debug.LogWarning("Received RPC \"" + methodName + "\" for viewID " + viewId + " but this PhotonView does not exist!");
            return;
        }
        var info = new PhotonMessageInfo(sender, time, view);
        int found = 0;
        foreach (MonoBehaviour behaviour in view.GetComponents<MonoBehaviour>())
        {
            foreach (MethodInfo method in Methods(behaviour.GetType(), methodName, true))
            {
                object[] call;
                if (Bind(method, args, info, out call))
                {
                    found++;
                    Invoke(behaviour, method, call);
                }
            }
        }
        if (found == 0)
        {
            Debug.LogError("PhotonView with ID " + viewId + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: "
                + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)));
        }
    }

    /// <summary>Methods of that name from the type up to MonoBehaviour, an override counted once.</summary>
    private static MethodInfo[] Methods(Type type, string name, bool rpcOnly)
    {
        MethodInfo[] found;
        if (!s_methods.TryGetValue((type, name, rpcOnly), out found))
        {
            var list = new List<MethodInfo>();
            var seen = new HashSet<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && seen.Add(m.GetBaseDefinition())
                        && (!rpcOnly || Attribute.IsDefined(m, typeof(PunRPC), true)))
                    {
                        list.Add(m);
                    }
                }
            }
            found = list.ToArray();
            s_methods[(type, name, rpcOnly)] = found;
        }
        return found;
    }

    /// <summary>Fits the arguments to the method: an RPC may end with a PhotonMessageInfo, enums travel as their numbers.</summary>
    private static bool Bind(MethodInfo method, object[] args, PhotonMessageInfo? info, out object[] call)
    {
        ParameterInfo[] parameters = method.GetParameters();
        call = null;
        if (info == null && parameters.Length == 0)
        {
            return true;
        }
        bool withInfo = info != null && parameters.Length > 0 && parameters[parameters.Length - 1].ParameterType == typeof(PhotonMessageInfo);
        int count = withInfo ? parameters.Length - 1 : parameters.Length;
        if (count == args.Length)
        {
            call = new object[parameters.Length];
            for (int i = 0; i < count; i++)
            {
                if (!Fits(args[i], parameters[i].ParameterType, out call[i]))
                {
                    call = null;
                    break;
                }
            }
            if (call != null)
            {
                if (withInfo)
                {
                    call[count] = info.Value;
                }
                return true;
            }
        }
        if (info == null && parameters.Length == 1 && parameters[0].ParameterType == typeof(object[]))
        {
            call = new object[] { args };
            return true;
        }
        return false;
    }

    private static bool Fits(object value, Type type, out object converted)
    {
        converted = value;
        if (value == null)
        {
            return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
        }
        if (type.IsInstanceOfType(value))
        {
            return true;
        }
        if (type.IsEnum && value.GetType() == Enum.GetUnderlyingType(type))
        {
            converted = Enum.ToObject(type, value);
            return true;
        }
        return false;
    }

    private static void Invoke(MonoBehaviour target, MethodInfo method, object[] call)
    {
        try
        {
            var routine = method.Invoke(target, call) as IEnumerator;
            if (routine != null && target.gameObject.activeInHierarchy)
            {
                target.StartCoroutine(routine);
            }
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
    }

    private static int CountViews(string prefabName)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("PhotonNetwork error: Could not Instantiate the prefab [" + prefabName + "]. Please verify you have this gameobject in a Resources folder.");
            return -1;
        }
        int count = prefab.GetComponentsInChildren<PhotonView>(true).Length;
        if (count == 0)
        {
            Debug.LogError("PhotonNetwork.Instantiate() can only instantiate objects with a PhotonView component. This prefab does not have one: " + prefabName);
        }
        return count;
    }

    internal static NetworkObject NewNetworkObject(Room target, int ownerId, string prefabName, Vector3 position, Quaternion rotation, int viewCount, object[] data)
    {
        int[] ids = target.AllocateViewIds(ownerId, viewCount);
        return new NetworkObject
        {
            OwnerId = ownerId,
            InstantiationId = ids[0],
            PrefabName = prefabName,
            Position = position,
            Rotation = rotation,
            ViewIds = ids,
            Data = data
        };
    }

    internal static int CountViewsOrThrow(string prefabName)
    {
        int count = CountViews(prefabName);
        if (count <= 0)
        {
            throw new ArgumentException("No prefab with a PhotonView at Resources/" + prefabName);
        }
        return count;
    }

    /// <summary>Makes the object here: the prefab's views get the ids before the clone wakes (as PUN primes them), then OnPhotonInstantiate.</summary>
    internal static GameObject Spawn(NetworkObject created)
    {
        GameObject prefab = Resources.Load<GameObject>(created.PrefabName);
        PhotonView[] prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
        int[][] saved = prefabViews.Select(v => new[] { v.viewID, v.ownerId, v.instantiationId }).ToArray();
        s_instantiated[created.InstantiationId] = created;
        GameObject go;
        try
        {
            for (int i = 0; i < prefabViews.Length; i++)
            {
                prefabViews[i].Prime(created.ViewIds[i], created.OwnerId, created.InstantiationId);
            }
            go = UnityEngine.Object.Instantiate(prefab, created.Position, created.Rotation);
        }
        finally
        {
            for (int i = 0; i < prefabViews.Length; i++)
            {
                prefabViews[i].Prime(saved[i][0], saved[i][1], saved[i][2]);
            }
        }
        created.GameObject = go;
        PhotonView[] views = go.GetComponentsInChildren<PhotonView>(true);
        for (int i = 0; i < views.Length; i++)
        {
            RegisterView(views[i]);
            List<Component> observed = prefabViews[i].ObservedComponents.Select(c => MapIntoClone(c, prefab.transform, go.transform))
                .Where(c => c != null && !views[i].ObservedComponents.Contains(c)).ToList();
            views[i].ObservedComponents.InsertRange(0, observed);
        }
        go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(PhotonPlayer.Find(created.OwnerId), time, views[0]), SendMessageOptions.DontRequireReceiver);
        return go;
    }

    /// <summary>The clone's counterpart of a prefab component, found by child indices and component index.</summary>
    private static Component MapIntoClone(Component original, Transform prefabRoot, Transform cloneRoot)
    {
        if (original == null)
        {
            return null;
        }
        var path = new List<int>();
        for (Transform t = original.transform; t != prefabRoot; t = t.parent)
        {
            if (t == null)
            {
                return null;
            }
            path.Insert(0, t.GetSiblingIndex());
        }
        Transform target = cloneRoot;
        foreach (int index in path)
        {
            target = target.GetChild(index);
        }
        int componentIndex = Array.IndexOf(original.GetComponents<Component>(), original);
        Component[] components = target.GetComponents<Component>();
        return componentIndex >= 0 && componentIndex < components.Length ? components[componentIndex] : null;
    }

    internal static void ReadViewUpdate(int viewId, object[] data, PhotonPlayer sender)
    {
        PhotonView view = FindView(viewId);
        if (view == null)
        {
            Debug.LogWarning("Received OnSerialization for view ID " + viewId + ". We have no such PhotonView!");
            return;
        }
        var stream = new PhotonStream(false, data);
        var info = new PhotonMessageInfo(sender, time, view);
        foreach (IPunObservable observed in view.ObservedComponents.ToArray().Where(c => c != null).OfType<IPunObservable>())
        {
            try
            {
                observed.OnPhotonSerializeView(stream, info);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>The write half of PUN's view update: owned views with observed components write their state, which the server keeps.</summary>
    internal static void RunViewUpdate()
    {
        if (s_offline || !inRoom || s_room.PlayerCount <= 1)
        {
            return;
        }
        foreach (PhotonView view in s_views.Values.ToArray())
        {
            if (view == null || !view.gameObject.activeInHierarchy || !view.isMine)
            {
                continue;
            }
            var stream = new PhotonStream(true, null);
            var info = new PhotonMessageInfo(s_player, time, view);
            foreach (IPunObservable observed in view.ObservedComponents.ToArray().Where(c => c != null).OfType<IPunObservable>())
            {
                try
                {
                    observed.OnPhotonSerializeView(stream, info);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            if (stream.Count > 0)
            {
                PhotonServer.StoreSerialized(view.viewID, stream.ToArray());
            }
        }
    }
}
