/*
 * Shows scrolling texts from bus messages one at a time per cell: each message is queued under its
 * state's cell, and every Update spawns at most one text per cell, leaving at least PauseTime
 * seconds between spawns for the same cell. For example, three messages for one cell arriving at
 * time 10 appear at about 10, 10.8 and 11.6. Different cells run independently.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using UnityEngine.UI;



public class ScrollingTextManager : MonoBehaviour
{
    private const float PauseTime = 0.8f;

    public GameObject TextPrefab;
    private IMessageBus _messageBus;
    private Dictionary<Cell, float> _times;
    private Dictionary<Cell, Queue<ShowScrollingMessageMessage>> _queues;
    private bool _hideSpawnedTexts;

    public void Awake()
    {
        _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
        _messageBus.Subscribe<ShowScrollingMessageMessage>(OnShowScrollingMessage);
        _messageBus.Subscribe<ParkSwitchedMessage>(OnParkSwitched);

        _times = new Dictionary<Cell, float>();
        _queues = new Dictionary<Cell, Queue<ShowScrollingMessageMessage>>();
    }
    
    public void Update()
    {
        var currentTime = Time.time;

        // Keys are copied to an array because removing from _queues while enumerating its keys
        // would throw.
        foreach (var key in _queues.Keys.ToArray())
        {
            //remove queue, if its empty
            if (_queues[key].Count == 0)
            {
                _queues.Remove(key);
                continue;
            }

            //initialize time, if it doesnt have one, yet
            if (!_times.ContainsKey(key))
            {
                // float.MinValue plus 0.8 still equals float.MinValue, below any game time, so a
                // cell's first message spawns at once.
                _times[key] = float.MinValue;
            }

            if (_times[key] + PauseTime > currentTime)
            {
                continue;
            }

            //everything fine? spawn messages
            SpawnMessage(_queues[key].Dequeue());
            // _times entries outlive their queues, so a cell that gets a new message shortly after
            // still waits out the pause.
            _times[key] = currentTime;
        }
    }

    private void OnParkSwitched(ParkSwitchedMessage m)
    {
        _hideSpawnedTexts = !m.IsOwn;
    }

    private void OnShowScrollingMessage(ShowScrollingMessageMessage obj)
    {
        EnqueueMessage(obj);
    }

    private void EnqueueMessage(ShowScrollingMessageMessage message)
    {
        if (!_queues.ContainsKey(message.State.Cell))
        {
            _queues.Add(message.State.Cell, new Queue<ShowScrollingMessageMessage>());
        }
        _queues[message.State.Cell].Enqueue(message);
    }



    private void SpawnMessage(ShowScrollingMessageMessage obj)
    {
        var textObj = Instantiate(TextPrefab);

        textObj.transform.SetParent(transform, false);
        // The prefab must carry a ScrollingTextBehavior, which receives the message; SetParent
        // with false keeps the prefab's local transform under this manager.
        textObj.GetComponent<ScrollingTextBehavior>().Init(obj);
    }

    private void SetAlpha(float alpha)
    {
        Text[] allChildrenTextLabels = this.GetComponentsInChildren<Text>();
        foreach (var label in allChildrenTextLabels) {
            label.canvasRenderer.SetAlpha(alpha); 
        }
    }
}
