// Stand-in for Photon PUN's PhotonView, PunRPC, IPunObservable, PhotonStream and PhotonMessageInfo.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
    [SerializeField]
    private int viewIdField;
    public int ownerId;
    public int instantiationId;
    public List<Component> ObservedComponents = new List<Component>();
    private object[] _instantiationData;

    /// <summary>Setting it registers the view for RPCs; the owner is viewID / 1000 (0 for a scene view).</summary>
    public int viewID
    {
        get { return viewIdField; }
        set
        {
            // Unlike PUN, whose setter registers only an awakened view whose id was still 0, this
            // stub drops the old registration on every set and registers again under any non-zero
            // id, even before Awake has run.
            PhotonNetwork.UnregisterView(this);
            ownerId = value / PhotonNetwork.MAX_VIEW_IDS;
            viewIdField = value;
            if (value != 0)
            {
                PhotonNetwork.RegisterView(this);
            }
        }
    }

    public PhotonPlayer owner
    {
        get { return PhotonPlayer.Find(ownerId); }
    }

    /// <summary>Owned by the local player, or a view whose owner is absent (a scene view) on the master client.</summary>
    public bool isMine
    {
        get
        {
            bool ownerActive = ownerId != 0 && PhotonPlayer.Find(ownerId) != null;
            return ownerId == PhotonNetwork.player.ID || (!ownerActive && PhotonNetwork.isMasterClient);
        }
    }

    /// <summary>The data passed to PhotonNetwork.Instantiate for this object.</summary>
    public object[] instantiationData
    {
        get { return _instantiationData ?? PhotonNetwork.InstantiationDataFor(instantiationId); }
        set { _instantiationData = value; }
    }

    /// <summary>Sets the ids without registering (PhotonNetwork.Instantiate primes the prefab's views with them before cloning).</summary>
    internal void Prime(int id, int owner, int instantiation)
    {
        viewIdField = id;
        ownerId = owner;
        instantiationId = instantiation;
    }

    public static PhotonView Find(int viewID)
    {
        return PhotonNetwork.FindView(viewID);
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, target, null, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, null, targetPlayer, parameters);
    }

    private void Awake()
    {
        if (viewIdField != 0)
        {
            PhotonNetwork.RegisterView(this);
        }
    }

    private void OnDestroy()
    {
        PhotonNetwork.UnregisterView(this);
    }

    public override string ToString()
    {
        return string.Format("View ({0}){1} on {2}", viewIdField, ownerId == 0 ? " scene" : "", gameObject != null ? gameObject.name : "null");
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public class PhotonStream
{
    private readonly List<object> _data;
    private int _read;

    public PhotonStream(bool write, object[] incomingData)
    {
        isWriting = write;
        _data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting { get; private set; }

    public int Count
    {
        get { return _data.Count; }
    }

    public void SendNext(object obj)
    {
        if (!isWriting)
        {
            Debug.LogError("Error: you cannot write/send to this stream as it's not writing!");
            return;
        }
        _data.Add(obj);
    }

    public object ReceiveNext()
    {
        if (isWriting)
        {
            Debug.LogError("Error: you cannot read this stream for data as it's writing.");
            return null;
        }
        return _data[_read++];
    }

    internal object[] ToArray()
    {
        return _data.ToArray();
    }
}

public struct PhotonMessageInfo
{
    private readonly double _timestamp;
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;

    internal PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
    {
        sender = player;
        _timestamp = timestamp;
        photonView = view;
    }

    public double timestamp
    {
        get { return _timestamp; }
    }
}
