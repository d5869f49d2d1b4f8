/*
 * Shows the end-of-game moments screen: a podium with ranking lines and league icons, a
 * scroll-snap row of polaroid images, and a share button that renders the selected polaroid to a
 * PNG. Start reads the CoolMoments data into the images and texts and builds the ranking, which in
 * two-versus-two puts the winner's teammate second. It also records the scroll snap's element
 * transforms and releases those elements. Over StartAnimationTime seconds, Update moves each
 * element from AnimationOrigin to its recorded transform and fades in the closing plane. It then
 * reattaches the elements and enables sharing. Share points the main camera at ComposerCenter for
 * one render, then restores the camera and the polaroid's place in the hierarchy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using com.syvefen.fra.config;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.analytics;
using com.syvefen.fra.model;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;

namespace com.syvefen.fra.scenes
{
    public class CoolMomentsScene : UpBase
    {
        /// <summary>
        /// Length of the intro animation in seconds. Update derives its blend factor as 1 minus the
        /// remaining time divided by this value.
        /// </summary>
        private const float StartAnimationTime = 0.5f;

        /// <summary>
        /// Outer raw images that shows up on the moment
        /// </summary>
        public RawImage[] Moments;

        /// <summary>
        /// League icons shown next to the podium placements.
        /// </summary>
        public Image[] PodiumLeagueIcons;

        /// <summary>
        /// Animation origin, where the polaroids initialize towards.
        /// </summary>
        public RectTransform AnimationOrigin;

        /// <summary>
        /// Indexed in step with PodiumLeagueIcons and the ranking. Start reads as many entries as
        /// podium rows: four, or three in Arena.
        /// </summary>
        public Image[] PodiumLeagueRomanNumerals;

        public RawImage PodiumMoment;
        public Text PodiumText;
        public Text PodiumTimeText;
        public Text PodiumMapName;
        public Text PodiumPlacementText;
        public Transform ComposerCenter;
        public LayerMask ToShow;
        public HorizontalScrollSnap ScrollSnap;
        public Button ShareButton;
        /// <summary>
        /// Stays false until the intro animation ends. It decides which branch Update takes and
        /// whether the share button is enabled.
        /// </summary>
        private bool _doneWithStartAnimation;
        /// <summary>
        /// _allElements[i] animates toward _targetPositions[i], so both lists must keep the same
        /// order and length.
        /// </summary>
        private List<CoolMomentsElement> _allElements;
        private List<MiniTransform> _targetPositions;

        public Image ClosingPlaneBackground;
        /// <summary>
        /// Awake sets both colors from the inspector color: the target keeps it, and the
        /// transparent copy has alpha 0 as the fade's start.
        /// </summary>
        private Color _backgroundCompletelyTransparent;
        private Color _backgroundTarget;

        // Start animation
        private float _animationTimeLeft = StartAnimationTime;
        public SpriteMapper SmallSpriteMapper;

        /// <summary>
        /// Awaken.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            //target closing plane
            _backgroundTarget = ClosingPlaneBackground.color;
            _backgroundCompletelyTransparent = _backgroundTarget;
            _backgroundCompletelyTransparent.a = 0;
        }

        /// <summary>
        /// On start.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            // The same notification is removed again in OnDestroy.
            NotificationManager.DestroyNotification("CoolMoments");
            // Setup start condition of scroll snap, so that we have an origin
            _targetPositions = ScrollSnap.CurrentElementTransforms();
            _allElements = ScrollSnap.ReleaseAllElements();

            CoolMoments coolMoments = CoolMoments.Get();

            PodiumText.text = coolMoments.PodiumString;
            PodiumTimeText.text = coolMoments.PodiumTimeString;
            PodiumMapName.text = coolMoments.PodiumMapName;

            coolMoments.AttachToRawImagesAndPodium(Moments, true, PodiumMoment);

            // Sorted in ascending finishing position, so index 0 is the winner.
            List<Player> ranking = GameController.Players.OrderBy(player => player.FinishingPosition).ToList();
            // Handle clan properly
            if (GameController.GameMode == GameMode.TwoVersusTwo)
            {
                // Moves the winner's teammate to second place. Example: A(clan 1), B(clan 2),
                // C(clan 1), D(clan 2): at i = 2, C matches, is removed and reinserted at 1,
                // giving A, C, B, D. If the teammate is already second, the loop stops at i = 1.
                var firstPlaceClan = ranking[0].ClanId;
                for (var i = 1; i < ranking.Count; i++)
                {
                    if (firstPlaceClan == ranking[i].ClanId)
                    {
                        if (i == 1) break;
                        var swap = ranking[i];
                        ranking.RemoveAt(i);
                        ranking.Insert(1, swap);
                    }
                }
            }

            // Number of podium rows. Arena shows three and hides the fourth league icon.
            int i2 = 4;
            var rankString = string.Empty;
            if (GameController.GameMode == GameMode.Arena)
            {
                PodiumLeagueIcons[3].gameObject.SetActive(false);
                i2 = 3;
            }
            for (var i = 0; i < i2; i++)
            {
                var player = ranking[i];
                string line = (i + 1) + ".";
                // In two-versus-two the main player's whole clan is highlighted, not only the main
                // player.
                var highlight = GameController.GameMode == GameMode.TwoVersusTwo &&
                    player.ClanId == GameController.MainPlayer.ClanId;
                var isMainPlayer = player.MainPlayer || highlight;
                if (isMainPlayer)
                {
                    // Each row holds only its rank number. Highlighted rows are wrapped in a
                    // rich-text color tag.
                    line = "<color=#000>" + line + "</color>";
                }
                // No newline follows the last row, so Arena produces "1.\n2.\n3.".
                if (i != i2 - 1)
                {
                    line += "\n";
                }
                rankString += line;
                SmallSpriteMapper.SetLeagueShieldAndNumeral(player.League, PodiumLeagueIcons[i],
                    PodiumLeagueRomanNumerals[i]);
            }
            PodiumPlacementText.text = rankString;

            // Start coroutines
            StartCoroutine(CoroutineUtils.ScaleInCoroutine(ShareButton.gameObject, 0, 1.5f,
                Vector3.zero, Vector3.one));

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the CoolMoments notification again so none remains after the scene closes.
            NotificationManager.DestroyNotification("CoolMoments");
        }

        /// <summary>
        /// Hightlight thei specified moment.
        /// </summary>
        /// <param name="index">Index.</param>
        public void Hightlight(int index)
        {
            // Snapping only changes the selection. Share later reads the selected index from the
            // scroll snap.
            ScrollSnap.SnapTo(index);
        }

        /// <summary>
        /// Share this instance.
        /// </summary>
        public void Share()
        {
            // A negative index means no polaroid is selected, and then nothing is captured or
            // tracked.
            int selectedIndex = ScrollSnap.GetSelectedIndex();
            if (selectedIndex >= 0)
            {
                PrepareLayeredImage(selectedIndex);
                FraAnalytics.HavePressedShareButton();
            }
        }

        /// <summary>
        /// Captures one polaroid alone: it is moved under ComposerCenter, its background and
        /// placeholder are hidden, and the main camera renders only ToShow layers into a square
        /// texture. The camera, hierarchy and sprite are then restored, and the PNG is written and
        /// shared.
        /// </summary>
        private void PrepareLayeredImage(int index)
        {

            GameObject goPolaroid = ScrollSnap.GetPolaroidGameObject(index);

            Transform oldParent = goPolaroid.transform.parent;
            // Parent and sibling index are saved so the polaroid returns to the same place in the
            // scroll row after the capture.
            int oldSiblingIndex = goPolaroid.transform.GetSiblingIndex();

            // Set polaroid to composition
            goPolaroid.transform.SetParent(ComposerCenter, false);
            goPolaroid.transform.localPosition = Vector3.zero;
            goPolaroid.transform.localRotation = Quaternion.identity;
            goPolaroid.transform.localScale = Vector3.one;

            // Store polaroid background sprite 
            Image polaroidBackgroundImage = goPolaroid.GetComponent<Image>();
            Sprite polaroidBackgroundSprite = polaroidBackgroundImage.sprite;
            // The background sprite is removed for the render and put back at the end of the
            // method.
            polaroidBackgroundImage.sprite = null;

            // Disable the placeholder
            InputField playerNameInputField = goPolaroid.GetComponentInChildren<InputField>();
            if (playerNameInputField)
            {
                playerNameInputField.placeholder.enabled = false;
            }

            // Save current camera background to restore after the capture.
            Camera cam = Camera.main;
            Color backgroundColorOrig = cam.backgroundColor;

            // Make cam background invisible during the polaroid capture
            cam.backgroundColor = Color.clear;

            // Store camera render to this texture
            int size = Screen.height;
            // The texture is a square with side Screen.height, for example 1080 by 1080 on a 1920
            // by 1080 screen, with a 16-bit depth buffer.
            RenderTexture rt = new RenderTexture(size, size, 16);
            cam.targetTexture = rt;

            Vector3 prevCamPosition = cam.transform.position;
            // Moves the camera to the composer center so the reparented polaroid is in view.
            cam.transform.position = ComposerCenter.position;

            int layer = cam.cullingMask;
            // Only the ToShow layers are drawn, so the rest of the scene stays out of the image.
            cam.cullingMask = ToShow;

            // Renders one frame into the texture immediately instead of waiting for the normal
            // frame.
            cam.Render();

            // Restore camera
            cam.transform.position = prevCamPosition;
            // Clearing the target texture sends the camera's output back to the screen.
            cam.targetTexture = null;
            cam.cullingMask = layer;
            cam.backgroundColor = backgroundColorOrig;

            // Remove the polaroid from the composition
            goPolaroid.transform.SetParent(oldParent, false);
            goPolaroid.transform.SetSiblingIndex(oldSiblingIndex);

            // Prepare the resulting RenderTexture for processing
            byte[] bytes = CoolMoments.RenderTextureToByteArray(rt);

            // Save it to file
            var tempFileName = Application.persistentDataPath + "/" + DateTime.UtcNow.Ticks + ".png";
            // Naming the file by UTC ticks gives each share its own file. The file is written in
            // the editor too, even though it is only shared outside it.
            File.WriteAllBytes(tempFileName, bytes);

            // Share the image outside the editor
            if (!Application.isEditor)
            {
                ShareSocialMedia.ShareImage(tempFileName, string.Empty, string.Empty, string.Empty);
            }
            polaroidBackgroundImage.sprite = polaroidBackgroundSprite;
        }

        /// <summary>
        /// Update this instance.
        /// </summary>
        public override void Update()
        {
            base.Update();
            // The share button stays disabled during the intro. Afterwards it is interactable only
            // while a polaroid is selected.
            ShareButton.enabled = _doneWithStartAnimation;
            if (_doneWithStartAnimation)
            {
                // Handle visual updates
                int index = ScrollSnap.GetSelectedIndex();
                ShareButton.interactable = index >= 0;
            }
            else
            {
                // start animation
                _animationTimeLeft -= Time.deltaTime;
                // Clamping keeps the blend factor from going above 1 on a long frame.
                if (_animationTimeLeft < 0)
                {
                    _animationTimeLeft = 0;
                }
                // Example: with 0.2 s left, delta = 1 - 0.2 / 0.5 = 0.6.
                float delta = 1 - _animationTimeLeft / StartAnimationTime;
                for (int i = 0; i < _allElements.Count; i++)
                {
                    var currentTransform = _allElements[i].transform;
                    // Position blends from AnimationOrigin, scale from zero and rotation from
                    // identity toward each element's recorded transform.
                    currentTransform.position = Vector3.Lerp(
                        AnimationOrigin.transform.position, _targetPositions[i].Position, delta);
                    currentTransform.localScale = Vector3.Lerp(Vector3.zero, _targetPositions[i].Scale, delta);
                    currentTransform.rotation = Quaternion.Lerp(
                        Quaternion.identity, _targetPositions[i].Rotation, delta);
                }
                ClosingPlaneBackground.color = Color.Lerp(_backgroundCompletelyTransparent, _backgroundTarget, delta);
                // The frame that reaches zero has already applied delta 1, so every element sits
                // exactly at its target before reattaching.
                _doneWithStartAnimation = _animationTimeLeft <= 0;
                // Reattaching happens once, on the frame the animation ends, because after that
                // Update takes the other branch.
                if (_doneWithStartAnimation)
                {
                    // Now we have data, make sure we show the right sprites
                    ScrollSnap.ReAttachAllElements();
                }
            }
        }
    }
}
