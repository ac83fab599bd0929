/*
 * Wraps the ISoundManager passed to the constructor and forwards each PlaySound call, with the
 * sound name unchanged, to that manager.
 */
using GalsaNia.Quatatia.Modules.Sound;

namespace Assets.Quatatia.Park.Factories
{
    class SoundModule
    {
        private ISoundManager _soundManager;

        public SoundModule(GalsaNia.Quatatia.Modules.Sound.ISoundManager soundManager)
        {
            _soundManager = soundManager;
        }

        public void PlaySound(string soundName)
        {
            _soundManager.PlaySound(soundName);
        }
    }
}
