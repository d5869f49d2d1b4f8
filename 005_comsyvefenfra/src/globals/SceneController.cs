/*
 * Drives the main-menu horizontal scroll between registered ChangeScene positions. Each frame
 * while the main menu is loaded, touch input is read from a ScrollRect whose normalized position
 * maps to a scroll range of -2 to 2, and on release the scroll snaps to a whole-number position.
 * TargetScroll is where the view is heading and CurrentScroll eases toward it; both are clamped to
 * the bounds set by registered scroll buttons. The eased scroll picks a background position by
 * interpolating between the two nearest scenes' BackgroundTarget values, and Update applies it to
 * Background.Reference. A scene queued by RegisterAutoload is scrolled to when its ChangeScene
 * registers.
 */
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.notifications;
using com.syvefen.fra.scenes;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace com.syvefen.fra.globals
{
    public class SceneController : MonoBehaviour
    {
        private float _currentScroll;
        public float CurrentScroll
        {
            get { return _currentScroll; }
            // The setter clamps to the registered bounds widened by 0.01 on each side; with no
            // scroll buttons registered the bounds stay at 0, so any value ends up in -0.01 to
            // 0.01.
            private set { _currentScroll = ScrollBoundsClamp(value, 0.01f); }
        }
        private float _targetScroll;
        public float TargetScroll
        {
            get { return _targetScroll; }
            private set { _targetScroll = ScrollBoundsClamp(value, 0.01f); }
        }
        /// <summary>
        /// Both bounds start at 0 and only grow, so the allowed range always contains 0; see
        /// CalculateScrollBounds.
        /// </summary>
        private float _maxScroll;
        private float _minScroll;
        private float _scrollSpeed = 6;

        /// <summary>
        /// Every ChangeScene passed to RegisterScroll, in registration order; searched by scroll
        /// value and by target scene.
        /// </summary>
        private List<ChangeScene> _scrollInfo = new List<ChangeScene>();
        public List<ChangeScene> ScrollInfo
        {
            get { return _scrollInfo; }
        }
        private Vector3 _worldPosition;
        /// <summary>
        /// Static so a pending auto-load survives this component being destroyed and recreated; set
        /// by RegisterAutoload and cleared once the matching scene registers.
        /// </summary>
        private static bool AutoSceneLoad = false;
        private static ChangeScene.LoadableScene AutoLoadScene;
        public float InputScrollSnapThreshold = 0.01f;
        /// <summary>
        /// Fraction of a step the view must be dragged past a whole position before release moves
        /// on instead of snapping back; see ShouldSnap.
        /// </summary>
        public float SwipeThresholdPerc = 0.10f;

        private static SceneController _instance;
        public static SceneController Instance
        {
            // A destroyed instance tests false, so a fresh GameObject with this component is
            // created, and its Awake assigns _instance.
            get { return (!!_instance) ? _instance : new GameObject().AddComponent<SceneController>(); }
            private set { _instance = value;  }
        }

        public static ScrollRect ScrollScenesRect;
        private float _inputDelta = 0;
        /// <summary>
        /// Seconds left during which touch scrolling is ignored; set from a BlockScrollInput hit
        /// and counted down in Update.
        /// </summary>
        private float _blockScrollTimer = 0;

        /// <summary>
        /// Registers this object with Singularity so ShutdownRestart recreates it, and starts at
        /// scroll 0, the position IsAtMainMenu checks.
        /// </summary>
        public void Awake()
        {
            name = "SceneController";
            Instance = this;
            Singularity.LoadForShutdownRestart(gameObject);

            TargetScroll = 0;
            CurrentScroll = 0;
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        private void Start()
        {
        }

        public void Update()
        {
            if (SceneIsLoaded.MainMenu())
            {
                // Counts down by frame time without going below zero; when already zero the clamp
                // range is 0 to 0.
                _blockScrollTimer = Mathf.Clamp(_blockScrollTimer - Time.deltaTime, 0, _blockScrollTimer);

                if (Camera.main != null)
                {
                    UpdateAnchors();
                    if (ScrollScenesRect != null)
                        ScrollScenesRect.enabled = !(ForceClickOverlay.LockDown || IsFindingGame());

                    // Order matters: input and snapping set TargetScroll first, UpdateScroll then
                    // eases CurrentScroll, and UpdateBackground applies the resulting position.
                    UpdateScrollRect();
                    UpdateScroll();
                    UpdateBackground();
                }
            }
        }

        public float GetScrollRectScroll()
        {
            if (ScrollScenesRect == null) return 0;
            // Maps the normalized position 0..1 to scroll -2..2; for example 0.75 gives 1.
            var scroll = (ScrollScenesRect.horizontalNormalizedPosition * 4) - 2;
            return scroll;
        }

        public void SetScrollRectScroll(float scroll, bool updateTargetScroll = false)
        {
            if (ScrollScenesRect)
                ScrollScenesRect.horizontalNormalizedPosition = 0.25f * (scroll + 2);

            if (updateTargetScroll)
            {
                TargetScroll = scroll;
                LoadScrollScene(scroll);
            }
        }

        private void LoadScrollScene(float scroll)
        {
            // Each ChangeScene decides for itself whether this scroll value requires loading its
            // scene.
            for (int i = 0; i < _scrollInfo.Count; i++)
                _scrollInfo[i].LoadScrollSceneIfNeeded(scroll);
        }

        private void UpdateInpuDelta()
        {
            var ourDelta = SingleTouchInput.getInputDelta().x;
            // Only a non-zero horizontal delta is kept, so _inputDelta still holds the direction
            // of the last real movement if the finger stops before release; UpdateSnap relies on
            // it.
            if (Mathf.Abs(ourDelta) >= float.Epsilon)
                _inputDelta = ourDelta;
        }

        private void UpdateTouch()
        {
            // While dragging, the ScrollRect leads: its position becomes the target, and
            // CurrentScroll is set straight to it so UpdateScroll adds no easing.
            ScrollScene(GetScrollRectScroll());
            UpdateInpuDelta();

            CurrentScroll = TargetScroll;

            // Scenes start loading as soon as the drag is past the swipe threshold, before release
            // commits the snap.
            if (ShouldSnap())
                LoadScrollScene(CurrentScroll);
        }

        private bool ShouldSnap()
        {
            // Distance up to the next whole position: 0.3 gives 0.7, 0.95 gives 0.05 and a whole
            // value gives 0. With the default threshold of 0.10 only distances between 0.10 and
            // 0.90 count as a swipe, so 0.3 returns true and 0.95 false.
            var scrollValue = Mathf.Ceil(CurrentScroll) - CurrentScroll;

            if (scrollValue > (1 - SwipeThresholdPerc) || scrollValue < SwipeThresholdPerc) return false;
            return true;
        }

        private void UpdateSnap()
        {
            // Runs only while the target lies between whole positions; once it is set to an
            // integer below, later frames skip this block, so OnSnap plays once per release.
            if (Mathf.Abs(TargetScroll - Mathf.Round(TargetScroll)) > float.Epsilon)
            {
                var scrollValue = Mathf.Ceil(CurrentScroll) - CurrentScroll;

                if (!ShouldSnap())
                {
                    // Not far enough for a swipe: return to the nearest whole position, e.g. 0.05
                    // (distance 0.95) goes to 0 and 0.93 (distance 0.07) goes to 1.
                    TargetScroll = scrollValue > .5f ? Mathf.FloorToInt(CurrentScroll) : Mathf.CeilToInt(CurrentScroll);
                }
                else
                {
                    OnSnap();
                    // A swipe: move one step in the direction of the last drag, so at 0.3 a
                    // negative delta targets 0 and a non-negative delta targets 1.
                    TargetScroll = _inputDelta < 0 ? Mathf.FloorToInt(CurrentScroll) : Mathf.CeilToInt(CurrentScroll);
                }
            }

            // CurrentScroll follows the ScrollRect here, and UpdateScroll then eases it toward the
            // new target.
            CurrentScroll = GetScrollRectScroll();
        }

        private void OnSnap()
        {
            MainMenu.PlaySwipe();
        }

        private void UpdateScrollRect()
        {
            // Touch drives scrolling only when no scene holds an input lock and no
            // BlockScrollInput pause is running; otherwise the release path snaps.
            if (SingleTouchInput.hasInput() && BaseScene.InputLockCount == 0 && _blockScrollTimer <= 0)
            {
                // Touches over a ChangeScene button, or over a BlockScrollInput, which also starts
                // the block timer, do not scroll.
                if (!IsInputOverUIType(typeof(ChangeScene)))
                    UpdateTouch();
            }
            else
            {
                UpdateSnap();
            }

            SetBackground(GetWorldPosition(GetScrollRectScroll()));
        }

        public bool IsFindingGame()
        {
            var findGameScene = SceneManager.GetSceneByName("findinggame");
            var findArenaScene = SceneManager.GetSceneByName("findingarena");
            if (findGameScene.isLoaded || findArenaScene.isLoaded) return true;

            return false;
        }


        public bool IsAtMainMenu()
        {
            // Checks the target rather than the current position, so this is true as soon as a
            // scroll back to 0 begins.
            return Mathf.Abs(_targetScroll) < float.Epsilon;
        }

        private void UpdateScroll()
        {
            // Once close enough, lands exactly on the target and skips updating the background and
            // ScrollRect.
            if (Mathf.Approximately(Mathf.Abs(TargetScroll - CurrentScroll), 0))
            {
                CurrentScroll = TargetScroll;
                return;
            }

            var totalScroll = TargetScroll - CurrentScroll;
            var dir = totalScroll > 0;

            // Moves a fixed share of the remaining gap per second: with a gap of 1, speed 6 and a
            // 1/60 s frame the step is 0.1, and steps shrink as the gap closes.
            CurrentScroll += (totalScroll) * Time.deltaTime * _scrollSpeed;
            // A long frame can step past the target; comparing against the starting direction
            // clamps it back onto the target.
            if ((CurrentScroll > TargetScroll && dir) || (TargetScroll > CurrentScroll && !dir))
                CurrentScroll = TargetScroll;

            SetBackground(GetWorldPosition(CurrentScroll));
            SetScrollRectScroll(CurrentScroll);
        }

        private void UpdateAnchors()
        {
            for (int i = 0; i < ScrollAnchor.Anchors.Count; i++)
            {
                var anchor = ScrollAnchor.Anchors[i];
                // Each anchor goes under the ScrollScene container for its scroll value, and
                // zeroed offsets make its edges match its anchors in the new parent.
                var container = com.syvefen.fra.ui.ScrollScene.GetScrollScene(anchor.Scroll);

                // Reparenting happens only when the container exists and differs from the current
                // parent, so settled anchors are left alone.
                if (container && anchor.transform.parent != container.transform)
                {
                    anchor.transform.SetParent(container.transform);
                    anchor.RectTransform.offsetMax = Vector2.zero;
                    anchor.RectTransform.offsetMin = Vector2.zero;
                }
            }
        }
        
        private void UpdateBackground()
        {
            var diff = _worldPosition - Background.Reference;

            // Moves below a squared distance of 0.000001, that is 0.001 units, are skipped.
            if (diff.sqrMagnitude < 0.000001f)
                return;

            Background.Reference += diff;
        }

        public bool ScrollToScene(ChangeScene.LoadableScene scene)
        {
            // Uses the first registered ChangeScene whose target scene matches, and returns true
            // when one is found even if ScrollScene ignores the request as already close.
            for (int i = 0; i < Instance.ScrollInfo.Count; i++)
            {
                ChangeScene s = Instance.ScrollInfo[i];
                if (s.sceneToEnter == scene)
                {
                    ScrollScene(s.Scroll);
                    return true;
                }
            }
            return false;
        }

        public bool ScrollScene(float wantedScroll)
        {
            // Requests within InputScrollSnapThreshold of the current target return false without
            // notifying scenes.
            if (Mathf.Abs(TargetScroll - wantedScroll) < InputScrollSnapThreshold) return false;

            TargetScroll = wantedScroll;
            for (int i = 0; i < BaseScene.Scenes.Count; i++)
                BaseScene.Scenes[i].OnScroll();

            return true;
        }

        public float GetColourMultiplier(float myScroll)
        {
            // Linear fade: 1 at the scene's own scroll and 0 from one step away, so current 0.25
            // against scene 0 gives 0.75.
            var dif = CurrentScroll - myScroll;
            if (Mathf.Abs(dif) < 1)
                return 1 - Mathf.Abs(dif);

            return 0;
        }

        private Vector3 GetWorldPosition(float currentScroll)
        {
            float lower = Mathf.Floor(currentScroll);
            float higher = Mathf.Ceil(currentScroll);

            ChangeScene lowerScene = null;
            ChangeScene higherScene = null;
            for (var i = -1; ++i < _scrollInfo.Count; )
            {

                // When several entries share a scroll value, the last one registered wins.
                if (_scrollInfo[i].Scroll == lower) lowerScene = _scrollInfo[i];
                if (_scrollInfo[i].Scroll == higher) higherScene = _scrollInfo[i];
            }

            // At 1.25 with scenes at 1 and 2 this returns target1 + (target2 - target1) * 0.25; at
            // a whole value both ends are the same scene and the difference is zero.
            if (lowerScene && higherScene)
            {
                var dif = higherScene.BackgroundTarget - lowerScene.BackgroundTarget;
                return lowerScene.BackgroundTarget + dif * (currentScroll - lower);
            }
            // Beyond the registered scenes the nearest existing one is used; with neither found,
            // the origin.
            if (higherScene) return higherScene.BackgroundTarget;
            if (lowerScene) return lowerScene.BackgroundTarget;

            return Vector3.zero;
        }

        private bool IsInputOverUIType(Type type)
        {
            // The touch position is tested against each scene's canvas in turn.
            for (int i = -1; ++i < BaseScene.Scenes.Count; )
            {
                var sceneCanvas = BaseScene.Scenes[i].Canvas;
                if (IsPositionOverUIType(sceneCanvas, SingleTouchInput.getInputPosition(), type)) return true;
            }
            return false;
        }

        public bool IsPositionOverUIType(Canvas canvasObject, Vector2 position, Type type = null)
        {
            if (canvasObject == null) return false;
            PointerEventData pointerData = new PointerEventData(EventSystem.current);
            pointerData.position = position;
            var rayCaster = canvasObject.GetComponent<GraphicRaycaster>();
            var raycastResults = new List<RaycastResult>();
            rayCaster.Raycast(pointerData, raycastResults);

            for (var i = -1; ++i < raycastResults.Count; )
            {
                if (type != null)
                {
                    // A BlockScrollInput hit is checked before the requested type and, as a side
                    // effect, starts the scroll block for its BlockScrollTime.
                    var blockScroll = raycastResults[i].gameObject.GetComponent<BlockScrollInput>();
                    if (blockScroll) { _blockScrollTimer = blockScroll.BlockScrollTime; return true; }
                    if (raycastResults[i].gameObject.GetComponent(type)) return true;
                }
            }

            return false;
        }
        private float ScrollBoundsClamp(float value, float buffer)
        {
            return Mathf.Clamp(value, _minScroll - buffer, _maxScroll + buffer);
        }

        public void RegisterScroll(ChangeScene scene)
        {
            _scrollInfo.Add(scene);
            CalculateScrollBounds(scene);

            // A pending auto-load is consumed by the first ChangeScene whose target scene matches
            // it; NONE never triggers one.
            if (AutoSceneLoad && AutoLoadScene != ChangeScene.LoadableScene.NONE)
                if (AutoLoadScene == scene.sceneToEnter)
                {
                    ScrollScene(scene.Scroll);
                    AutoSceneLoad = false;
                }
        }

        public static void RegisterAutoload(ChangeScene.LoadableScene scene)
        {
            // The first request stays until consumed; later requests are dropped while it is
            // pending.
            if (AutoSceneLoad) return;
            AutoSceneLoad = true;
            AutoLoadScene = scene;
        }

        private void CalculateScrollBounds(ChangeScene scene)
        {
            // Only scroll buttons widen the bounds, and both start at 0, so buttons at -1 and 2
            // give a range of -1 to 2.
            if (!scene.IsScrollButton) return;

            if (scene.Scroll < _minScroll) _minScroll = scene.Scroll;
            if (scene.Scroll > _maxScroll) _maxScroll = scene.Scroll;
        }

        /// <summary>
        /// Only records the position; UpdateBackground applies it later in the same Update.
        /// </summary>
        private void SetBackground(Vector3 worldpos)
        {
            _worldPosition = worldpos;
        }
    }
}
