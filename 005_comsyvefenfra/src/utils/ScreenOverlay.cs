/*
 * Shows a full-screen Image and tints it in a timed pulse: a rise from the colour shown now to a
 * target, a hold, then a fade to clear. The static Start builds one shared instance. Its Awake
 * adds the Image and parents it under the screen-effects object, and Execute loads the stage
 * durations. Each frame, Update steps the stage timer and recolours the Image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.utils {
	public class ScreenOverlay : MonoBehaviour {

		private Image _overlay;
		private RectTransform _rectTransform;

		public enum EStage {
			NONE,
			RISE,
			PLATEAU,
			FALL,
			NUM_STAGES
		};
		public EStage Stage;
		private float _timer;
		
		public Color TargetColor = Color.clear;
		public Color CurrentColor = Color.clear;

		public static ScreenOverlay Instance = null;
		/// <summary>
		/// AddComponent runs Awake at once, so _overlay and _rectTransform exist before Execute
		/// uses them.
		/// </summary>
		public static void Start(Color targetColor, float riseTime, float plateuTime, float falloffTime) {
			if (!Instance) {
				var newEffectGO = new GameObject();
				Instance = newEffectGO.AddComponent<ScreenOverlay>();
			}
			Instance.Execute(targetColor, riseTime, plateuTime, falloffTime);
		}

		public void Execute(Color targetColor, float riseTime, float plateuTime, float fallTime) {
			// Blending from the visible colour lets a retrigger in mid-effect start smoothly
			// instead of jumping.
			CurrentColor = _overlay.color;
			TargetColor = targetColor;
			
			Stage = EStage.RISE;
			_timer = riseTime;
			
			_times[(int)EStage.RISE] = riseTime;
			_times[(int)EStage.PLATEAU] = plateuTime;
			_times[(int)EStage.FALL] = fallTime;

			_rectTransform.anchoredPosition = Vector2.zero;
		}

		private float[] _times = new float[(int)EStage.NUM_STAGES];

		public void Awake() {
			_overlay = gameObject.AddComponent<Image>();
			_overlay.color = CurrentColor;
			_overlay.gameObject.name = "Dynamic Screen Overlay";
			_rectTransform = _overlay.gameObject.GetComponent<RectTransform>();

			var canvas = GameObject.Find ("Canvas/Anchor/ScreenEffects");
			transform.SetParent(canvas.transform);
		}

		public void Start() {
		}

		private void UpdateTimer() {
			if (_timer > 0) {
				_timer -= Time.deltaTime;
				// A loop, not an if, so zero-length stages are skipped in the same frame; leftover
				// negative time is dropped. After FALL the stage becomes NONE and the colour is
				// cleared.
				while (_timer <= 0 && Stage != EStage.NONE) {
					Stage = (EStage)((int)Stage + 1);
					if (Stage == EStage.NUM_STAGES) {
						_overlay.color = Color.clear;
						Stage = EStage.NONE;
					}
					_timer = _times[(int)Stage];
				}
			}
			UpdateStage();
		}

		private void UpdateStage() {
			switch (Stage) {
			case EStage.RISE: {
                    // Example: a 0.5s rise with 0.25s left gives pct 0.5, halfway from
                    // CurrentColor to TargetColor.
                    float pct = 1 - _timer / _times[(int)Stage];
                    _overlay.color = Color.Lerp(CurrentColor, TargetColor, pct);
					break;
				}
			case EStage.PLATEAU:
				break;
			case EStage.FALL: {
                    var endColor = Color.clear;
                    float pct = 1 - _timer / _times[(int)Stage];
                    _overlay.color = Color.Lerp(TargetColor, endColor, pct);
                    break;
				}
			}
		}

		// Update is called once per frame
		public void Update() {
			UpdateTimer ();
		}
	}
}
