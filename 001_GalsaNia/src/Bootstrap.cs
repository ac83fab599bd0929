using System;
using UnityEngine;

/// <summary>
/// The start component that the first scene holds. For now it carries what the game's classes ask
/// of it: the running instance, the content server's address, the game version, the debug right of
/// the user, a restart, and the event raised when the app comes back from the background.
/// </summary>
public class Bootstrap : MonoBehaviour
{
    public static Bootstrap Instance { get; private set; }

    /// <summary>
    /// Base address of the content server (images and other downloads), ending in "/".
    /// </summary>
    public static string CDNUrl { get; private set; }

    public static Version GameVersion { get; private set; } = new Version(1, 0, 0);

    /// <summary>
    /// Set when the logged-in user is an admin.
    /// </summary>
    public bool DebugAccess { get; set; }

    /// <summary>
    /// The language the game asks the server for where the platform gives none (editor, desktop).
    /// </summary>
    public SystemLanguage FakeDeviceLanguage = SystemLanguage.English;

    public event EventHandler OnResumeGame;

    private void Awake()
    {
        Instance = this;
    }

    private void OnApplicationPause(bool paused)
    {
        if (!paused && OnResumeGame != null)
        {
            OnResumeGame(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Starts the game anew: this start object goes, a new one takes its place.
    /// </summary>
    public void RestartGame()
    {
        Destroy(gameObject);
        new GameObject(gameObject.name).AddComponent<Bootstrap>();
    }
}
