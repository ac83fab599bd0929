/*
 * Carries an action name, an untyped data object and a progress amount, the same three values
 * ActionProvider.ProgressAction takes, e.g. a boxed id or a BreedingActionData as data.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Statistics.Messages
{
    public class UpdateStatActionMessage : MessageBase
    {
        public UpdateStatActionMessage(object sender, string action, object data, int progress) : base(sender)
        {
            Action = action;
            Data = data;
            Progress = progress;
        }

        public string Action { get; private set; }

        public object Data { get; private set; }

        public int Progress { get; private set; }
    }
}
