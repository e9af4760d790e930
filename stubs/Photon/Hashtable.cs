// Stand-in for the ExitGames Photon client library (ExitGames.Client.Photon): Hashtable, DebugLevel and PUN's AuthenticationValues.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's property table: a dictionary whose indexer gives null for a missing key.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }
        public Hashtable(int x) : base(x) { }

        public new object this[object key]
        {
            get { TryGetValue(key, out object value); return value; }
            set { base[key] = value; }
        }
    }

    public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }

    public enum CustomAuthenticationType : byte { Custom = 0, Steam = 1, Facebook = 2, None = byte.MaxValue }

    /// <summary>PUN's authentication values (PhotonNetwork.AuthValues); Photon Chat has its own in ExitGames.Client.Photon.Chat.</summary>
    public class AuthenticationValues
    {
        public CustomAuthenticationType AuthType { get; set; } = CustomAuthenticationType.None;
        public string AuthGetParameters { get; set; }
        public string UserId { get; set; }

        public AuthenticationValues() { }
        public AuthenticationValues(string userId) { UserId = userId; }

        public virtual void AddAuthParameter(string key, string value)
        {
            string separator = string.IsNullOrEmpty(AuthGetParameters) ? "" : "&";
            // A null value is sent as empty here, whereas Uri.EscapeDataString throws on null.
            AuthGetParameters += separator + Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(value ?? "");
        }

        internal string GetAuthParameter(string key)
        {
            if (string.IsNullOrEmpty(AuthGetParameters)) return null;
            foreach (string pair in AuthGetParameters.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && Uri.UnescapeDataString(pair.Substring(0, eq)) == key) return Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return null;
        }

        public override string ToString() => "AuthenticationValues UserId: " + UserId + ", GetParameters: " + AuthGetParameters;
    }
}
