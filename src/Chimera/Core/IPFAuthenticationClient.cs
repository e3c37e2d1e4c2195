namespace Chimera.Core
{
    /// <summary>
    /// The PlayFab client that an authentication source signs in, links or unlinks through.
    /// </summary>
    public interface IPFAuthenticationClient
    {
    }
}
