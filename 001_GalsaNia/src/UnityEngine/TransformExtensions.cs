namespace UnityEngine
{
    /// <summary>
    /// The game's own helpers on Transform.
    /// </summary>
    public static class TransformExtensions
    {
        /// <summary>
        /// Destroys the game objects of all children of the transform.
        /// </summary>
        public static void DestroyChildren(this Transform transform)
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(transform.GetChild(i).gameObject);
            }
        }
    }
}
