using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// Loads the icon sprites from the icon folder of the resources; a missing icon gives null.
    /// </summary>
    public static class IconUtils
    {
        private const string ICON_PATH = "Sprites/Icons/";

        /// <summary>
        /// The name may hold a subfolder, as in "Debris/stone".
        /// </summary>
        public static Sprite GetIcon(string name)
        {
            return Resources.Load<Sprite>(ICON_PATH + name);
        }

        public static Sprite GetAvatarIcon(int avatarId)
        {
            return GetIcon("avatar_" + avatarId);
        }
    }
}
