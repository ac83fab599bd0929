using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on a tab's toggle and shows its Objects while the toggle is on, hiding them while it is off.
/// </summary>
public class ToggleObjectsController : MonoBehaviour
{
    public GameObject[] Objects = new GameObject[0];

    private void Awake()
    {
        var toggle = GetComponent<Toggle>();
        toggle.onValueChanged.AddListener(SetObjectsActive);
        SetObjectsActive(toggle.isOn);
    }

    private void SetObjectsActive(bool isOn)
    {
        foreach (var obj in Objects)
        {
            obj.SetActive(isOn);
        }
    }
}
