/*
 * Holds the highscore type a tab selects, read by the window's type handler.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Highscores.Scripts
{
    public class HighscoreTypeComponent : MonoBehaviour
    {
        public HighscoreType Type;
    }
}
