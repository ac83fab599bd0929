using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// Scene setup of a plain list: the item prefab, and the transform the items go under (the
    /// config's own transform when none is set).
    /// </summary>
    public class ListConfig : MonoBehaviour
    {
        public GameObject ItemPrefab;
        public Transform Content;
    }
}
