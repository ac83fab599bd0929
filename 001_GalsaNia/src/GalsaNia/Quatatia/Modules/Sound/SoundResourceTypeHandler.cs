/*
 * Receives loaded resource data, stores it as an AudioClip in the sound repository under the
 * definition's name, then yields once.
 */
using System.Collections;
using GalsaNia.Core.Resources;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Sound
{
    public class SoundResourceTypeHandler : IResourceTypeHandler
    {

        private SoundRepository _soundRepository;

        public SoundResourceTypeHandler(SoundRepository soundRepository)
        {
            _soundRepository = soundRepository;
        }

        public IEnumerator Handle(ResourceDefinition def, object data)
        {
            // The cast throws if the data is not an AudioClip, and then nothing is stored.
            AudioClip sound = (AudioClip) data;
            _soundRepository.Add(def.name, sound);
            yield return null;
        }
    }
}
