/*
 * Drops a row of cloud sprites from above the top edge of the main camera's view, holds them there
 * for a while, then lifts them back out. Play builds a container parented to the camera, makes the
 * clouds once and restarts the timers. Each Update advances the timers and places every cloud. The
 * drop follows the sine of _sinTimer: PI (sine 0) is the hidden rest value and PI/2 is the lowest
 * point.
 */
using UnityEngine;
using System.Collections.Generic;

namespace com.syvefen.fra.powerups.animation 
{
	public class SnowstormAnimation : IPowerupAnimation 
	{
		#region SETTINGS
		private const int NUM_CLOUDS = 10;
		private const int SORTING_ORDER_START = 100;
		private const int NUM_SORTED = 10;
		#endregion 

		#region PUBLIC
		public Sprite Cloud;
		public float Plateau = 2.0f;
		public Color CloudColor = Color.white;
		#endregion 
		
		#region PRIVATE
		private float Height = 2.0f;
		private float Movement = 1.5f;
		private float CloudMovement = 0.5f;
		private float _plateau;
		private float _cloudMovementTimer;
		private float _sinTimer = Mathf.PI;
		private GameObject _container;
		private float _viewportWorldHeight;
		private float _viewportWorldWidth;
		private List<SpriteRenderer> _clouds = new List<SpriteRenderer>();
		#endregion

		#region Unity Methods
		void Awake()
		{
			LoadMeasurements(true);
		}
		void Start()
		{
			LoadMeasurements();
		}
		void OnDestroy()
		{
			for (int i=0; i<_clouds.Count; i++)
			{
				if (_clouds[i])
				{
					Destroy(_clouds[i].gameObject);
				}
			}
		}
		void Update()
		{
			UpdateTimers();
			UpdateMovement(_clouds);
		}
		#endregion

		#region PUBLIC OVERIDES
		public override void Hide()
		{
			Return();
		}
		#endregion 

		#region PRIVATE METHODS
		/// <summary>
		/// Measures the main camera's visible world width and height. With no main camera the old
		/// values stay. A width near zero logs a warning, because every cloud would then share one
		/// x apart from its sway.
		/// </summary>
		void LoadMeasurements(bool ignoreWarning = false)
		{
			if (Camera.main)
			{
				_viewportWorldWidth = Camera.main.ViewportToWorldPoint(new Vector2(1,0)).x - Camera.main.ViewportToWorldPoint(new Vector2(0,0)).x;
				_viewportWorldHeight = Camera.main.ViewportToWorldPoint(new Vector3(1,1)).y - Camera.main.ViewportToWorldPoint(new Vector3(1,0)).y;
			}
			if (Mathf.Approximately(_viewportWorldWidth, 0))
			{
				Debug.LogWarning("Using Backup Cloudformation initialization: If on LIVE tell JORDAN : Can happen if loading straight into a level and firing a cloud animation right away");
			}
		}
		/// <summary>
		/// While _plateau counts down, _sinTimer is steered toward PI/2 at 3 radians per second.
		/// From PI it falls by about 1.57 in roughly half a second, and once it goes below PI/2 it
		/// is pushed back to at least PI/2. After the plateau it rises again until UpdateMovement
		/// clamps it at PI.
		/// </summary>
		void UpdateTimers()
		{
			float speed = Time.deltaTime * 3;
			if (_plateau > 0)
			{
				_plateau -= Time.deltaTime;
				if (_sinTimer < Mathf.PI/2f)
				{
					_sinTimer += speed;
					_sinTimer = Mathf.Max(Mathf.PI/2f, _sinTimer);
				}
				if (_sinTimer > Mathf.PI/2f)
				{
					_sinTimer -= speed;
				}
			}else{
				_sinTimer += speed;
			}
			_cloudMovementTimer += Time.deltaTime;
		}
	
		/// <summary>
		/// Once _sinTimer passes PI it is clamped there and the clouds are left where they are.
		/// With 10 clouds and a view 10 units wide, cloud i is set at x = i - 5, so from -5 to 4,
		/// plus a sway of up to 0.5.
		/// </summary>
		void UpdateMovement(List<SpriteRenderer> list)
		{
			if (_sinTimer > Mathf.PI)
			{
				_sinTimer = Mathf.PI;
				return;
			}
			for (int i=0; i<list.Count; i++)
			{
				Vector3 targetPosition = _container.transform.position;
				targetPosition.x += i/(float)(list.Count) * _viewportWorldWidth - _viewportWorldWidth/2f;
				targetPosition.x += Mathf.Sin(_cloudMovementTimer + i) * CloudMovement;
				targetPosition.y += _viewportWorldHeight/2f + Height;
				targetPosition.y -= Mathf.Sin(_sinTimer) * Movement;
				// Sorting order 100 gives 1.0 and 109 gives 0.1, so clouds drawn further back drop
				// further, which adds depth.
				float sortingOrder = 1f - ((list[i].sortingOrder - SORTING_ORDER_START)/10f);
				targetPosition.y -= Mathf.Sin(_sinTimer) * sortingOrder;
				targetPosition.z += 1f;
				list[i].transform.position = targetPosition;
			}
		}
		void CreateClouds() 
		{
			if (_clouds.Count == 0)
			{
				for (int i=0; i<NUM_CLOUDS; i++)
				{
					SpriteRenderer r = CreateCloud().GetComponent<SpriteRenderer>();
					r.transform.SetParent(_container.transform);
					_clouds.Add(r);
				}
			}
			UpdateMovement(_clouds);
		}
		void CreateCloudContainer()
		{
			if (_container == null)
			{
				_container = new GameObject("Clouds");
				Vector3 newPosition = Camera.main.transform.position;
				_container.transform.position =  newPosition;
				_container.transform.SetParent(Camera.main.transform);
			}
		}
		void BeginTimers()
		{
			if (_sinTimer > Mathf.PI)
			{
				_sinTimer = 0;
			}
			_plateau = Plateau;
		}
		#endregion 

		#region PUBLIC METHODS
		public override void Play(string animationName, GameObject go, Powerup powerup)
		{
			CreateCloudContainer();
			CreateClouds();
			BeginTimers();
			base.Play(animationName, go, powerup);
		} 
		GameObject CreateCloud()
		{
			GameObject cloud = new GameObject("Cloud");
			SpriteRenderer sr = cloud.AddComponent<SpriteRenderer>();
			sr.sprite = this.Cloud;
			sr.sortingLayerName = "Foreground";
			// Integer Random.Range excludes the max, so the layer is 0 to 9. That gives sorting
			// order 100 to 109 and a brightness factor from 0.5 to 1.4. Alpha is restored
			// afterwards so only the colour changes.
			int sortingLayer = Random.Range(0,NUM_CLOUDS);
			sr.sortingOrder = SORTING_ORDER_START + sortingLayer;
			Color c = CloudColor;
			c *= 0.5f + sortingLayer/(float)(NUM_CLOUDS);
			c.a = CloudColor.a;
			sr.color = c;
			cloud.transform.SetParent(_container.transform);
			return cloud;
		}
		#endregion
	}
}
