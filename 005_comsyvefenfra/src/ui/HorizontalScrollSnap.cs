/*
 * Snaps a horizontal ScrollRect to evenly spaced pages and styles each child element by its
 * distance from the scroller's centre. Start records the container position for each page, and
 * Update uses these as snap targets once a drag ends and the scroll has slowed. Every frame each
 * element's polaroid is scaled and tilted, and only the selected page gets its input field and a
 * fading placeholder. Update does nothing until the first drag or ReAttachAllElements sets
 * _attached. ReleaseAllElements, CurrentElementTransforms and ReAttachAllElements let callers take
 * elements out of the layout and put them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
	[RequireComponent(typeof(ScrollRect))]
	public class HorizontalScrollSnap : UIBehaviour, IEndDragHandler, IBeginDragHandler, IDragHandler
	{
		[Tooltip("the container the screens or pages belong to")]
		public Transform ScreensContainer;

		[Tooltip("how many screens or pages are there within the content")]
		private int _screens = 4;
		[Tooltip("which screen or page to start on (starting at 1 for you designers)")]
		private int _startingScreen = 2;
		
		private List<Vector3> _positions;
		private Vector3 _lerpTarget;
		private bool _findClosestWhenStill;
		private ScrollRect _scrollRect;
		private List<CoolMomentsElement> _layoutElements;
		private float _lerpLeft;
		private bool _attached;

		private const float AddScale = 0.35f; 
		private const float MinScale = 0.4f;

		private const float Zrot = 7.5f;

		private const float LerpTimeSeconds = 1.2f;
		private const float LerpTimeDivided = 1f / LerpTimeSeconds;

		protected override void Awake()
		{
			base.Awake();
			_positions = new List<Vector3>();
			_scrollRect = GetComponent<ScrollRect>();
			// Elements are sorted by GameObject name, so list index follows name order and not
			// hierarchy order.
			_layoutElements = new List<CoolMomentsElement>(GetComponentsInChildren<CoolMomentsElement>());
			_layoutElements = _layoutElements.OrderBy(layoutElement => layoutElement.name).ToList();
		}

		protected override void Start()
		{
			base.Start();		

			if (_screens > 0)
			{			
				// Samples the container position at normalized steps i/(_screens-1); with 4
				// screens these are 0, 1/3, 2/3 and 1.
				for (var i = 0; i < _screens; i++)
				{
					_scrollRect.horizontalNormalizedPosition = (float)i / (_screens - 1);
					_positions.Add(ScreensContainer.localPosition);
				}
			}

			// The starting screen is 1-based, so screen 2 of 4 lands on normalized position 1/3.
			_scrollRect.horizontalNormalizedPosition = (float)(_startingScreen - 1) / (_screens - 1);
		}

		private void Update()
		{
			if(!_attached)
				return;

			var speed = _scrollRect.velocity.magnitude;

			if (_findClosestWhenStill)
			{
				// Snapping waits until speed falls to 15% of the screen width per second.
				if (speed <= Screen.width * 0.15)
				{
					_findClosestWhenStill = false;
					StartLerpingTowardClosest();
				}
			}

			if (_lerpLeft > 0)
			{
				_lerpLeft -= Time.deltaTime;
				if (_lerpLeft > 0)
				{
					// The fraction grows from 0 to 1 over 1.2 s; with 0.6 s left it is 0.5.
					// Lerping from the current position each frame makes it close in faster than
					// linear.
					var totalMagnitude = 1 - _lerpLeft * LerpTimeDivided;
					ScreensContainer.localPosition = Vector3.Lerp(ScreensContainer.localPosition, _lerpTarget, totalMagnitude);
				}

				if (_lerpLeft < 0)
				{
					_lerpLeft = 0;
				}
			}

			var basePosition = transform.position;
			
			var selectedIndex = GetSelectedIndex();
			var deltaTime = Time.deltaTime;
			
			for (var i = 0; i < _layoutElements.Count; i++)
			{
				var element = _layoutElements[i];
				var layoutElement = element.LayoutElement;
				
				var distance = (basePosition.x - layoutElement.transform.position.x);
				
				var scale = MinScale; 

				var rotationSign = Mathf.Sign(distance);
				
				var rot = rotationSign * Zrot;

				var absDistance = Mathf.Abs(distance);
				
				// World-unit distance: at 0 the scale is 0.75 and the tilt 0; at 1.5 the scale is
				// about 0.58 and the tilt about 3.7 degrees; beyond 3 it is 0.4 and 7.5 degrees.
				if (absDistance <= 3)
				{
					var value = 1f - absDistance * 0.33f;
					scale += AddScale * value;
					rot -= Zrot * value * rotationSign;
				}

				var polaroid = element.PolaroidTransform;
				
				if (polaroid == null)
					continue;
				
				var polaroidLocalScale = polaroid.localScale;

				//If velocity is very high, disable opening bounce animation
				if (speed > Screen.width * 1.2 && scale > polaroidLocalScale.x)
				{
					scale = polaroidLocalScale.x; 
				}
				
				var diff = polaroidLocalScale.x - scale;
				
				// The step is the target scale times 3*deltaTime. Going from 0.4 toward 0.75 at
				// deltaTime 0.02 gives 0.4 + 0.75*0.06 = 0.445.
				if (Math.Abs(diff) > 3f * deltaTime)
				{
					scale = polaroidLocalScale.x - scale * 3f * deltaTime * Mathf.Sign(diff);
				}
				
				polaroid.localScale = Vector3.one * scale;

				// Only the first and last elements keep their full tilt.
				if (i > 0 && i < _layoutElements.Count - 1)
				{
					rot *= 0.25f;
				}
				
				if (Math.Abs(rot) < Mathf.Epsilon)
				{
					polaroid.localRotation = Quaternion.identity;
				}
				else
				{
					polaroid.localRotation = Quaternion.AngleAxis(rot, Vector3.forward);
				}
				
				var button = element.PolaroidButton;

				// While scrolling, the selected index is -1, so every button stays enabled.
				button.enabled = i != selectedIndex;

				var inputField = element.PolaroidInputField;

				if (inputField)
				{
					inputField.enabled = !button.enabled;

					// The placeholder fades in or out at 2 alpha per second and shows only on the
					// selected, unfocused, empty field when the scroll is at rest.
					var showPlaceholder = inputField.enabled && !inputField.isFocused && string.IsNullOrEmpty(inputField.text) && speed <= 0f;

					var color = inputField.placeholder.color;
					if (showPlaceholder)
					{					
						if (color.a < 1)
						{
							color.a += deltaTime * 2;
							if (color.a > 1)
							{
								color.a = 1;
							}
						}
					}
					else
					{
						if (color.a > 0)
						{							
							color.a -= deltaTime * 2;
							if (color.a < 0)
							{
								color.a = 0;
							}
						}
					}

					inputField.placeholder.enabled = color.a > 0;
					inputField.placeholder.color = color;
				}
			}
		}

		/// <summary>
		/// Returns Vector3.zero when no positions were recorded.
		/// </summary>
		private Vector3 FindClosestFrom(Vector3 start)
		{
			var closest = Vector3.zero;
			
			var distance = float.PositiveInfinity;
			
			foreach (var position in _positions)
			{
				if (Vector3.Distance(start, position) < distance)
				{
					distance = Vector3.Distance(start, position);
					closest = position;
				}
			}
			
			return closest;
		}

		private void StartLerpingTowardClosest()
		{
			_lerpLeft = LerpTimeSeconds;
			_lerpTarget = FindClosestFrom(ScreensContainer.localPosition);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if (_scrollRect.horizontal)
			{
				_findClosestWhenStill = true;
			}
		}

		public void OnBeginDrag (PointerEventData eventData)
		{
			_attached = true;
			_findClosestWhenStill = false;
			_lerpLeft = 0;
		}

		public void OnDrag (PointerEventData eventData)
		{
			
		}

		public void SnapTo(int index)
		{
			_lerpLeft = LerpTimeSeconds;
			// The index must lie within the pages recorded in Start.
			_lerpTarget = _positions[index];
		}

		/// <summary>
		/// Returns -1 when there are no elements or the scroll has any velocity. Otherwise it
		/// returns the index of the nearest recorded page position, which Update compares with
		/// element indices.
		/// </summary>
		public int GetSelectedIndex()
		{
			if (_layoutElements == null || _layoutElements.Count <= 0)
			{
				return -1;
			}

			var speed = _scrollRect.velocity.magnitude;

			if (speed > 0)
			{
				return -1;
			}
				
			var containerLocation = ScreensContainer.localPosition;

			var closest = 0;
			
			var distance = float.PositiveInfinity;

			for (var i = 0; i < _positions.Count; i++)
			{
				var pos = _positions[i];
				
				if (Vector3.Distance(containerLocation, pos) < distance)
				{
					distance = Vector3.Distance(containerLocation, pos);
					closest = i;
				}
			}

			return closest;
		}

		public GameObject GetPolaroidGameObject(int index)
		{
			return _layoutElements[index].transform.GetChild(0).gameObject;
		}

		/// <summary>
		/// Returns the internal list itself after telling the layout group to stop placing each
		/// element.
		/// </summary>
		public List<CoolMomentsElement> ReleaseAllElements()
		{
			for (int i = 0, l = _layoutElements.Count; i < l; ++i)
			{
				CoolMomentsElement element = _layoutElements[i];
				LayoutElement layout = element.LayoutElement;
				layout.ignoreLayout = true;
			}

			return _layoutElements;
		}
		
		public void ReAttachAllElements()
		{
			for (int i = 0, l = _layoutElements.Count; i < l; ++i)
			{
				CoolMomentsElement element = _layoutElements[i];
				LayoutElement layout = element.LayoutElement;
				layout.ignoreLayout = false;
			}

			_attached = true;
		}

		/// <summary>
		/// Takes world position with z set to 0, but local rotation and local scale.
		/// </summary>
		public List<MiniTransform> CurrentElementTransforms()
		{
			var transforms = new List<MiniTransform>(_layoutElements.Count);

			for (int i = 0, l = _layoutElements.Count; i < l; ++i)
			{
				CoolMomentsElement element = _layoutElements[i];
				LayoutElement layout = element.LayoutElement;
				var lTransform = new MiniTransform
				{
					Position = layout.transform.position,
					Rotation = layout.transform.localRotation,
					Scale = layout.transform.localScale
				};

				lTransform.Position.z = 0;
				
				transforms.Add(lTransform);
			}

			return transforms;
		}
	}
	
	public class MiniTransform
	{
		public Vector3 Position;
		public Vector3 Scale;
		public Quaternion Rotation;
	}
}
