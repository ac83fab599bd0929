using UnityEngine;

/// <summary>
/// The main menu's season event and calendar buttons; SeasonEventManager shows and hides them.
/// </summary>
public class SeasonEventButton : MonoBehaviour
{
    public static SeasonEventButton Instance { get; private set; }

    public GameObject EventButton;

    public GameObject CalendarButton;

    private void Awake()
    {
        Instance = this;
    }

    public void Set(bool active)
    {
        EventButton.SetActive(active);
    }

    public void SetCalendar(bool active)
    {
        CalendarButton.SetActive(active);
    }
}
