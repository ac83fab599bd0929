using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    /// <summary>
    /// Panel of the mail window for picking several friends as recipients.
    /// </summary>
    public class FriendsMassMail : MonoBehaviour
    {
    }
}
