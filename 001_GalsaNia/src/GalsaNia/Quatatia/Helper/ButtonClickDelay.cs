/*
 * Repeats the button's submit while the pointer is held, speeding up over time. Pointer down
 * resets the delay and tick counter and starts the loop, and pointer up stops it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Helper
{
  [RequireComponent(typeof(Button))]
  public class ButtonClickDelay : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
  {
    public float StartDelay = 0.25f;
    public float DelayDecrease = 0.1f;

    private float _currentDelay;
    private int _currentTick;
    private int _ticksToWait = 3;
    private Button _button;

    public void Awake()
    {
      _button = GetComponent<Button>();
    }

    public void OnPointerDown(PointerEventData data)
    {
      _currentDelay = StartDelay;
      _currentTick = _ticksToWait;
      // The coroutine is started by name so the string StopCoroutine in OnPointerUp can stop it.
      StartCoroutine("DelayEnable");
    }

    public void OnPointerUp(PointerEventData data)
    {
      StopCoroutine("DelayEnable");
    }

    private IEnumerator DelayEnable()
    {
      while(true)
      {
        yield return new WaitForSeconds(_currentDelay);
        var pointer = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(_button.gameObject, pointer, ExecuteEvents.submitHandler);
        // With the defaults, four submits fire 0.25s apart, then four 0.15s apart, then 0.05s
        // forever.
        if (_currentDelay > DelayDecrease)
        {
          if (_currentTick == 0)
          {
            _currentDelay -= DelayDecrease;
            _currentTick = _ticksToWait;
          } else {
            _currentTick--;
          }
        }
      }
    }
  }
}
