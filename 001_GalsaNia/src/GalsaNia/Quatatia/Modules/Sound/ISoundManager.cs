/*
 * Plays sounds by name, optionally with a maximum delay, through Unity AudioSources that are
 * passed in.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Sound {
public interface ISoundManager
{
    void PlaySound(string name);
    void PlaySound(string name, float maxDelay);
    void SetAudioSource(IEnumerable<AudioSource> sources);
}
}
