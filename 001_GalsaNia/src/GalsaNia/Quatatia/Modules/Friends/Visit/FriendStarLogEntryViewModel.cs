/*
 * Shows one entry of a friend's star log: a date label and a star view whose StarValue encodes who
 * finished jobs that day. Setting LogEntry redraws at once.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia;
using System;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Friends.Visit
{
    public class FriendStarLogEntryViewModel : MonoBehaviour
    {
        public Text DateLabel;
        public FriendStarViewModel VMStar;

        private VOFriendStarLogEntry _logEntry;

        public VOFriendStarLogEntry LogEntry
        {
            set
            {
                _logEntry = value;
                Refresh();
            }
            get
            {
                return _logEntry;
            }
        }

        void Start()
        {

        }

        private void Refresh()
        {
            // Without both components, the missing setup is logged and nothing is drawn.
            if (DateLabel == null || VMStar == null)
            {
                GalsaNia.Core.Utils.Logger.Log("The StarLogEntry doesn't have the required components!", LogLevel.Exception);
                return;
            }
            
            // A null entry clears the date and hides the star.
            if (_logEntry == null)
            {
                DateLabel.text = string.Empty;
                VMStar.StarValue = 0;
                VMStar.gameObject.SetActive(false);
                return;
            }

            VMStar.gameObject.SetActive(true);

            DateLabel.text = DateUtils.DateOnlyString(_logEntry.date);

            // Branch order matters. Player jobs with the count at least JOBS_PER_STAR give 1. The
            // count reached without player jobs gives 2. Player jobs below the threshold give 3.
            // Anything else gives 0.
            if (_logEntry.jobs_done_player && _logEntry.jobs_done >= FriendsConstants.JOBS_PER_STAR)
            {
                VMStar.StarValue = 1;

            }
            else if (_logEntry.jobs_done >= FriendsConstants.JOBS_PER_STAR)
            {
                VMStar.StarValue = 2;
            }
            else if (_logEntry.jobs_done_player)
            {
                VMStar.StarValue = 3;
            }
            else
            {
                VMStar.StarValue = 0;
            }


        }
    }
}
