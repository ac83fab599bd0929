/*
 * Unity component that reports app sessions and events to Flurry on device builds, skipping the
 * web player and editor. Start opens a session, then records a one-time Install event or an Update
 * event when the stored version differs, using PlayerPrefs keys under PlayerPrefsPrefix. Pausing
 * ends the session and clears trackingReady; resuming reopens it, and TrackEvent drops events
 * while trackingReady is false.
 */
namespace GalsaNia.Quatatia.WebServices
{
    using System.Diagnostics.CodeAnalysis;
    using UnityEngine;

    public class AppTracking : MonoBehaviour
    {
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
        public string AndroidFlurryApi;
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
        public string IOSFlurryApi;
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
        public string PlayerPrefsPrefix;
        private string flurryApi;
        private string appVersion = string.Empty;
        private bool trackingReady;
        /// <summary>
        /// Set in Awake, so it points at the component that woke most recently and stays null
        /// before any has.
        /// </summary>
        public static AppTracking Instance { get; private set; }

        public void TrackEvent(string eventString)
        {
            if (!Application.isWebPlayer && !Application.isEditor)
            {
                if (trackingReady)
                {
                    FlurryAgent.Instance.logEvent(eventString);
                }
            }
        }

        private void Awake()
        {
            Instance = this;
        }
        
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                if (!Application.isWebPlayer && !Application.isEditor)
                {
                    // Cleared before the session ends so that events sent while paused are
                    // dropped.
                    trackingReady = false;
                    FlurryAgent.Instance.onEndSession();
                }
            }
            else
            {
                // Outside device builds trackingReady never becomes true, so every resume calls
                // SetupFlurry, which then only refreshes the key and version fields.
                if (!trackingReady)
                {
                    this.SetupFlurry();
                }
            }            
        }

        private void SetupFlurry()
        {
            // Any platform other than Android takes the iOS key.
            if (Application.platform == RuntimePlatform.Android)
            {
                flurryApi = AndroidFlurryApi;
                appVersion = Bootstrap.GameVersion.ToString(3);
            }
            else
            {
                flurryApi = IOSFlurryApi;    
                appVersion = Bootstrap.GameVersion.ToString(3);
            }

            if (!Application.isWebPlayer && !Application.isEditor)
            {
                FlurryAgent.Instance.onStartSession(flurryApi);
                FlurryAgent.Instance.setLogEnabled(true);
                trackingReady = true;
            }
        }

        private void Start()
        {
            // Must run first so appVersion is filled and trackingReady set before the install
            // check sends its event.
            this.SetupFlurry();
            TrackInstallation();

            if (Debug.isDebugBuild)
            {                
                this.TrackEvent("TestEvent");
            }
        }

        private void TrackInstallation()
        {
            // On the first run the event is sent and both keys store the current version; in the
            // editor the event is dropped but the keys are still written.
            if (!PlayerPrefs.HasKey(this.PlayerPrefsPrefix + "Flurry_Install"))
            {
                this.TrackEvent("Install");
                PlayerPrefs.SetString(this.PlayerPrefsPrefix + "Flurry_Install", this.appVersion);
                PlayerPrefs.SetString(this.PlayerPrefsPrefix + "Flurry_Update", this.appVersion);
            }
            else
            {
                this.TrackUpdate();
            }
        }

        private void TrackUpdate()
        {
            // With "A" stored and "B" running, "Update B" is sent and "B" stored, so the event
            // fires once per version change.
            if (!PlayerPrefs.HasKey(this.PlayerPrefsPrefix + "Flurry_Update") || PlayerPrefs.GetString(this.PlayerPrefsPrefix + "Flurry_Update") != this.appVersion)
            {                
                this.TrackEvent("Update " + this.appVersion);
                PlayerPrefs.SetString(this.PlayerPrefsPrefix + "Flurry_Update", this.appVersion);
            }
        }
    }
}
