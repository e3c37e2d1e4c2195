// Stand-in for Photon PUN's PhotonPlayer (the local player, or one the stand-in's server holds in a room).
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    private string _nickName;

    internal PhotonPlayer(int id, string nickName, bool isLocal)
    {
        ID = id;
        _nickName = nickName ?? "";
        IsLocal = isLocal;
    }

    public int ID { get; internal set; }

    public string NickName
    {
        get { return _nickName; }
        set { _nickName = value ?? ""; }
    }

    public bool IsLocal { get; private set; }

    /// <summary>The user id the player authenticated with (the local one's AuthValues.UserId).</summary>
    public string UserId { get; internal set; }

    public bool IsMasterClient
    {
        get
        {
            Room room = IsLocal ? PhotonNetwork.room : ServerRoom;
            return room != null ? room.MasterClientId == ID : IsLocal && PhotonNetwork.offlineMode;
        }
    }

    public Hashtable CustomProperties { get; private set; } = new Hashtable();

    /// <summary>The room a server-side player is in (the local player's is PhotonNetwork.room).</summary>
    internal Room ServerRoom { get; set; }

    /// <summary>Merges the properties (a null value removes its key) and raises OnPhotonPlayerPropertiesChanged at once, as PUN does.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        Hashtable changes = Hashtable.StringKeys(propertiesToSet);
        CustomProperties.MergeChanges(changes);
        PhotonNetwork.SendCallback("OnPhotonPlayerPropertiesChanged", this, changes);
    }

    public static PhotonPlayer Find(int ID)
    {
        Room room = PhotonNetwork.room;
        if (room != null)
        {
            return room.FindPlayer(ID);
        }
        return PhotonNetwork.player.ID == ID ? PhotonNetwork.player : null;
    }

    public override bool Equals(object obj)
    {
        var other = obj as PhotonPlayer;
        return other != null && other.ID == ID;
    }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return string.Format("#{0:00} '{1}'", ID, NickName);
    }
}
