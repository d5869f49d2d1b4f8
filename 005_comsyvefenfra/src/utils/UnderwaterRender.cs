/*
 * Drives an underwater effect. A secondary camera renders into a screen-sized RenderTexture, which
 * is shown through the separator sprite. Each LateUpdate the component picks the water
 * BoxCollider2D that the view overlaps horizontally and moves the separator and foreground quads
 * to the camera and water line. It then pushes cut-off, fade and wave values to their materials.
 * Setup derives cached view sizes from the main camera and reruns after FlagForResetup. The static
 * ShouldReloadLevelAreaEffects flag makes the next frame rescan the scene for water areas.
 */
using UnityEngine;

using com.syvefen.fra.gamePlay;
using com.syvefen.fra.gamePlay.objects;
using System.Collections.Generic;

namespace com.syvefen.fra.utils
{
	public class UnderwaterRender : MonoBehaviour
	{
		public static UnderwaterRender Instance;
		public static bool ShouldReloadLevelAreaEffects;      //We use this because calling the static find function is quite making a big difference on performance on bigger levels, so we can invalidate the cache when we realize we might have new values in this static classes

		private Camera _camera;
		private Camera _mainCamera;

		private RenderTexture _renderTexture;
		public SpriteRenderer UnderwaterSeparator;
		public Transform UnderWaterSeparatorTransform;
		public Material MaterialToUse;
		public float WaterLine;
		public Transform UnderWaterForefrontTransform;
		public SpriteRenderer UnderwaterForeground;
		public float WaveTimeScale = 0.15f;
		private float _sinWave;
		private bool _setup;

		private LevelForceAreaEffect[] _levelAreaEffects;
		private List<BoxCollider2D> _waterColliders;
		private BoxCollider2D _activeCollider;

		private float _cameraXAdd;
		/// <summary>
		/// _cameraXAdd is half the main view's width, and this field is one over the full width,
		/// mapping a world x distance onto a 0..1 fraction of the view.
		/// </summary>
		private float _cameraXAddDivision;
		private float _unitsInCutOffHeight;
		private float _startCutOff = 0.1f;

		void Awake()
		{

			// A duplicate instance removes only this component, not its GameObject.
			if(Instance && Instance != this)
			{
				Destroy(this);
				return;
			}

			Instance = this;
		}

		void Start()
		{
			_setup = false;
			FindAllWaterAreaEffects();
			ShouldReloadLevelAreaEffects = false;

			int width = Screen.width;
			int height = Screen.height;

			_camera = GetComponent<Camera>();
			_renderTexture = new RenderTexture(width, height, 32, RenderTextureFormat.ARGB32);

			_camera.targetTexture = _renderTexture;

			MaterialPropertyBlock block = new MaterialPropertyBlock();
			block.SetTexture("_MainTex", _renderTexture);
			UnderwaterSeparator.SetPropertyBlock(block);

			// The material's initial FadeInHeight is kept as the full fade band height, later
			// scaled per frame.
			_startCutOff = UnderwaterSeparator.material.GetFloat("FadeInHeight");

			_mainCamera = Camera.main;
		}

		private void FindAllWaterAreaEffects()
		{
			_levelAreaEffects = Object.FindObjectsOfType<LevelForceAreaEffect>();
			_waterColliders = new List<BoxCollider2D>();

			for(int i = 0; i < _levelAreaEffects.Length; i++)
			{
				LevelForceAreaEffect effect = _levelAreaEffects[i];

				if(effect.EffectType == LevelAreaEffect.Water)
				{
					_waterColliders.Add(effect.GetComponent<BoxCollider2D>());
				}
			}
		}

		void LateUpdate()
		{
			if(!_setup)
			{
				Setup();
			}

            CalculateWaterBodiesForCamera();

            SetUnderWaterQuadsAndShadersByCameraPos(GamePlayCamera.GetSharedCameraTargetPosition());

            // The underwater camera renders only while a water collider is active.
            _camera.enabled = _activeCollider != null;
		}

