/*
 * Shows a short-lived text label that fades in over one second, stays opaque, fades out over its
 * last second and then destroys itself after _secondsToLive (4 s, set in Awake). The prefab is
 * loaded once into a static by LoadPopupTextGameObjectResources, which must run before either
 * CreateTextPopupInScreenSpace overload. DelayAnimation and the SetDeltaPosition variants are
 * called after creation to shift the start time or add a linear drift over the whole lifetime.
 */
namespace com.syvefen.fra.ui
{
	using UnityEngine;
	using UnityEngine.UI;
	using System;

	public class PopupText : MonoBehaviour
	{
		private DateTime _createdAtTimestamp; // The time when this was created
		private float _secondsToLive;
		private bool _animatePosition;
		private bool _animatePositionLocal;
		private Vector3 _startPosition;
		private Vector3 _targetPosition;

		public Text TextLabel;
		public BetterOutline Outline;

		private static GameObject PopupTextGameObject;

		public static void LoadPopupTextGameObjectResources()
		{
			if (PopupTextGameObject == null)
			{
				PopupTextGameObject = Resources.Load<GameObject>("Prefab/UI/PopupText");
			}
		}

		protected void Awake()
		{
			TextLabel = GetComponent<Text>();
			// Label and outline stay hidden until Update sees that the start time has been
			// reached, so nothing shows during a DelayAnimation wait.
			TextLabel.enabled = false;

			Outline = GetComponent<BetterOutline>();
			Outline.enabled = false;

			_secondsToLive = 4f;
		}

		// Use this for initialization
		protected void Start()
		{
			// Set here only when DelayAnimation has not already set a start time.
			if (_createdAtTimestamp == default(DateTime)) { _createdAtTimestamp = DateTime.UtcNow; }
		}

		// Update is called once per frame
		protected void Update()
		{
			DateTime now = DateTime.UtcNow;
			// A future start time from DelayAnimation makes the popup wait here, still hidden.
			if (now >= _createdAtTimestamp)
			{
				double totalSeconds = (now - _createdAtTimestamp).TotalSeconds;

				if (totalSeconds > _secondsToLive)
				{
					Destroy(gameObject);
					return;
				}

				if (!TextLabel.enabled) { TextLabel.enabled = true; }
				if (!Outline.enabled) { Outline.enabled = true; }

				Color color = TextLabel.color;
				// Example with 4 s to live: at 0.5 s alpha is 0.5, from 1 s to 3 s it is 1, and at
				// 3.5 s it is 1 - (3.5 - 3) = 0.5.
				if (totalSeconds < 1)
				{
					float alpha = (float)totalSeconds;
					color.a = alpha;

				}
				else if (totalSeconds < (_secondsToLive - 1.0f))
				{
					color.a = 1.0f;
				}
				else
				{
					float alpha = 1.0f - (float)(totalSeconds - (_secondsToLive - 1.0f));
					color.a = alpha;

				}
				TextLabel.color = color;

				if (_animatePosition)
				{
					// t runs from 0 to 1 over the full lifetime, so the drift ends as the popup is
					// destroyed.
					transform.position = Vector3.Lerp(_startPosition, _targetPosition, (float)(totalSeconds / _secondsToLive));
				}

				if (_animatePositionLocal)
				{
					transform.localPosition = Vector3.Lerp(_startPosition, _targetPosition, (float)(totalSeconds / _secondsToLive));
				}
			}
		}


		public static PopupText CreateTextPopupInScreenSpace(Transform anchor, Vector3 screenPosition, string text)
		{
			GameObject instance = UnityEngine.Object.Instantiate(PopupTextGameObject);
			instance.transform.SetParent(anchor, false);
			PopupText popupText = instance.GetComponent<PopupText>();

			Canvas canvas = instance.GetComponent<Canvas>();
			canvas.sortingLayerName = "UIOverlay";

			instance.transform.position = screenPosition;
			popupText.TextLabel.text = text;
			return popupText;
		}

		public static PopupText CreateTextPopupInScreenSpace(Transform anchor, Vector3 screenPosition, string text, Color textColor, Color outlineColor)
		{
			PopupText popupText = CreateTextPopupInScreenSpace(anchor, screenPosition, text);
			popupText.TextLabel.color = textColor;
			popupText.Outline.effectColor = outlineColor;
			return popupText;
		}


		public void DelayAnimation(float secondsToDelay)
		{
			_createdAtTimestamp = DateTime.UtcNow.AddSeconds((double)secondsToDelay);
		}

		public void SetDeltaPosition(Vector3 deltaPosition)
		{
			_animatePosition = true;
			_startPosition = transform.position;
			_targetPosition = _startPosition + deltaPosition;
		}

		public void SetLocalDeltaPosition(Vector3 offset, Vector3 deltaPosition)
		{
			_animatePositionLocal = true;
			_startPosition = transform.localPosition + offset;
			_targetPosition = _startPosition + deltaPosition;
		}
	}

}
