namespace GalsaNia.Quatatia.Modules.Tutorial
{
    using GalsaNia.Core.Messages;
    using System;

    // arguments class 
    /// <summary>
    /// The tutorial step event args
    /// </summary>
    public class TutorialStepEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TutorialStepEventArgs"/> class.
        /// </summary>
        /// <param name="step"></param>
        public TutorialStepEventArgs(TutorialStep step)
        {
            // The step whose event is being reported.
            Step = step;
        }

        /// <summary>
        /// Gets the step.
        /// </summary>
        /// <value>
        /// The step.
        /// </value>
        public TutorialStep Step { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TutorialStepEventArgs"/> is silent.
        /// </summary>
        /// <value>
        ///   <c>true</c> if silent; otherwise, <c>false</c>.
        /// </value>
        public bool Silent { get; set; }
    }
}
