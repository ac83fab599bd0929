/*
 * Immutable hint description sent with ShowHintMessage; the advisor displays only its Text.
 */
namespace GalsaNia.Quatatia.Modules.Hints
{
    public class HintConfig
    {
        /// <summary>
        /// Text comes before icon in the parameter list; prefab defaults to null and priority to
        /// Normal.
        /// </summary>
        public HintConfig(string hintType, string text, string icon, string prefab = null,
            HintPriority priority = HintPriority.Normal)
        {
            HintType = hintType;
            Icon = icon;
            Text = text;
            Prefab = prefab;
            Priority = priority;
        }

        public string HintType { get; private set; }
        public string Icon { get; private set; }
        public string Text { get; private set; }
        public string Prefab { get; private set; }
        public HintPriority Priority { get; private set; }
    }
}
