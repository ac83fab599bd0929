/*
 * Holds a deadline as an absolute DateTime, measured against a shared static "now" snapshot
 * instead of the live clock. Remaining times only change after UpdateNow refreshes that snapshot,
 * and all instances read the same value. An expired flag is cached once the remaining time reaches
 * zero, and Set, Add and Substract clear it when they move the deadline. DeltaTimeConverter writes
 * a DeltaTime to JSON as its remaining whole seconds.
 */
using System;
using GalsaNia.Core.Utils;
using UnityEngine;

namespace GalsaNia.Quatatia.Park
{
    [Newtonsoft.Json.JsonConverter(typeof(DeltaTimeConverter))]
    public class DeltaTime
    {
        private bool _expired;
        /// <summary>
        /// Captured when the type is first used; every deadline and remaining time is computed
        /// against it until UpdateNow runs.
        /// </summary>
        private static DateTime _NOW = DateTime.Now;

        public DeltaTime(int delta)
        {
            // The deadline lies delta seconds after the current snapshot, not after the live
            // clock.
            DateTime = _NOW + TimeSpan.FromSeconds(delta);
        }

        public static void UpdateNow()
        {
            _NOW = DateTime.Now;
        }

        public DateTime DateTime { get; private set; }

        internal void Add(TimeSpan timeSpan)
        {
            DateTime = DateTime + timeSpan;
            _expired = false;
        }

        /// <summary>
        /// The cast truncates toward zero, so 1.9 seconds left gives 1. The first call that finds
        /// the deadline passed returns the actual non-positive value (for example -5) and sets the
        /// flag; every later call returns 0.
        /// </summary>
        public int GetRemainingSeconds()
        {
            if (_expired)
            {
                return 0;
            }

            var timeSpan = (DateTime - _NOW);
            var seconds = (int)timeSpan.TotalSeconds;

            if (seconds <= 0)
            {
                _expired = true;
            }

            return seconds;
        }

        [Obsolete("Might return a wrong time? Use DateUtils.timeSpanString instead")]
        public string GetRemainingTimeString()
        {
            TimeSpan ts = DateTime - _NOW;
            if (ts.Ticks <= 0)
            {
                return "00:00";
            }

            // Total hours are used, so 26 hours left shows as "26:mm:ss"; under one hour only
            // minutes and seconds appear.
            if (ts.TotalHours >= 1)
            {
                return string.Format("{0:00}:{1:00}:{2:00}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
            }
            
            return string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
        }

        internal int ToInt()
        {
            // Ignores the expired flag and can return a negative number of seconds.
            return (int)(DateTime - _NOW).TotalSeconds;
        }

        public bool Expired
        {
            get
            {
                if (_expired)
                {
                    return true;
                }

                // Reading this property can set the cached flag through GetRemainingSeconds.
                _expired = GetRemainingSeconds() <= 0;
                return _expired;
            }
        }

        public void Set(int seconds)
        {
            this.DateTime = _NOW + TimeSpan.FromSeconds(seconds);
            _expired = false;
        }

        public void Add(int seconds)
        {
            Add(TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// Moves the deadline earlier and clears the flag, so the next check recomputes it.
        /// </summary>
        public void Substract(int seconds)
        {
            this.DateTime = DateTime - TimeSpan.FromSeconds(seconds);
            _expired = false;
        }
    }
}
