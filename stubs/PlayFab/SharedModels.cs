// Stand-in for the PlayFab SDK's PlayFab.SharedModels base request and result classes.
namespace PlayFab.SharedModels
{
    public class PlayFabRequestCommon
    {
    }

    public class PlayFabResultCommon
    {
        public PlayFabRequestCommon Request;
        public object CustomData;
    }
}