		public void Setup()
		{
			_setup = true;

			// With orthographicSize 5 and aspect 1.6, oSize is 10 and width is 16, giving
			// _cameraXAdd 8 and _cameraXAddDivision 1/16.
			double oSize = _mainCamera.orthographicSize * 2;
			double width = oSize * _mainCamera.aspect;

			UnderWaterSeparatorTransform.localScale = new Vector3((float)width, (float)oSize, 1);
			UnderWaterForefrontTransform.localScale = new Vector3((float)width, (float)oSize * 0.1f, 1);

			_camera.orthographicSize = _mainCamera.orthographicSize;

			_cameraXAdd = (float)(width * 0.5);
			_cameraXAddDivision = 1f / (2f * _cameraXAdd);

			_unitsInCutOffHeight = (float)(oSize * _startCutOff);
		}

		public void CalculateWaterBodiesForCamera()
		{
			if(ShouldReloadLevelAreaEffects)
			{
				// The flag is cleared before rescanning, so one request triggers a single scan.
				ShouldReloadLevelAreaEffects = false;
				FindAllWaterAreaEffects();
			}

			// Only one collider is active at a time; once one is found, it is only tested for exit
			// until it is left.
			if(_activeCollider == null)
			{
				CheckIfCrossingWaterCollider();
			}
			else
			{
				CheckIfExitedWater();
			}
		}

		public void SetUnderWaterQuadsAndShadersByCameraPos(Vector3 cameraPosition)
		{
			_camera.transform.position = cameraPosition;

			bool isActive = _activeCollider != null;
			UnderwaterForeground.enabled = isActive;
			UnderwaterSeparator.enabled = isActive;

			if(isActive)
			{

				Vector3 newPosition = UnderWaterSeparatorTransform.transform.position;
				newPosition.x = cameraPosition.x;
				newPosition.y = cameraPosition.y;
				UnderWaterSeparatorTransform.transform.position = newPosition;

				float yDelta = newPosition.y - WaterLine;

				// Subtracting yDelta leaves y equal to WaterLine, so the foreground quad sits on
				// the water surface.
				newPosition.y = newPosition.y - yDelta;
				newPosition.z = UnderWaterForefrontTransform.position.z;
				UnderWaterForefrontTransform.transform.position = newPosition;

				float cutOffMinX = GetCutOffMinX();
				float cutOffMaxX = GetCutOffMaxX();

				UnderwaterSeparator.material.SetFloat("CutOffXMin", cutOffMinX);
				UnderwaterSeparator.material.SetFloat("CutOffXMax", cutOffMaxX);

				UnderwaterForeground.material.SetFloat("CutOffXMin", cutOffMinX);
				UnderwaterForeground.material.SetFloat("CutOffXMax", cutOffMaxX);

				// With yDelta 0 the cut-off is 0.5; with yDelta equal to orthographicSize it is 0;
				// beyond twice the size it is forced to 0 or 1.
				if(yDelta > _mainCamera.orthographicSize*2)
				{
					UnderwaterSeparator.material.SetFloat("CutOff", 0);
				}
				else if(yDelta < -_mainCamera.orthographicSize*2)
				{
					UnderwaterSeparator.material.SetFloat("CutOff", 1);
				}
				else
				{
					UnderwaterSeparator.material.SetFloat("CutOff", 0.5f-(yDelta/_mainCamera.orthographicSize)*0.5f);
				}

				float height = _startCutOff;

				float maxPos = WaterLine;
				float minPos = WaterLine -_unitsInCutOffHeight;

				float cameraMaxY = cameraPosition.y + _camera.orthographicSize;

				// When the view's top edge lies inside the band below the water line, the fade
				// shrinks: top edge halfway up the band gives half of _startCutOff.
				if(cameraMaxY <= maxPos && cameraMaxY >= minPos)
				{
					float amount = (cameraMaxY-minPos)/_unitsInCutOffHeight;

					height *= amount;
				}
				else if(yDelta < -(_unitsInCutOffHeight + _camera.orthographicSize))
				{
					height = 0;
				}

				UnderwaterSeparator.material.SetFloat("FadeInHeight", height);

				_sinWave += Time.deltaTime * WaveTimeScale;
				UnderwaterForeground.material.SetFloat("SinWave", _sinWave);
			}

		}
		public void RenderUnderwaterCamera()
		{
			_camera.Render();
		}

