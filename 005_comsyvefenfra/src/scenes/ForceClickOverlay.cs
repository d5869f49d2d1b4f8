/*
 * Builds a tutorial overlay that dims the screen and lets the player press only one chosen button.
 * That button is cloned above the overlay while the original is hidden, and a hand pointer and an
 * optional helper avatar with a speech bubble are added. All state is static: one overlay exists
 * at a time and is reused while it is alive, and _overlayParameters must be assigned before the
 * prefab is instantiated, because Awake reads it. Each CreateOverlay call queues its press
 * callback, and each Close runs the oldest one. LockDown is true from Awake until the overlay is
 * destroyed.
 */
using com.syvefen.core.log;
using System;
using System.Collections.Generic;
using com.syvefen.fra.model;
using com.syvefen.fra.spine;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace com.syvefen.fra.scenes
{
    public class ForceClickOverlay : MonoBehaviour
    {
		public static bool LockDown;
		/// <summary>
		/// Parameters of the latest CreateOverlay call. Awake and all instance methods read them,
		/// so they describe the current step.
		/// </summary>
		private static OverlayParameters _overlayParameters;
		private static ForceClickOverlay _lastInstantiatedOverlay;

		/// <summary>
		/// Press callbacks in the order they were queued. Close runs one per press, and
		/// ForceCloseOverlay drops any that are left.
		/// </summary>
		private static List<System.Action> _actionList = new List<Action>();


		private static bool _forceNoClickThrough = false;
		/// <summary>
		/// Seconds left before an overlay that can block every click is force-closed; 0 means no
		/// deadline.
		/// </summary>
		private static float _safetyForceNoClickThroughFallback = 0;

		private static float? _textStartingX;
		/// <summary>
		/// Bubble position recorded from the first overlay. Later overlays start from it, so
		/// overrides from one step do not carry over into the next.
		/// </summary>
		private static float? _textStartingY;

		public Canvas Canvas;
		private Transform _copyContainer;
		private GameObject _textContainer;
		private Text _helperTextLabel;
		private GameObject _clonedButton;
		private GameObject _avatar;
		private GameObject _background;
		private RectTransform _rectTransform;
		private GameObject _clickHereObject;
		private RectTransform _fromButtonTransform;
		private RectTransform _toButtonTransform;
		private CanvasGroup _hideOriginal;

		protected void Awake()
		{
			ForceClickOverlay.LockDown = true;
			_background = transform.Find("Background").gameObject;
			_copyContainer = transform.Find("Background/CopyContainer");
			_avatar = transform.Find("Helper/UISpineModel").gameObject;
			_textContainer = transform.Find("Helper/Bubble").gameObject;
			_rectTransform = transform.Find("Helper").GetComponent<RectTransform>();
			_helperTextLabel = transform.Find("Helper/Bubble/HelperBubble/TextExpander/HelperText").GetComponent<UnityEngine.UI.Text>();

			_avatar.SetActive(false);
			_helperTextLabel.enabled = false;
			_textContainer.SetActive(false);

			Canvas canvas = _textContainer.GetComponentInChildren<Canvas>();
			canvas.sortingLayerName = "UIOverlay";

			SetTextPosition();
		}

		private void MoveHorizontal(float deltaValue)
		{
			// Subtracts, so a positive delta moves the helper left.
			_rectTransform.anchoredPosition = new Vector2(_rectTransform.anchoredPosition.x - deltaValue, _rectTransform.anchoredPosition.y);
		}

		public static void MoveLeft(float deltaValue)
		{
			if(_lastInstantiatedOverlay != null)
			{
				_lastInstantiatedOverlay.MoveHorizontal(deltaValue);
			}
		}

		private void SetTextPosition()
		{
			RectTransform rectTransform = _textContainer.GetComponent<RectTransform>();
			Vector2 anchorPosition = rectTransform.anchoredPosition;
			float textX = anchorPosition.x;
			// If the bubble first sits at (120, -40) and the next step overrides X to 300, it goes
			// to (300, -40). A later step without overrides puts it back at (120, -40).
			if (!_textStartingX.HasValue) { _textStartingX = textX; }
			else { textX = _textStartingX.Value; }

			float textY = anchorPosition.y;
			if (!_textStartingY.HasValue) { _textStartingY = textY; }
			else { textY = _textStartingY.Value; }
			

			if (_overlayParameters.OverrideTextXPosition.HasValue) { textX = _overlayParameters.OverrideTextXPosition.Value; }
			if (_overlayParameters.OverrideTextYPosition.HasValue) { textY = _overlayParameters.OverrideTextYPosition.Value; }
			anchorPosition.x = textX;
			anchorPosition.y = textY;
			rectTransform.anchoredPosition = anchorPosition;
		}

		/// <summary>
		/// Connects the overlay to the allowed button. The button is either cloned over the overlay
		/// or hooked directly, and the pointer is attached to whichever one the player will press.
		/// </summary>
		private void CreateButtonHooks()
		{
			if (_overlayParameters.ButtonToAllowPressesOn != null)
			{
				Transform holdInFront = _overlayParameters.ButtonToAllowPressesOn.transform;

                if (!_overlayParameters.DoNotCopyButton)
				{
					_clonedButton = Instantiate(_overlayParameters.ButtonToAllowPressesOn.gameObject);
					// The clone keeps the original's world position. Update then keeps it there
					// every frame.
					_clonedButton.transform.SetParent(_copyContainer, true);
					_clonedButton.transform.localScale = Vector3.one;
					_toButtonTransform = _clonedButton.GetComponent<RectTransform>();
					_fromButtonTransform = _overlayParameters.ButtonToAllowPressesOn.GetComponent<RectTransform>();
					_hideOriginal = _overlayParameters.ButtonToAllowPressesOn.GetComponent<CanvasGroup>();

					if(!_hideOriginal)
					{
						_hideOriginal = _overlayParameters.ButtonToAllowPressesOn.gameObject.AddComponent<CanvasGroup>();
					}

					// Hides the original button behind its clone. DestroyButton later removes this
					// CanvasGroup.
					_hideOriginal.alpha = 0;
					
					if (_overlayParameters.PutButtonInFront)
					{
						// The clone is drawn at sort order 1000, just under the pointer's 1001.
						OnboardingSceneModifier.AttachSubCanvas(_clonedButton, 1000);
						GraphicRaycaster clonedRaycaster = _clonedButton.AddComponent<GraphicRaycaster>();
					}

                    var changeScene = _clonedButton.GetComponent<com.syvefen.fra.utils.ChangeScene>();
                    if (changeScene)
                    {
                        changeScene.Clone = true;
                    }

					Rect rect = _fromButtonTransform.rect;
					// Copies the on-screen size of the original, because its parent layout may
					// differ from the copy container's.
					_toButtonTransform.sizeDelta = new Vector2(rect.width, rect.height);

					Button button = _clonedButton.GetComponent<Button>();
					// Pressing the clone closes the overlay. This does not stop the clone's own
					// listeners, copied from the original, from running.
					button.onClick.AddListener(Close);
					holdInFront = _clonedButton.transform;
				}
				else
				{
					Button button = _overlayParameters.ButtonToAllowPressesOn.GetComponent<Button>();
					button.onClick.AddListener(Close);
				}
				    

					_clickHereObject = Instantiate(Resources.Load<GameObject>("Prefab/UI/Hand_Click"));
					_clickHereObject.transform.SetParent(holdInFront);

					if (_overlayParameters.HelperClickScale != Vector3.zero)
					{
						// A zero vector means the pointer keeps the default scale of 1.
						_clickHereObject.transform.localScale = _clickHereObject.transform.localScale.SetVectorComponentsTo(_overlayParameters.HelperClickScale.x, _overlayParameters.HelperClickScale.y, _overlayParameters.HelperClickScale.z);
					}
					else
					{
						_clickHereObject.transform.localScale = _clickHereObject.transform.localScale.SetVectorComponentsTo(1, 1, 1);  // Default to 1,1,1
					}

					if (_overlayParameters.HelperClickPosition != Vector3.zero)
					{
						_clickHereObject.GetComponent<RectTransform>().anchoredPosition = (Vector2)_clickHereObject.transform.localScale.SetVectorComponentsTo(_overlayParameters.HelperClickPosition.x, _overlayParameters.HelperClickPosition.y, _overlayParameters.HelperClickPosition.z);
					}
					else
					{
						// Without a set position, the pointer sits 110 units above the button's
						// pivot.
						_clickHereObject.GetComponent<RectTransform>().anchoredPosition = (Vector2)((Vector3)_clickHereObject.GetComponent<RectTransform>().anchoredPosition).SetVectorComponentsTo(0, 110, 0);  // Default to 0,110,0
					}

					if (_overlayParameters.HelperClickRotation != 0)
					{
						_clickHereObject.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, _overlayParameters.HelperClickRotation);
					}

					Vector3 fixedPositionZ = _clickHereObject.transform.localPosition;
					// Zero local z keeps the pointer on the button's plane.
					fixedPositionZ.z = 0;
					_clickHereObject.transform.localPosition = fixedPositionZ;

					if (_overlayParameters.PutHelperClickInFront)
					{
						Canvas subCanvas = OnboardingSceneModifier.AttachSubCanvas(_clickHereObject, 1001);
					}
			}
			else
			{
				// With no allowed button, any button or pointer left from a previous step is
				// removed.
				DestroyButton();
				_clonedButton = null;
			}
		}

		private void DestroyButton()
		{
			if (_overlayParameters.ButtonToAllowPressesOn)
			{
				// Sub canvases that OnboardingSceneModifier attached above the original are
				// removed, each raycaster before its canvas.
				Canvas[] parentCanvii = _overlayParameters.ButtonToAllowPressesOn.GetComponentsInParent<Canvas>();

				Button button = _overlayParameters.ButtonToAllowPressesOn.GetComponent<Button>();
				if (button)
				{
					button.onClick.RemoveListener(Close);
				}
					
                for (int i = 0; i < parentCanvii.Length; i++)
                {
                    if (OnboardingSceneModifier.IsAttachedSubCanvas(parentCanvii[i]))
                    {
                        Destroy(parentCanvii[i].GetComponent<GraphicRaycaster>());
                        Destroy(parentCanvii[i]);
                    }
                }
			}

			if (_hideOriginal)
			{
				Destroy(_hideOriginal);
			}

			if(_clonedButton) { Destroy(_clonedButton); }
			if(_clickHereObject) { Destroy(_clickHereObject); }
		}

        public void ClickedOnFadedArea()
        {
            // Tapping the faded area closes the overlay only when no button was cloned and copying
            // was allowed, which is the case when no button was given.
            if (_clonedButton == null && !_overlayParameters.DoNotCopyButton)
            {
                Close();
            }
        }

		protected void Start()
		{
		}

		protected void OnDestroy()
		{
			LockDown = false;
		}

		protected void Update()
		{
			if (_fromButtonTransform != null && _toButtonTransform != null)
			{
				// Keeps the clone over the original even if the original moves.
				_toButtonTransform.position = _fromButtonTransform.position;
			}

			if (_forceNoClickThrough)
			{
				if(_safetyForceNoClickThroughFallback > 0)
				{
					// At 60 fps the 5-second fallback runs about 300 frames and then closes
					// everything.
					_safetyForceNoClickThroughFallback -= Time.deltaTime;
					if (_safetyForceNoClickThroughFallback <= 0)
					{
						_safetyForceNoClickThroughFallback = 0;
						
						ForceCloseOverlay();
					}
				}
			}
		}

		private void Close()
		{
			DestroyButton();

			// A KeepAlive overlay hides its helper and stays, so the next CreateOverlay reuses it.
			if (!_overlayParameters.KeepAlive)
			{
				Destroy(gameObject);
				_lastInstantiatedOverlay = null;
			}
			else
			{
				_helperTextLabel.enabled = false;
				_avatar.SetActive(false);
				_textContainer.SetActive(false);
			}

			// Runs one queued callback per press. That callback may start the next step, which
			// then reuses or recreates the overlay.
			if(_actionList.Count > 0)
			{
				Action action = _actionList[0];
				_actionList.RemoveAt(0);
				action();
			}
		}

		private void SetupAvatar()
		{
			_avatar.SetActive(true);
			SpineSetupController controller = _avatar.GetComponentInChildren<SpineSetupController>();
			controller.SetOutfit(Outfit.GetDefaultOutfit());
			controller.SetAccessory(AccessoriesIndecies.Avatar, 1001); // Hard coded avatar animation
		}

		public void SetHelperText(string helperText)
		{
			_helperTextLabel.text = helperText;
			_helperTextLabel.enabled = true;
			_textContainer.SetActive(true);
			SetTextPosition();
		SetupAvatar();
		}
		public void HideBackground()
		{
			_background.SetActive(false);
		}

		public GameObject GetClonedButton()
		{
			return _clonedButton;
		}

		private static ForceClickOverlay CreateOverlay()
		{
			// If an overlay is still alive it is returned as it is, so its prefab is loaded only
			// once.
			if (_lastInstantiatedOverlay != null)
			{
				return _lastInstantiatedOverlay;
			}

			_forceNoClickThrough = false;
			GameObject instance = Instantiate(Resources.Load<GameObject>("Prefab/UI/ForcePressOverlay"));
			_lastInstantiatedOverlay = instance.GetComponent<ForceClickOverlay>();
			return _lastInstantiatedOverlay;
		}

		public static ForceClickOverlay CreateOverlay(OverlayParameters parameters)
		{
			// These are set before the overlay is created, because Awake reads them during
			// Instantiate.
			_overlayParameters = parameters;
			_forceNoClickThrough = false;
			_safetyForceNoClickThroughFallback = 0;
			if (_overlayParameters.OnPressCallback != null) { _actionList.Add(_overlayParameters.OnPressCallback); }
			ForceClickOverlay overlay = CreateOverlay();
			overlay.CreateButtonHooks();

			if (_overlayParameters.HelperText != null)
			{
				overlay.SetHelperText(_overlayParameters.HelperText);
				SpineSetupController controller = overlay._avatar.GetComponentInChildren<SpineSetupController>();
				controller.ToggleBandage(parameters.ShowBandages);
			}

			if (_overlayParameters.AvatarOffset != 0)
			{
				overlay._rectTransform.anchoredPosition = new Vector2(overlay._rectTransform.anchoredPosition.x + _overlayParameters.AvatarOffset, overlay._rectTransform.anchoredPosition.y);

			}

			if (_overlayParameters.HideBackground)
			{
				overlay.HideBackground();
			}
			else if (_overlayParameters.TransparentBackground)
			{
				overlay._background.GetComponent<Image>().color = new Color(0, 0, 0, 0);

                if (parameters.KeepAlive && _overlayParameters.OnPressCallback == null)
				{
					// A transparent KeepAlive overlay with no callback has nothing that closes it,
					// so it gets a five-second deadline.
					_safetyForceNoClickThroughFallback = 5;
					_forceNoClickThrough = true;
				}
			}
            
			return overlay;
		}

		public static void ForceCloseOverlay()
		{
			if (_lastInstantiatedOverlay != null)
			{
				_forceNoClickThrough = false;
				_lastInstantiatedOverlay.DestroyButton();
				if (_lastInstantiatedOverlay._hideOriginal != null)
				{
					Destroy(_lastInstantiatedOverlay._hideOriginal);
				}
				Destroy(_lastInstantiatedOverlay.gameObject);
				_lastInstantiatedOverlay = null;
				// Dropping the queued callbacks means steps that were waiting never run after a
				// forced close.
				_actionList.Clear();
			}
		}
	}
}
