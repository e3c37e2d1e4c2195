/// <summary>
/// Fetches a remote file by id; the implementation hands the result to the callbacks it was made with.
/// </summary>
public interface INetworkRemoteFileProxy
{
    void FetchFile(string fileId);
}
