namespace GalsaNia.Quatatia.Modules.Tutorial
{
 
    /// <summary>
    /// Action executed when a tutorial is fulfilled
    /// </summary>
    public class TutorialFulfilledAction
    {
        /// <summary>
        /// Action value used to trigger task generation when a tutorial is fulfilled.
        /// </summary>
        public const string TYPE_GENERATE_TASKS = "generateTasks";

        /// <summary>
        /// Initializes a new instance of the <see cref="TutorialFulfilledAction"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="value">The value.</param>
        public TutorialFulfilledAction(FulfilledActionType type, string value)
        {
            Type = type;
            Value = value;
        }
        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public FulfilledActionType Type { get; private set; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value { get; private set; }

       
    }
}
