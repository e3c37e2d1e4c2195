using System.IO;

/// <summary>
/// One chat line as it travels: over the API socket as JSON and through Photon as custom type 67.
/// </summary>
public class ChatMessage
{
    /// <summary>
    /// For the JSON mapper, which fills the properties after construction.
    /// </summary>
    public ChatMessage()
    {
    }

    public ChatMessage(string message, string sender, string channel, string playfabId, int photonOwnerId, bool systemMessage, bool isAdmin)
    {
        Message = message;
        Sender = sender;
        Channel = channel;
        PlayfabId = playfabId;
        PhotonOwnerId = photonOwnerId;
        SystemMessage = systemMessage;
        IsAdmin = isAdmin;
    }

    public string Message { get; private set; }

    public string Sender { get; private set; }

    public string Channel { get; private set; }

    public string PlayfabId { get; private set; }

    public int PhotonOwnerId { get; private set; }

    public bool SystemMessage { get; private set; }

    public bool IsAdmin { get; private set; }

    public static byte[] Serialize(object customObject)
    {
        ChatMessage chatMessage = (ChatMessage)customObject;
        using (MemoryStream stream = new MemoryStream())
        {
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(chatMessage.Message ?? string.Empty);
                writer.Write(chatMessage.Sender ?? string.Empty);
                writer.Write(chatMessage.Channel ?? string.Empty);
                writer.Write(chatMessage.PlayfabId ?? string.Empty);
                writer.Write(chatMessage.PhotonOwnerId);
                writer.Write(chatMessage.SystemMessage);
                writer.Write(chatMessage.IsAdmin);
            }
            return stream.ToArray();
        }
    }

    public static object Deserialize(byte[] data)
    {
        using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
        {
            return new ChatMessage(reader.ReadString(), reader.ReadString(), reader.ReadString(), reader.ReadString(),
                reader.ReadInt32(), reader.ReadBoolean(), reader.ReadBoolean());
        }
    }
}
