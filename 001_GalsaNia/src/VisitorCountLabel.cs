/*
 * Keeps a UI Text showing the park's visitor count: Awake fetches the ParkSimulator and seeds the
 * last shown value from the label text, and Update polls every frame, rewriting the text only on
 * change.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class VisitorCountLabel : MonoBehaviour
{
    private Text _label;
    private int _old;
    private ParkSimulator _parkSim;

    public void Awake()
    {
        _parkSim = ServiceLocator.Instance.GetService<ParkSimulator>();
        _label = gameObject.GetComponent<Text>();
        // Non-numeric text leaves _old at 0.
        int.TryParse(_label.text, out _old);
    }

    public void Update()
    {
        var curentVisitors = _parkSim.GetCurrentParkState().CountVisitors();
        if (_old != curentVisitors)
        {
            _old = curentVisitors;
            _label.text = curentVisitors.ToString();
        }
    }

}
