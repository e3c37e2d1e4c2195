/*
 * Holds a user name, password and authentication type, which only the constructors set.
 */
using System;

namespace BestHTTP.Authentication {
    public sealed class Credentials {
        public AuthenticationTypes Type { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }

        /// <summary>
        /// The two-argument form leaves the type as Unknown.
        /// </summary>
        public Credentials(string userName, string password) : this(AuthenticationTypes.Unknown, userName, password) { }

        public Credentials(AuthenticationTypes type, string userName, string password) {
            Type = type;
            UserName = userName;
            Password = password;
        }
    }
}
