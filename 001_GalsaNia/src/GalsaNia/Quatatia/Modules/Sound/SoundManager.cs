/*
 * Plays named clips on a pool of Unity audio sources, where each request stays valid only for a
 * limited time. PlaySound makes sure the clip is loaded or requested once from the resource
 * manager, then queues a request with an absolute deadline. TimedUpdate runs through the updater
 * given to SetUpdater: it drops expired requests at the head of the queue and plays the rest on
 * idle sources. SetAudioSource must be called before an update that finds queued requests.
 * Playback is skipped unless the lazily located settings manager reports sound enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Settings;
using UnityEngine;
using Logger = GalsaNia.Core.Utils.Logger;

namespace GalsaNia.Quatatia.Modules.Sound
{

    public class SoundManager : IUpdatable, ISoundManager
    {
        private readonly SoundRepository _soundRepository;

        private IEnumerable<AudioSource> _audioSources;
        private readonly IResourceManager _resourceManager;
        private readonly Queue<PlayRequest> _playQueue;
        private readonly HashSet<String> _requestedSounds;

        private ISettingsManager _settingManager;

        /// <summary>
        /// The lookup is repeated on every access while the ServiceLocator returns null, and is
        /// cached once it succeeds.
        /// </summary>
        private ISettingsManager SettingsManager
        {
            get {
                if (_settingManager == null)
                {
                    _settingManager = ServiceLocator.Instance.GetService<ISettingsManager>();
                }
                return _settingManager;
            }
        }

        

        public SoundManager(SoundRepository soundRepository, IResourceManager resourceManager)
        {
            _soundRepository = soundRepository;
            _resourceManager = resourceManager;
            _playQueue = new Queue<PlayRequest>();
            _requestedSounds = new HashSet<string>();
        }




        public void PlaySound(String name)
        {
            // Uses a default validity window of half a second.
            PlaySound(name, 0.5f);
        }

        public void PlaySound(String name, float maxDelay)
        {
            if (maxDelay < 0)
            {
                // Zero is allowed and means the request only survives until the next update that
                // reads a later time.
                throw new ArgumentOutOfRangeException("maxDelay");
            }

            ConditionallyAddRequest(name);

            _playQueue.Enqueue(new PlayRequest
            {
                MaxTime = Time.time + maxDelay,
                Name = name
            });
        }

        /// <summary>
        /// Starts a load at most once per name: names already in the repository or requested before
        /// are skipped. The request set is never cleared, so a name whose load never arrives is not
        /// requested again.
        /// </summary>
        private void ConditionallyAddRequest(String name)
        {
            if (_requestedSounds.Contains(name))
            {
                return;
            }

            if (_soundRepository.Contains(name))
            {
                return;
            }

            _resourceManager.LoadResource(name);

            _requestedSounds.Add(name);
        }

        public void SetAudioSource(IEnumerable<AudioSource> sources)
        {
            _audioSources = sources;
        }

        public void SetUpdater(IUpdater updater)
        {
            updater.AddUpdatable(this);
        }

        public Boolean TimedUpdate(float dtime)
        {
            // Only the head of the queue is checked, so an unexpired request in front shields
            // expired ones behind it. For example, at time 10.3 a queue of A (due 10.5) then B
            // (due 10.1) keeps both.
            while (_playQueue.Count > 0 && _playQueue.Peek().MaxTime < Time.time)
            {
                _playQueue.Dequeue();
            }

            while (_playQueue.Count > 0)
            {
                // Picks the first source that is not playing. If every source is busy, the head
                // request is dropped and the update stops for this tick.
                var source = _audioSources.FirstOrDefault(each=>!each.isPlaying);
                
				if(source == null)
				{
					Logger.Log("[Sound] Audiosource not found", LogLevel.ERROR);
					_playQueue.Dequeue();
					return true;
				}

                // A clip that has not finished loading causes its request to be dropped, not
                // retried later.
                if (!_soundRepository.Contains(_playQueue.Peek().Name))
                {
                    Logger.Log("[Sound] Audioclip not found - \"" + _playQueue.Peek().Name + "\"", LogLevel.ERROR);
					_playQueue.Dequeue();
                    return true;
                }

                var request = _playQueue.Dequeue();

				// When sound is disabled or no settings are available, the request is still
				// consumed, so nothing is replayed after sound is enabled again.
				if(SettingsManager != null && SettingsManager.Settings != null && SettingsManager.Settings.SoundEnabled)
				{
					source.clip = _soundRepository.GetEntry(request.Name);
					source.Play();
				}

                Logger.Log("[SoundManager] Now playing: " + request.Name, LogLevel.INFO);
            }

            return true;
        }

        #region Nested type: PlayRequest

        private class PlayRequest
        {

            /// <summary>
            /// Absolute deadline in Unity's Time.time seconds, computed when the request is queued.
            /// </summary>
            public float MaxTime;
            public String Name;

        }

        #endregion
    }
}
