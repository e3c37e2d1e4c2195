// Stand-in for the PlayFab SDK's PlayFabSettings (the title id the client sends with each login).
namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }
}
