/*
 * Shows a debug overlay with game version, server address, user id, a smoothed live frame rate and
 * a frame rate averaged over half-second windows. Awake writes the static part, Update gathers the
 * counters and looks up the user id until one exists, and OnGUI writes the combined text to the
 * label.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using GalsaNia.Quatatia.User;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Debug
{
    internal class Debuglabel : MonoBehaviour
    {
        private const float FPS_TICK = 0.5f;           
        public Text Label;
        private string basics;
        
        private string fpsLive;
        private string fpsAverage;

        private string userId;
        float currentTick = 0f;
        private int frameCount = 0;
        
        public void Awake() {
            basics = string.Empty;
            basics += "\nVersion " + Bootstrap.GameVersion;
            basics += "\nServer:" + Bootstrap.CDNUrl;
            if (Label != null)
            {
                Label.text = basics;
            }
        }

        public void Update()
        {            
            currentTick += Time.deltaTime;                       
            frameCount++;

            if (currentTick >= FPS_TICK) {
                // Frames counted over at least 0.5 s, divided by 0.5: 31 frames gives 62 fps;
                // since the tick may pass 0.5 slightly, the figure is approximate.
                fpsAverage = (frameCount / FPS_TICK) + " fps (" + FPS_TICK + "s average)";
                frameCount = 0;
                currentTick = 0f;
            }
            if(Label!=null)
                fpsLive = Math.Round(1f / Time.smoothDeltaTime, 2) + " fps(realtime)";

            // Retries each frame until the user manager and its user exist, then keeps the id.
            if (userId == null) {
                var userManager = ServiceLocator.Instance.GetService<IUserManager>();
                if (userManager != null && userManager.User != null)
                {
                    userId = userManager.User.Id.ToString();
                }
            }
        }      
  
        /// <summary>
        /// OnGUI can run several times per frame, rewriting the label each time.
        /// </summary>
        private void OnGUI() {
            print();
        }

        private void print() {
            if (Label != null)
            {
                Label.text = basics + "\nUser: " + userId + '\n' +
                             fpsLive + '\n' + fpsAverage;
            }
        }
    }
}
