/*
 * Holds one highscore response: overall and friend entry lists of entry type T, with T exposed as
 * a Type through IHighscoreResult.
 */
using System.Collections.Generic;
using System;

namespace GalsaNia.Quatatia.Modules.Highscores.DataTransfer
{
    public class HighScoreResult<T> : IHighscoreResult
    {
        public List<T> entries;
        public List<T> friendEntries;

        public System.Type HighscoreEntryType
        {
            get
            {
                return typeof(T);
            }
        }
    }
}
