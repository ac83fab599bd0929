/*
 * Creates pin objects by prefab name from the PinPrefabs list set in the inspector, and destroys
 * them when they are returned. Instance is set in Start, so it is null before that runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VisualPinRepository : MonoBehaviour
{
    public List<PinPrefab> PinPrefabs;
    public static VisualPinRepository Instance { get; private set; }
    private Transform _pinCache;
    private readonly Dictionary<string, Stack<VisualPinComponent>> _returnedPins = new Dictionary<string, Stack<VisualPinComponent>>();

    [Serializable]
    public class PinPrefab
    {
        public string Name;
        public GameObject Prefab;
    }

    public void Start()
    {
        _pinCache = new GameObject { name = "unusedPins" }.transform;
        _pinCache.parent = transform;
        Instance = this;
    }

    public VisualPinComponent GetInstance(string pinType, string prefabName)
    {
        // Any failure returns null. An unknown prefab name makes FirstOrDefault give null, so
        // prefab.Prefab throws; a prefab without VisualPinComponent fails on the second
        // GetComponent.
        try
        {
            var pinGo = InstantiatePin(prefabName);
            var pin = pinGo.GetComponent<VisualPinComponent>();
            return pin.GetComponent<VisualPinComponent>();
        }
        catch (Exception)
        {
           return null;
        }
    }

    private GameObject InstantiatePin(string prefabName)
    {
        var prefab = PinPrefabs.FirstOrDefault(p => p.Name == prefabName);
        var pinGameObject = Instantiate(prefab.Prefab);
        return pinGameObject;
    }


    public void Return(VisualPinComponent pin)
    {
        // Returned pins are destroyed, not kept for reuse.
        Destroy(pin.gameObject);
    }
}
