// Stand-in for the tween plug-ins LeanTween and iTween: not the plug-ins. Animation plays nothing: a tween waits
// its delay and time (stepped by PlayerLoop), then sets the end value at once and calls its completion callback.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum LeanTweenType { notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeOutBounce }

/// <summary>One tween: when its time is up, its end value is set and onComplete is called.</summary>
public class LTDescr {
  internal GameObject Target;
  internal Action Finish;
  internal float Start, Delay, Time;
  internal Action OnComplete;

  public LTDescr setEase(LeanTweenType easeType) { return this; }
  public LTDescr setFrom(Vector3 from) { return this; }
  public LTDescr setDelay(float delay) { Delay = delay; return this; }
  public LTDescr setOrientToPath(bool doesOrient) { return this; }
  public LTDescr setOnComplete(Action onComplete) { OnComplete = onComplete; return this; }
}

/// <summary>A path through the given points (the first and last are control points).</summary>
public class LTSpline {
  public Vector3[] pts;
  public LTSpline(params Vector3[] pts) { this.pts = pts; }
}

public static class LeanTween {
  static readonly List<LTDescr> Running = new List<LTDescr>();

  public static LTDescr scale(GameObject gameObject, Vector3 to, float time) {
    return Add(gameObject, time, () => gameObject.transform.localScale = to);
  }

  public static LTDescr move(GameObject gameObject, Vector3 to, float time) {
    return Add(gameObject, time, () => gameObject.transform.position = to);
  }

  public static LTDescr moveX(RectTransform rectTrans, float to, float time) {
    return Add(rectTrans.gameObject, time, () => rectTrans.anchoredPosition = new Vector2(to, rectTrans.anchoredPosition.y));
  }

  public static LTDescr moveY(RectTransform rectTrans, float to, float time) {
    return Add(rectTrans.gameObject, time, () => rectTrans.anchoredPosition = new Vector2(rectTrans.anchoredPosition.x, to));
  }

  /// <summary>Ends at the spline's last point.</summary>
  public static LTDescr moveSpline(GameObject gameObject, Vector3[] to, float time) {
    return Add(gameObject, time, () => gameObject.transform.position = to[to.Length - 1]);
  }

  static LTDescr Add(GameObject target, float time, Action finish) {
    var d = new LTDescr { Target = target, Finish = finish, Start = UnityEngine.Time.time, Time = time };
    Running.Add(d);
    return d;
  }

  /// <summary>Called by PlayerLoop each frame: finishes the tweens whose time is up.</summary>
  internal static void Step() {
    foreach (var d in Running.ToList()) {
      if (UnityEngine.Time.time < d.Start + d.Delay + d.Time) continue;
      Running.Remove(d);
      if (!d.Target) continue;
      d.Finish();
      d.OnComplete?.Invoke();
    }
  }
}

/// <summary>iTween: a shake leaves the object as it was, so it does nothing.</summary>
public static class iTween {
  public static void ShakeRotation(GameObject target, Vector3 amount, float time) { }
}
