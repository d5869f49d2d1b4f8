/*
 * A dropdown overlay that counts a currency label from StartValue to EndValue. Awake captures the
 * first child Text and the start time. Update holds StartValue for TimeBeforeTextAnimation ms,
 * then interpolates linearly over StayTimeMs minus TimeAfterTextAnimation ms, then shows EndValue.
 */
namespace com.syvefen.fra.ui {
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	public class CurrencyDropdownOverlay : DropdownOverlay {
		private Text _textToAnimate;
		public int StartValue;
		public int EndValue;
		public DateTime StartAt;
		public int TimeBeforeTextAnimation = 500;
		public int TimeAfterTextAnimation = 1500;

		protected void Awake() {
			Text[] textElements = GetComponentsInChildren<Text>();
			_textToAnimate = textElements[0];
			StartAt = DateTime.UtcNow;
		}

		protected override void Start() {
			base.Start();
			_textToAnimate.text = "" + StartValue;
		}

		protected override void Update() {
			DateTime currentTime = DateTime.UtcNow;
			base.Update();

			double msPassed = (currentTime - StartAt).TotalMilliseconds;
			if(msPassed <= TimeBeforeTextAnimation) {
				_textToAnimate.text = "" + StartValue;
			} else if(msPassed >= TimeBeforeTextAnimation && msPassed - TimeBeforeTextAnimation <= StayTimeMs - TimeAfterTextAnimation) {
				int diff = EndValue - StartValue;
				// Example: with StayTimeMs 3000, the window is 1500 ms. At 1250 ms the progress is
				// 0.5, so counting from 100 to 200 shows 150.
				float whatPercentThrough = (float)(msPassed - TimeBeforeTextAnimation) / (StayTimeMs - TimeAfterTextAnimation);
				int amountToAdd = (int)(diff * whatPercentThrough);
				_textToAnimate.text = "" + (StartValue + amountToAdd);
			} else {
				_textToAnimate.text = "" + EndValue;
			}
		}
	}
}
