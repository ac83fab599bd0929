/*
 * Keeps music playback matching the sound setting. Awake fetches the message bus and subscribes to
 * settings changes, and each change starts or stops the music source.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Settings.Messages;
using UnityEngine;

namespace Galsania.Quatatia.Modules.Music
{
    public class MusicComponent : MonoBehaviour
    {
        IMessageBus _bus;
        public AudioSource MusicSource;

        public void Awake()
        {
            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
            _bus.Subscribe<SettingsChangedMessage>(OnSettingsChanged);
        }

        void OnSettingsChanged(SettingsChangedMessage msg)
        {
            // Play or Stop only runs when the source's state disagrees with the setting, so
            // playing music is not restarted.
            if (MusicSource.isPlaying != msg.Settings.SoundEnabled)
            {
                if(msg.Settings.SoundEnabled)
                    MusicSource.Play();
                else
                    MusicSource.Stop();
            }
        }
    }
}
