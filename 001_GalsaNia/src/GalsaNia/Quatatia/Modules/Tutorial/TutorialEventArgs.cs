/*
 * Event payload for tutorial events: the tutorial and, when the event concerns a single step, that
 * step. Step is null when the caller passes none.
 */
using GalsaNia.Quatatia.Modules.Tutorial;
using System;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class TutorialEventArgs : EventArgs
    {
        public TutorialEventArgs (ITutorial tutorial, TutorialStep step = null)
        {
            Tutorial = tutorial;
            Step = step;
        }

        public ITutorial Tutorial { get; private set; }

        public TutorialStep Step { get; private set; }
    }
}
