/*
 * Lists highscore kinds. Values are implicit, with Product being 0.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Highscores
{
    [Serializable]
    public enum HighscoreType
    {
        Product,
        Level,
        Breeding,
        Achievement
    }
}
