using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park
{
    /// <summary>
    /// An animal's happiness level changed; carries the old and the new level and the animal's cell.
    /// </summary>
    public class MoodChanged : MessageBase
    {
        public MoodChanged(object sender, int oldLevel, int newLevel, Cell cell) : base(sender)
        {
            OldLevel = oldLevel;
            NewLevel = newLevel;
            Cell = cell;
        }

        public int OldLevel { get; private set; }

        public int NewLevel { get; private set; }

        public Cell Cell { get; private set; }
    }
}
