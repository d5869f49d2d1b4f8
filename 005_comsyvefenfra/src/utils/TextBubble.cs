/*
 * Fades a bubble in through its CanvasGroup, holds it, fades it out and destroys it. Each stage is
 * timed from a UTC stamp taken in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace com.syvefen.fra.utils
{
	public class TextBubble : MonoBehaviour  {

		private DateTime _created;
		private CanvasGroup _canvasGroup;
		
		private float FadeInTime = 0.25f;
		private float SecondsBeforeFade =3.5f;
		private float FadeOutTime = 0.25f;

		protected void Start () {
			_created = DateTime.UtcNow;
			_canvasGroup = base.GetComponent<CanvasGroup>();
			_canvasGroup.alpha = 0;
		}

		protected void Update () {
			DateTime now = DateTime.UtcNow;
			// With the defaults: fade in over 0 to 0.25s, full until 3.75s, fade out until 4.0s,
			// then destroy. At 3.875s, alpha is 1 - 0.125/0.25 = 0.5.
			double msgAge = (now - _created).TotalSeconds;

            // calculate alpha
            if (msgAge < FadeInTime) {
                // fade in
                _canvasGroup.alpha = (float)(msgAge / (double)FadeInTime);
            } else if (msgAge < (SecondsBeforeFade + FadeInTime)) { 
			    // show full
                _canvasGroup.alpha = 1;
            } else if (msgAge > (SecondsBeforeFade + FadeInTime + FadeOutTime)) { 
			    // hide and die
			    Destroy();
			} else {
			    // fade off
				_canvasGroup.alpha = 1 - (float)((msgAge - SecondsBeforeFade - FadeInTime) / (double)FadeOutTime);
            }
        }

		public void FadeOut() {
			DateTime now = DateTime.UtcNow;
			double msgAge = (now - _created).TotalSeconds;
			if (msgAge < (FadeInTime + SecondsBeforeFade)) {
				// Moves the stamp back so the age equals the end of the hold, which starts the
				// fade-out; bubbles already fading are left alone.
				_created = now.AddSeconds(-(FadeInTime + SecondsBeforeFade));
			}
		}

		public void Destroy() {
			Destroy(gameObject);
		}
	}
}
