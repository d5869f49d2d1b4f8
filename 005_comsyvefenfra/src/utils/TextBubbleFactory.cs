/*
 * Builds speech-bubble UI objects from prefabs loaded through Resources and parents them under a
 * given transform. CreateTextBubble places and flips the bubble according to which screen quadrant
 * the target occupies. It also fades out the previous bubble, tracked in one shared static field,
 * so only the newest stays visible. CreateGibTextBubble turns a world-space offset into a UI
 * position and picks a top or bottom prefab from its sign.
 */
using com.syvefen.fra.gamePlay;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.utils
{
	class TextBubbleFactory
	{
		/// <summary>
		/// Only the most recent bubble from CreateTextBubble is remembered, so
		/// FadeOutLastTextBubbleCreated reaches just that one.
		/// </summary>
		static TextBubble _lastCreatedTextBubble;

		public static void FadeOutLastTextBubbleCreated()
		{
			if(_lastCreatedTextBubble != null)
			{
				_lastCreatedTextBubble.FadeOut();
			}
		}

		public static GameObject CreateTextBubble(Transform toAttachTo, string text)
		{
			Vector3 playerScreenPosition = Camera.main.WorldToScreenPoint(toAttachTo.position);
			// upSide holds above the screen's vertical midpoint, and rightSide holds when the
			// target is left of the horizontal midpoint.
			bool upSide = playerScreenPosition.y > Screen.height*0.5f;
			bool rightSide = playerScreenPosition.x < Screen.width*0.5f;

			GameObject textBubbleObject = Object.Instantiate(Resources.Load<GameObject>("Prefab/UI/TextBubble"));
			textBubbleObject.transform.SetParent(toAttachTo, false);
			Text textBubbleText = textBubbleObject.GetComponentInChildren<Text>();
			textBubbleText.text = text;
			RectTransform helperBubble = textBubbleObject.transform.Find("BubbleAnchor/HelperBubble").GetComponent<RectTransform>();

			// These defaults are for a target in the lower-right quadrant: anchor at x 1, y 0,
			// with no flip.
			float xBias = 1;
			float yBias = 0;
			float xMultiplier = 1;
			float yMultiplier = 1;

			if(rightSide)
			{
				xBias = 0;
				xMultiplier = -1;
			}
			else
			{
				HorizontalLayoutGroup hlayout =  textBubbleObject.transform.Find("BubbleAnchor/HelperBubble").GetComponent<HorizontalLayoutGroup>();
				hlayout.childAlignment = TextAnchor.UpperRight;
			}

			if(upSide)
			{
				// In the upper half the bubble anchors at its top edge and is mirrored with a y
				// scale of -1, so it hangs downward.
				yBias = 1;
				yMultiplier = -1;
			}
			else
			{
				RectTransform helperBubbleTransform = textBubbleObject.GetComponent<RectTransform>();
				helperBubbleTransform.anchorMin = new Vector2(xBias,1);
				helperBubbleTransform.anchorMax = new Vector2(xBias,1);
				helperBubbleTransform.pivot = new Vector2(xBias,1);

				RectTransform arrowTransform = textBubbleObject.transform.Find("BubbleAnchor").GetComponent<RectTransform>();
				arrowTransform.transform.localScale = Vector3.one;
			}

			helperBubble.anchorMin = new Vector2(xBias, yBias);
			helperBubble.anchorMax = new Vector2(xBias, yBias);
			helperBubble.pivot = new Vector2(xBias, yBias);
			helperBubble.localScale = new Vector3(1, yMultiplier, 1);

			// For a target in the upper-left quadrant, both multipliers are -1, so the offset
			// becomes (-45, -24).
			if(yMultiplier < 0)
			{
				helperBubble.anchoredPosition3D = new Vector3(45*xMultiplier, -24, 0);
			}
			else
			{
				helperBubble.anchoredPosition3D = new Vector3(45*xMultiplier, 12, 0);
			}
				
			// The previous bubble is faded before the field is overwritten, so the new bubble is
			// never the one faded.
			FadeOutLastTextBubbleCreated();
			_lastCreatedTextBubble = textBubbleObject.GetComponent<TextBubble>();

			return textBubbleObject;
		}

		public static GameObject CreateGibTextBubble(Transform toAttachTo, Vector3 deltaWorldCoordinates, string text)
		{
            deltaWorldCoordinates -= GamePlayCamera.ScreenshotOffset;
			// For example, an offset of (3, -1.5) after subtracting ScreenshotOffset becomes (250,
			// -125), and the negative y selects the Top prefab.
			deltaWorldCoordinates /= 3f;
			deltaWorldCoordinates *= 250f;  //Get UI size
			string gibTextBubblePrefab = "Prefab/UI/GibTextBubbleBottom";

			if(deltaWorldCoordinates.y < 0)
			{
				gibTextBubblePrefab = "Prefab/UI/GibTextBubbleTop";
			}

			GameObject gibTextBubbleObject = Object.Instantiate(Resources.Load<GameObject>(gibTextBubblePrefab));
			gibTextBubbleObject.transform.SetParent(toAttachTo, false);
			gibTextBubbleObject.GetComponent<RectTransform>().anchoredPosition = deltaWorldCoordinates;
			GameObject innerBubble = gibTextBubbleObject.transform.GetChild(0).gameObject;
			Text gibTextBubbleText = innerBubble.GetComponentInChildren<Text>();
			gibTextBubbleText.text = text;

			// This returns the inner child rather than the instantiated root, unlike
			// CreateTextBubble.
			return innerBubble;
		}
	}
}
