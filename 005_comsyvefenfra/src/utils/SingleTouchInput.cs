/*
 * Static helpers that read one pointer: the left mouse button in the editor, and on devices the
 * first touch. The start, hold, stop and cancel checks accept a touch only when exactly one finger
 * is down. In the editor they map onto mouse down, held and up, so a cancel reads the same as a
 * stop. getInputDelta keeps the last position, time and delta in static fields.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using System.Collections.Generic;

namespace com.syvefen.fra.utils {
	public class SingleTouchInput  {
	
		private static Vector3 _lastInputPosition = Vector3.zero;
		private static Vector3 _lastGatheredDelta = Vector3.zero;
		private static Vector2 zero = Vector2.zero;
		private static float _lastGatherDeltaTime = 0;

		public static bool hasValidStartInput() {
			if (Application.isEditor) {
				return Input.GetMouseButtonDown(0);
			} else {
				if (Input.touchCount != 1) { 
					return false;
				} else {
					return (Input.touches[0].phase == TouchPhase.Began);    
				}
			}
		}

		public static bool hasValidHoldInput() {
			if (Application.isEditor) {
				return Input.GetMouseButton(0);
			} else {
				if (Input.touchCount != 1) { 
					return false;
				} else {
					return (Input.touches[0].phase == TouchPhase.Moved || Input.touches[0].phase == TouchPhase.Stationary);    
				}
			}
		}
		
		public static bool hasValidStopInput() {
			if (Application.isEditor) {
				return Input.GetMouseButtonUp(0);
			} else {
				if (Input.touchCount != 1) { 
					return false;
				} else {
					return (Input.touches[0].phase == TouchPhase.Ended);    
				}
			}
		}
		
		public static bool hasCancelledInput() {
			if (Application.isEditor) {
				return Input.GetMouseButtonUp(0);
			} else {
				if (Input.touchCount != 1) { 
					return false;
				} else {
					return (Input.touches[0].phase == TouchPhase.Canceled);    
				}
			}
		}

		public static bool hasInput() {
			if (Application.isEditor) {
				return Input.GetMouseButton(0) || Input.GetMouseButtonUp(0) || Input.GetMouseButtonDown(0);
			} else {
				return Input.touchCount >= 1;
			}
		}
		
		public static Vector3 getInputPosition() {
			if (Application.isEditor) {
				return Input.mousePosition;
			} else {
				if (hasInput()) {
					return (Vector3)Input.touches[0].position;    
				} 
				return Vector3.zero;
			}
		}

		public static Vector3 getInputDelta() {
            // A second call in the same frame returns the cached delta; the cache is written only
            // on the editor path while the button is active.
            if ((Time.time - _lastGatherDeltaTime) < float.Epsilon) {
                return _lastGatheredDelta;
            }

			if (Application.isEditor) {
				if (hasInput()) {
					// Previous minus current, so dragging right gives a negative x.
					var result = _lastInputPosition - Input.mousePosition;
					_lastInputPosition = Input.mousePosition;

                    _lastGatherDeltaTime = Time.time;
                    _lastGatheredDelta = result;
					return result;
				}
	            // With no button, the stored position is synced so the first pressed frame
	            // measures only movement since now; the value returned is zero.
	            _lastInputPosition = Input.mousePosition;
				return _lastInputPosition - Input.mousePosition;
			} else {
				if (hasInput()) {
					// Negated like the editor path and scaled four times, so a touch moved 3 px
					// right gives x = -12.
					return -(Vector3)(Input.touches[0].deltaPosition * 4);
				}
				return (Vector3)zero;
			}
		}
		
		public static bool IsScreenPositionOverUIObject(GameObject canvasObject, Vector2 position) {
			PointerEventData cursor = new PointerEventData(EventSystem.current);
			cursor.position = position;
			// Needs a GraphicRaycaster on canvasObject; returns true when any UI graphic is hit at
			// the point.
			GraphicRaycaster raycaster = canvasObject.GetComponent<GraphicRaycaster>();
			List<RaycastResult> resultList = new List<RaycastResult>();
			raycaster.Raycast(cursor, resultList);
			return resultList.Count > 0;
		}
	}
}
