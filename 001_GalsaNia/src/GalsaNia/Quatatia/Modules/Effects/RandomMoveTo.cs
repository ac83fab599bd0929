/*
 * Animates a UI object towards a target and then removes it. With the drop animation it grows from
 * half scale and bounces 150 units down while sliding sideways by a random offset. It then follows
 * a curved spline to the target. Without the drop animation it eases straight to the target. Both
 * paths end in Shake, which optionally wobbles the rotation, pulses to 1.3 scale and shrinks to
 * zero. After that the callback runs and the object is destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects
{
    public class RandomMoveTo : MonoBehaviour
    {
        /// <summary>
        /// Offsets are symmetric and leave out the band between -80 and 80, so a random drop always
        /// moves sideways by at least 80 units.
        /// </summary>
        private readonly float[] _randomOffsets = { -200f, -160f, -120f, -80f, 80f, 120f, 160f, 200f };
        /// <summary>
        /// Static, so it is shared by every instance and keeps up to four recent offsets out of the
        /// next choice. With at most four of the eight values excluded, at least four candidates
        /// always remain.
        /// </summary>
        private static Queue<float> _lastRandomOffsets = new Queue<float>(4);

        private Vector3 _target;
        private bool _shake;
        private OnMoveTargetReached _onTargetReached;

        private float speed;
        private float shakeRotation;
        private float shakeDuration;

        public void StartMove(Vector3 target, bool useRandomXOffset, OnMoveTargetReached onTargetReached = null,
                                bool showDropAnimation = true, bool shake = true, float moveSpeed = 0.8f, float shakeDuration = 0.2f, float shakeRotation = 30f)
        {
            _shake = shake;
            _onTargetReached = onTargetReached;
            _target = target;
            speed = moveSpeed;
            this.shakeDuration = shakeDuration;
            this.shakeRotation = shakeRotation;

            if (showDropAnimation) {
                LeanTween.scale(gameObject, new Vector3(1f, 1f), 0.3f).setFrom(new Vector3(0.5f, 0.5f)).setEase(LeanTweenType.linear);


                // The drop path casts to RectTransform, so the object must have one or the cast
                // throws.
                RectTransform transform = (RectTransform) gameObject.transform;
                float randomOffset = 0f;

                if (useRandomXOffset)
                {
                    var possibleValues = _randomOffsets.Where(e => !_lastRandomOffsets.Contains(e));
                    randomOffset = possibleValues.ElementAt(Random.Range(0, possibleValues.Count()));
                }

                // Records the offset, including 0 when no random offset was used, and keeps at
                // most four entries.
                if(_lastRandomOffsets.Count >= 4)
                {
                    _lastRandomOffsets.Dequeue();
                }
                _lastRandomOffsets.Enqueue(randomOffset);

                // The horizontal and vertical tweens both last speed seconds. When the horizontal
                // one ends, OnScaleComplete starts the spline.
                var horizontalLeanTween = LeanTween.moveX(transform, transform.anchoredPosition.x + randomOffset, speed).setOnComplete(OnScaleComplete);
                
                var verticalLeanTween = LeanTween.moveY(transform, transform.anchoredPosition.y - 150, speed).setEase(LeanTweenType.easeOutBounce);

            }else{
                // The direct path runs 0.05 s shorter than speed, for example 0.75 s with the
                // default 0.8.
                LeanTween.move(gameObject, _target, speed - 0.05f).setEase(LeanTweenType.easeInOutCubic).setOnComplete(Shake);
            }
        }

        private void OnScaleComplete()
        {
            Vector3 baseVect = transform.position;
            Vector3[] pts = new Vector3[5];
            pts[0] = baseVect;
            pts[1] = baseVect;
            pts[3] = _target;
            pts[4] = _target;

            var diff = (_target - baseVect);

            // Fills only the middle point, halfway from start to target, with x jittered by up to
            // 3 units. A start of (0,0,0) and a target of (10,4,0) give (5±3, 2, 0).
            for (int i = 2; i <= 2; i++)
            {
                Vector3 point = pts[i - 1] + diff / 2;
                point.x += Random.Range(-3.0f, 3.0f);
                pts[i] = point;
            }

            LTSpline spline = new LTSpline(pts);

            // The spline waits 0.5 s after the drop, then takes 0.75 s.
            LeanTween.moveSpline(gameObject, spline.pts, 0.75f)
            .setOrientToPath(false)
            .setDelay(0.5f)
            .setEase(LeanTweenType.easeInOutCubic)
            .setOnComplete(Shake);
        }

        private void Shake()
        {
            if (_shake)
            {
                iTween.ShakeRotation(gameObject, new Vector3(0f, 0f, shakeRotation), shakeDuration);
            }

            LeanTween.scale(gameObject, new Vector3(1.3f, 1.3f), 0.2f).setEase(LeanTweenType.easeOutBounce);
            // The shrink waits 0.22 s, just past the 0.2 s pulse. Its completion runs the callback
            // and destroys the object.
            LeanTween.scale(gameObject, new Vector3(0f, 0f), 0.1f).setEase(LeanTweenType.easeInQuad).setDelay(0.22f).setOnComplete(DestroyGameObject);
        }

        private void DestroyGameObject()
        {
            if(_onTargetReached != null)
            {
                _onTargetReached();
            }
            Destroy(gameObject);
        }
    }
}
