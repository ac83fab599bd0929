/*
 * Icon provider that names an icon directly and supplies no card, the reverse of the card-based
 * provider.
 */
namespace GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider
{
    public class TaskIconImageProvider : ITaskIconProvider
    {
        private string _iconName;

        public TaskIconImageProvider(string iconName)
        {
            _iconName = iconName;
        }

        public string GetIconName()
        {
            return _iconName;
        }

        public Cards.ICard GetTaskCard()
        {
            return null;
        }
    }
}