		public void FlagForResetup()
		{
			_setup = false;
		}

		private void CheckIfCrossingWaterCollider()
		{
			// This reads this object's position, which SetUnderWaterQuadsAndShadersByCameraPos set
			// during the previous LateUpdate.
			float cameraXMin = transform.position.x - _cameraXAdd;
			float cameraXMax = transform.position.x + _cameraXAdd;

			for(int i = 0; i < _waterColliders.Count; i++)
			{
				BoxCollider2D collider = _waterColliders[i];

				Vector3 colliderPosition = collider.transform.position;
				Vector2 offset = collider.offset;
				Vector2 size = collider.size;
				// maxX is the view's right edge measured from the collider's left edge, and it
				// counts only within 0 to size.x. A collider is chosen only when a view edge falls
				// inside its span.
				float maxX = cameraXMax - (colliderPosition.x + offset.x - (size.x *0.5f));
				bool inMaxXRange = maxX >= 0 && maxX <= size.x;

				float minX = cameraXMin - (colliderPosition.x + offset.x - (size.x *0.5f));
				bool inMinXRange = minX >= 0 && minX <= size.x;



				if(inMaxXRange || inMinXRange)
				{
					_activeCollider = collider;
					// WaterLine is the top edge of the box, and the first matching collider wins.
					WaterLine = colliderPosition.y + offset.y + size.y *0.5f;
					break;
				}
			}
		}

		private float GetCutOffMinX()
		{
			float cameraXMin = transform.position.x - _cameraXAdd;

			Vector3 colliderPosition = _activeCollider.transform.position;
			Vector2 offset = _activeCollider.offset;
			Vector2 size = _activeCollider.size;

			// The view's left edge inside the water gives 0. Otherwise, with width 16 and the
			// collider's left edge 2 units right of centre, 1 - (8 - 2)/16 = 0.625.
			if(cameraXMin > colliderPosition.x + offset.x - (size.x *0.5f))
			{
				return 0;
			}

			float cameraXMax = transform.position.x + _cameraXAdd;

			return 1 - (cameraXMax - (colliderPosition.x + offset.x - (size.x *0.5f))) * _cameraXAddDivision;
		}

		private float GetCutOffMaxX()
		{
			float cameraXMax = transform.position.x + _cameraXAdd;

			Vector3 colliderPosition = _activeCollider.transform.position;
			Vector2 offset = _activeCollider.offset;
			Vector2 size = _activeCollider.size;

			// This mirrors GetCutOffMinX: 1 while the view's right edge is still inside the water,
			// otherwise 1 minus the overshoot as a fraction of view width.
			if(cameraXMax < colliderPosition.x + offset.x + (size.x *0.5f))
			{
				return 1;
			}

			return 1 - (cameraXMax - (colliderPosition.x + offset.x + (size.x *0.5f))) * _cameraXAddDivision;
		}

		private void CheckIfExitedWater()
		{
			float cameraXMin = transform.position.x - _cameraXAdd;

			Vector3 colliderPosition = _activeCollider.transform.position;
			Vector2 offset = _activeCollider.offset;
			Vector2 size = _activeCollider.size;

			float cutOffMin = cameraXMin - (colliderPosition.x + offset.x + (size.x *0.5f));

			float cameraXMax = transform.position.x + _cameraXAdd;

			bool maxExitedCollider = cameraXMax < colliderPosition.x + offset.x - (size.x *0.5f);

			// The collider is dropped once the view's left edge passes its right edge, or the
			// view's right edge is left of its left edge.
			if((cutOffMin >= 0) || maxExitedCollider)
			{
				_activeCollider = null;
			}
		}

		void OnDestory()
		{
			Instance = null;
		}

        /// <summary>
        /// Setup is rerun and the quads are placed at the screenshot position before rendering
        /// immediately, so the capture does not depend on the next LateUpdate.
        /// </summary>
        public void PrepareForScreenshot(Vector3 screenshotCameraPosition)
        {
            Setup();
            SetUnderWaterQuadsAndShadersByCameraPos(screenshotCameraPosition);
            Instance.RenderUnderwaterCamera();
        }
	}
}
