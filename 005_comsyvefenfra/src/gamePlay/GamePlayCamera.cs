/*
 * Keeps one orthographic gameplay camera sized so that a fixed world width stays visible whatever
 * the screen shape, and moves it to follow a static Target plus an offset. RequestCameraUpdate, a
 * CameraState change, or a pending flag seen in Update all lead to UpdateCameraSize. That method
 * picks an offset and a size modifier from the game mode and player state, sets orthographicSize,
 * flags the underwater renderer and caches the view size in world units. LateUpdate moves the
 * camera only while InGame is true and a Target is set, then advances parallax.
 */
using com.syvefen.fra.scenes;
using com.syvefen.fra.utils;

using UnityEngine;

namespace com.syvefen.fra.gamePlay
{
	public class GamePlayCamera : MonoBehaviour
    {
		/// <summary>
		/// World units that should span the visible width in the normal state.
		/// </summary>
		private const float TargetWidth = 13.34f;
		/// <summary>
		/// Fraction of TargetWidth shown in POSTGAME, which zooms in: 13.34 * 0.598 ≈ 7.98 units
		/// across.
		/// </summary>
		private const float PostGameTargetWidthPerc = 0.598f;

		/// <summary>
		/// Offset added to Target's position. SetCameraData overwrites it with one of the presets
		/// on every size update, so a value set from outside lasts only until the next update.
		/// </summary>
		public Vector3 Offset = new Vector3(1.75f, 0.87f, -6.63f);
		public Vector3 NormalOffset = new Vector3(1.75f, 0.87f, -6.63f);
		public Vector3 ArenaEliminationTargetOffset = new Vector3(0f, 0f, -6.63f);
		public Vector3 SpectateCameraOffset;

		private Camera _mainCamera;
		/// <summary>
		/// Multiplier on orthographic size while the main player is eliminated in Arena; values
		/// above 1 widen the view.
		/// </summary>
		public float ArenaEliminationTargetSize;
		private float _targetSizeModifier;
        
		private float _targetwidth;
		/// <summary>
		/// Cached landscape aspect, width over height, inverted when below 1.
		/// </summary>
		private float _aspect;

		private ECameraState _cameraState;
        public enum ECameraState
		{
			NORMAL,
			POSTGAME
		}
        
        public static float ViewportWorldWidth;
        public static float ViewportWorldHeight;

        public bool InGame { get; private set; }

        /// <summary>
        /// Setting the state resizes the camera at once instead of waiting for a request.
        /// </summary>
        private ECameraState CameraState
        {
            get { return _cameraState; }
            set
            {
                _cameraState = value;
                UpdateCameraSize();
            }
        }
        
        public static Transform Target = null;
        public static Vector3 ScreenshotOffset = new Vector3(0, 1.0f, -6.63f);

        public static GamePlayCamera Instance = null;
        /// <summary>
        /// Lets a request made before any instance exists be applied on that instance's first
        /// Update.
        /// </summary>
        private static bool _updateRequest = false;

		private void Awake()
		{
			_mainCamera = GetComponent<Camera>();
			_targetSizeModifier = 1f;

			Instance = this;
			SetAspect();
		}

		private void Start()
		{
			RequestCameraUpdate();
		}

		public static void SetCameraState(ECameraState state, bool active = true)
		{
			// With active false, the requested state is ignored and NORMAL is restored.
			if (!Instance) return;

			if (!active)
			{
				Instance.CameraState = ECameraState.NORMAL;
			}
			else
			{
				Instance.CameraState = state;
			}
		}

		public static void IsInGame(bool b)
        {
            RequestCameraUpdate();

            if (Instance)
            {
                Instance.InGame = b;

                // Leaving the game parks the camera at (0, 0, -1), and UpdatePosition stops
                // following the target.
                if (!Instance.InGame)
                {
                    Instance.transform.position = new Vector3(0, 0, -1);
                }
            }
        }

        public static Vector3 GetSharedCameraTargetPosition()
        {
            // Falls back to the main camera without an instance, and to this camera's own position
            // without a Target.
            if (!Instance)
            {
                return Camera.main.transform.position;
            }

            if (Target)
            {
                return Target.transform.position + Instance.Offset;
            }

            return Instance.transform.position;
        }

        private void UpdatePosition()
        {
            if (Target != null && InGame)
            {
                transform.position = GetSharedCameraTargetPosition();
            }
        }

        private void LateUpdate()
        {
            // Follows the target after it has moved this frame, and parallax then reads the new
            // camera position.
            UpdatePosition();
            Parallax.ParallaxUpdate();
        }

        private void Update()
        {
            if (_updateRequest)
            {
                UpdateCameraSize();
            }
        }

        public static void RequestCameraUpdate()
        {
            _updateRequest = true;
            if (Instance)
            {
                Instance.UpdateCameraSize();
            }
        }

        private void LoadViewportMeasurements()
        {
            if (Camera.main)
            {
                // Width is measured along the bottom edge and height along the right edge of
                // Camera.main.
                ViewportWorldWidth = (Camera.main.ViewportToWorldPoint(new Vector2(1, 0)) - Camera.main.ViewportToWorldPoint(new Vector2(0, 0))).x;
                ViewportWorldHeight = (Camera.main.ViewportToWorldPoint(new Vector3(1, 1)) - Camera.main.ViewportToWorldPoint(new Vector3(1, 0))).y;
            }
        }

        private void UpdateCameraSize()
        {
            _updateRequest = false;
            // The size is set before measuring, so the static measurements reflect the new size.
            UpdateDynamicCameraSize();
            LoadViewportMeasurements();
        }

		private void SetAspect()
		{
			// Only the first call computes a value. For example, a portrait aspect of 0.5625
			// becomes 1 / 0.5625 ≈ 1.778.
			if (_aspect <= 0)
			{
				_aspect = _mainCamera.aspect;

				if (_aspect < 1)
				{
					_aspect = 1 / _aspect;
				}
			}
		}

        private void UpdateDynamicCameraSize()
		{
			SetCameraData();
			// This half-height shows _targetwidth across: 13.34 / (1.778 * 2) ≈ 3.75, and 2 * 3.75
			// * 1.778 ≈ 13.34, then scaled by the modifier.
			_mainCamera.orthographicSize = (_targetwidth / (_aspect * 2)) * _targetSizeModifier;

            if (UnderwaterRender.Instance)
            {
                UnderwaterRender.Instance.FlagForResetup();
            }
        }

        private void SetCameraData()
		{
			if (GameController.Instance && GameController.GameMode == com.syvefen.fra.model.GameMode.Arena && GameController.Instance.IsSpectating)
			{
				// While spectating in Arena, the size modifier keeps whatever value was set last.
				Offset = SpectateCameraOffset;
			}
			else
			{
                // ReSharper disable once PossibleNullReferenceException
                if (GameController.MainPlayer && GameController.GameMode == com.syvefen.fra.model.GameMode.Arena && GameController.MainPlayer.FinishState == FinishState.Eliminated)
				{
					// An eliminated main player in Arena gets the elimination size and offset;
					// every other case restores the normal offset and an unscaled size.
					_targetSizeModifier = ArenaEliminationTargetSize;
					Offset = ArenaEliminationTargetOffset;
				}
				else
				{
					Offset = NormalOffset;
					_targetSizeModifier = 1f;
				}
			}

			// Width is reset from the constant each time, so the POSTGAME factor never compounds.
			_targetwidth = TargetWidth;
			if (CameraState == ECameraState.POSTGAME)
			{
				_targetwidth *= PostGameTargetWidthPerc;
			}
	    }
	}
}
