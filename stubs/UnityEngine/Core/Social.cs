// Stand-in for the Unity engine (headless): Social and UnityEngine.SocialPlatforms (the Game Center side). Sign-in never
// succeeds here: Authenticate reports false and the local user stays unauthenticated.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    sealed class LocalUser : ILocalUser
    {
        public bool authenticated { get { return false; } }
        public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
    }

    sealed class LocalPlatform : ISocialPlatform
    {
        public ILocalUser localUser { get; } = new LocalUser();
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static ISocialPlatform s_Active;

        // The platform in use (an SDK may set its own); by default one whose user never signs in.
        public static ISocialPlatform Active { get { return s_Active ?? (s_Active = new LocalPlatform()); } set { s_Active = value; } }

        public static ILocalUser localUser { get { return Active.localUser; } }
    }
}
