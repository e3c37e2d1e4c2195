// Stand-in for UnityEngine's Social API (UnityEngine.SocialPlatforms): on a desktop player the active platform is
// Unity's Local one, whose user authenticates at once as the placeholder user "1000" (no Game Center or Google Play).
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    public class Local : ISocialPlatform
    {
        private readonly LocalUser _localUser = new LocalUser();

        public ILocalUser localUser
        {
            get { return _localUser; }
        }

        private class LocalUser : ILocalUser
        {
            public string userName { get; private set; }
            public string id { get; private set; } = "0";
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                id = "1000";
                userName = "Lerpz";
                callback?.Invoke(true);
            }
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static SocialPlatforms.ISocialPlatform Active { get; set; } = new SocialPlatforms.Local();

        public static SocialPlatforms.ILocalUser localUser
        {
            get { return Active.localUser; }
        }
    }
}
