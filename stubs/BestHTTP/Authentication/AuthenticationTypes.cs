// Stand-in for BestHTTP's AuthenticationTypes (the enum that the vendored src/BestHTTP/Authentication/Credentials.cs names).
namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        Unknown,
        Basic,
        Digest
    }
}
