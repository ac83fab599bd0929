using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace GalsaNia.Quatatia.User
{
    /// <summary>
    /// The identifier of this device that the user logs in with when no account data is given.
    /// It is made once and kept in the player prefs.
    /// </summary>
    public class UniqueIdentifier
    {
        private const string PrefsKey = "unique_device_identifier";

        private static UniqueIdentifier _instance;

        public static UniqueIdentifier Instance
        {
            get { return _instance ?? (_instance = new UniqueIdentifier()); }
        }

        /// <summary>
        /// The device's identifier; hashed, it is the SHA-256 of the identifier and the salt as hex.
        /// </summary>
        public string GetUniqueDeviceIdentifier(bool hashed, string salt)
        {
            string id = PlayerPrefs.GetString(PrefsKey, string.Empty);
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString("N");
                PlayerPrefs.SetString(PrefsKey, id);
            }
            if (!hashed)
            {
                return id;
            }
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(id + salt));
                StringBuilder hex = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }
    }
}
