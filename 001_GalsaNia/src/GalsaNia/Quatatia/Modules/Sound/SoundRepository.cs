/*
 * Stores loaded audio clips by name and publishes a ResourceMessage on the bus after each
 * addition, so listeners learn when a clip becomes available.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Sound
{

    public class SoundRepository : Definitions<String, AudioClip>
    {
        private IMessageBus _messageBus;

        public SoundRepository(IMessageBus messageBus)
        {
            _messageBus = messageBus;
        }

        internal void Add(String p, AudioClip sound)
        {
            base.AddDefinition(p, sound);

            _messageBus.Publish(new ResourceMessage(this, p));
        }
    }
}
