using GalsaNia.Core.Service;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Sound
{
    /// <summary>
    /// Sits beside a button and plays the sound named Sound when the button is clicked; an empty
    /// name plays nothing.
    /// </summary>
    public class PlayUISound : MonoBehaviour
    {
        public string Sound;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() =>
            {
                if (!string.IsNullOrEmpty(Sound))
                {
                    ServiceLocator.Instance.GetService<ISoundManager>().PlaySound(Sound);
                }
            });
        }
    }
}
