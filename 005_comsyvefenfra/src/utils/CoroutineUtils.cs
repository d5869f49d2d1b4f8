/*
 * Coroutine helpers that move a transform, an anchored UI element or a scale from one vector to
 * another in fixed-timestep increments, plus the easing curves used by the scaling helper. Each
 * loop advances a progress value t by speed divided by the total distance times
 * Time.fixedDeltaTime, yields WaitForFixedUpdate, and snaps to the end value once t passes 1.
 */
using System.Collections;
using UnityEngine;

namespace com.syvefen.fra.utils
{
    class CoroutineUtils
    {
        public static IEnumerator MoveFromTo(Transform objectToMove, Vector3 a, Vector3 b, float speed)
        {
            // Example: points 10 units apart at speed 5 with a 0.02 s fixed step give a step of
            // 0.01, so the move takes about 100 fixed updates, or 2 seconds.
            var step = speed / (a - b).magnitude * Time.fixedDeltaTime;
            var t = 0f;
            while (t <= 1.0f)
            {
                t += step;
                objectToMove.position = Vector3.Lerp(a, b, t);
                
                yield return new WaitForFixedUpdate();
            }
            
            // t ends slightly above 1 and Lerp clamps, so this sets the final position exactly.
            objectToMove.position = b;
        }
        
        public static IEnumerator MoveFromTo(Transform objectToMove, Vector3 a, Vector3 b, float speed, float delay)
        {
            // Waits delay seconds of scaled time before the move starts.
            yield return new WaitForSeconds(delay);
            
            var step = speed / (a - b).magnitude * Time.fixedDeltaTime;
            var t = 0f;
            while (t <= 1.0f)
            {
                t += step;
                objectToMove.position = Vector3.Lerp(a, b, t);
                
                yield return new WaitForFixedUpdate();
            }
            
            objectToMove.position = b;
        }

        public static IEnumerator MoveFromToAnchored(RectTransform objectToMove, Vector3 a, Vector3 b, float speed)
        {
            var step = speed / (a - b).magnitude * Time.fixedDeltaTime;
            var t = 0f;
            while (t <= 1.0f)
            {
                t += step;
                // The element may be destroyed while the coroutine runs; updates are then skipped,
                // but the loop still runs to its end.
                if (objectToMove != null)
                {
                    objectToMove.anchoredPosition3D = Vector3.Lerp(a, b, t);
                }

                yield return new WaitForFixedUpdate();
            }

            if (objectToMove != null)
            {
                objectToMove.anchoredPosition3D = b;
            }
        }

        public static IEnumerator ScaleInCoroutine(GameObject obj, float offset, float speed, Vector3 from, Vector3 to, bool bounce = true,
            Vector3 scaleOffset = new Vector3())
        {
            // The start scale is applied before the wait, so the object stays at from during the
            // offset delay.
            obj.transform.localScale = from + scaleOffset;
            
            yield return new WaitForSeconds(offset);
            
            // Here the distance is measured between the two scale vectors, so speed is in scale
            // units per second.
            var step = speed / (from - to).magnitude * Time.fixedDeltaTime;
            var t = 0f;
            while (t <= 1.0f)
            {
                t += step;
                if (bounce)
                {
                    // With d of 1, t is the progress itself; the elastic curve overshoots to and
                    // settles back, while Lerp moves in a straight line.
                    obj.transform.localScale = EaseOut(t, 1f, from, to - from) + scaleOffset;
                }
                else
                {
                    obj.transform.localScale = Vector3.Lerp(from, to, t) + scaleOffset;
                } 

                yield return new WaitForFixedUpdate();
            }
            
            obj.transform.localScale = to + scaleOffset;
        }

        /// <summary>
        /// Elastic ease-out from b to b + c over duration d: an exponentially shrinking sine wave
        /// with period 0.3d around b + c. A t of 0 returns b, and a t/d of exactly 1 returns b + c.
        /// </summary>
        public static Vector3 EaseOut (float t, float d, Vector3 b, Vector3 c) 
        {
            if (t == 0)  return b;
            if ((t /= d) == 1) return b + c;
            var p = d * .3f;
            var s = p / 4;
            return c * Mathf.Pow(2, -10f * t) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p) + c + b;
        }
        
        public static float EaseOut (float t, float d, float b, float c) 
        {
            if (t == 0)  return b;
            if ((t /= d) == 1) return b + c;
            var p = d * .3f;
            var s = p / 4;
            return c * Mathf.Pow(2, -10 * t) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p) + c + b;
        }
        
        /// <summary>
        /// Polynomial ease-out on s from 0 to 1. Even powers give 1 - (s - 1)^power and odd powers
        /// give (s - 1)^power + 1, so both map 0 to 0 and 1 to 1. For s = 0.5, power 2 gives 0.75
        /// and power 3 gives 0.875.
        /// </summary>
        public static float EaseOut (double s, int power) {
            int sign = power % 2 == 0 ? -1 : 1;
            return (float)(sign * (System.Math.Pow(s - 1, power) + sign));
        }
    }
}
