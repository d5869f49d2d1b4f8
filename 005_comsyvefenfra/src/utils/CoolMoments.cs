/*
 * Records up to three screenshots of the main player's best moments during a match and hands them
 * to the results screen for display, saving and sharing. Game events such as kills, blocks and
 * imminent drops score a candidate through AddNextFrame, which holds one pending candidate at a
 * time. Update counts down that candidate's delay and passes it to TryAddCoolMoment, which decides
 * whether it earns a slot and then starts a coroutine that renders the main camera into a pooled
 * RenderTexture at the end of the frame. Render textures move between the free pool and the stored
 * moments. Gibs registered during play are copied into a moment when they lie near the camera
 * target. ResetAllMoments returns everything to the pool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.syvefen.core.log;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.gamePlay.abilities;
using com.syvefen.fra.model;
using com.syvefen.fra.scenes;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.utils
{
    public class CoolMoments : MonoBehaviour
    {
        /// <summary>
        /// Width-to-height ratio of every capture texture; with a 1080-pixel-high screen the
        /// textures are (int)(1080 * 1.29) = 1393 pixels wide.
        /// </summary>
        public const float ImageRatio = 1.29f;
        /// <summary>
        /// Number of pooled screenshot textures, and so the largest number of moments kept at once.
        /// </summary>
        private const int MaxMomentsToStore = 3;

        /// <summary>
        /// Orthographic size the main camera is switched to while rendering an in-game moment; the
        /// camera's own size is put back afterwards.
        /// </summary>
        public const float ScreenshotOrthographicSizeIngame = 3;
        private const float ScreenshotOrthographicSizePodium = 2.2f;

        /// <summary>
        /// Added once per chained kill to the coolness of a streak, as used in
        /// AddCoolMomentBasedOnDistance.
        /// </summary>
        private const float StreakBonus = 0.75f;

        /// <summary>
        /// Set in Awake and cleared in OnDestroy; Get returns it, so it is null before any instance
        /// wakes or after it is destroyed.
        /// </summary>
        private static CoolMoments _singleton;

        /// <summary>
        /// Captions picked at random by GetDescriptionFromMomentType; a type missing here gets an
        /// empty caption.
        /// </summary>
        private static readonly Dictionary<MomentType, List<string>> RandomDescriptions =
            new Dictionary<MomentType, List<string>>
            {
                {MomentType.Generic, new List<string> {"Having fun", "Good times"}},
                {MomentType.Kill, new List<string> {"Dominating!", "They have no chance"}},
                {MomentType.Finish, new List<string> {"So close!", "Hah! In your face!"}},
                {MomentType.Block, new List<string> {"Denied!", "C-c-c-c-combo breaker!"}},
                {MomentType.AboutToDrop, new List<string> {"Oh no!", "Good bye cruel world!"}}
            };

        #region Inspector variables

        /// <summary>
        /// Render target of StorePodium, shown by AttachToRawImagesAndPodium.
        /// </summary>
        private RenderTexture _podiumTexture;

        public RenderTexture OverlayTexture;

        /// <summary>
        /// Stored moments in insertion order; AttachToRawImages and the index-based save and share
        /// methods rely on this order.
        /// </summary>
        private readonly List<Moment> _coolMoments = new List<Moment>();
        /// <summary>
        /// Free pool of capture textures; CreateNewMoment takes from its end and every release
        /// pushes back onto it.
        /// </summary>
        private readonly List<RenderTexture> _screenshotFramebuffers = new List<RenderTexture>();

        /// <summary>
        /// Last Id handed out to a gib; it is pre-incremented, so the first gib gets 1.
        /// </summary>
        public long GibId;

        public InGame IngameUi;

        /// <summary>
        /// Gibs registered during play, scanned each time a screenshot is taken.
        /// </summary>
        private List<Gib> _gibs = new List<Gib>();
        /// <summary>
        /// True while a candidate waits in _nextMomentToCapture for its delay to run out.
        /// </summary>
        public bool Capture;

        /// <summary>
        /// Seconds left before the pending candidate is submitted.
        /// </summary>
        private float _additionalWait;
        /// <summary>
        /// Single reused holder for the pending candidate; only its Coolness and Type are read.
        /// </summary>
        private Moment _nextMomentToCapture;
        /// <summary>
        /// Mask saved by SetupCameraForScreenshot and read back by RevertCameraAfterScreenshot, so
        /// those two must run as a pair.
        /// </summary>
        private int _cullingMaskBeforeScreenshot;

        /// <summary>
        /// Kills chained within 400 ms of the previous one; reset to 0 when the gap is longer.
        /// </summary>
        private int _numberOfStreaks;
        /// <summary>
        /// Sum of the random coolness values over the current streak.
        /// </summary>
        private float _accumulatedStreak;
        /// <summary>
        /// MinValue makes the first kill start a fresh streak, because the gap to it is huge.
        /// </summary>
        private DateTime _lastKillTimeStamp = DateTime.MinValue;

        #endregion

        #region Podium Strings

        public string PodiumString = string.Empty;
        public string PodiumTimeString = string.Empty;
        public string PodiumMapName = string.Empty;

        #endregion

        #region Init

        void Awake()
        {
            // A second instance only logs an error and then replaces the first as the singleton.
            if (_singleton != null)
                Loggers.System.Error("Duplicate CoolMoments scripts?");
            _singleton = this;
            _nextMomentToCapture = new Moment();
            CreateScreenshotFramebuffers();
        }

        void CreateScreenshotFramebuffers()
        {
            var height = Screen.height;
            var width = (int) (height * ImageRatio);
            // One texture per slot is created up front; moments never allocate their own.
            for (var i = 0; i < MaxMomentsToStore; i++)
            {
                // The 16 asks for a 16-bit depth buffer for the camera render.
                var renderTexture = new RenderTexture(width, height, 16);
                _screenshotFramebuffers.Add(renderTexture);
            }

            _podiumTexture = new RenderTexture(width, height, 16);
            OverlayTexture = new RenderTexture(width, height, 16);
        }

        void OnDestroy()
        {
            _singleton = null;
        }

        #endregion

        #region Update

        /// <summary>
        /// Runs the countdown for the pending candidate. Once it reaches zero the candidate is
        /// submitted once and Capture is cleared, so the next AddNextFrame call starts a new
        /// pending candidate.
        /// </summary>
        private void Update()
        {
            if (Capture)
            {
                _additionalWait -= Time.deltaTime;
                if (_additionalWait <= 0)
                {
                    Capture = false;
                    TryAddCoolMoment(_nextMomentToCapture.Coolness, _nextMomentToCapture.Type);
                }
            }
        }

        #endregion

        #region Screenshot

        private System.Collections.IEnumerator TakeScreenshot(Moment newMoment)
        {
            // Waits until the current frame has finished rendering before rendering the main
            // camera again into the moment's texture.
            yield return new WaitForEndOfFrame();
            // Without a camera target nothing is drawn, but the moment stays stored with its
            // texture.
            if (newMoment != null && GamePlayCamera.Target != null)
            {
                var sourceCamera = Camera.main;
                StoreCurrentCameraToFramebuffer(sourceCamera, newMoment.Screenshot);

                // Squared radius: gibs within 2.5 world units of the target are copied.
                var sqrIncludeRadius = 6.25f;
                AddGibsCloseEnough(newMoment.GibsInScreenshot, GamePlayCamera.Target.position, sqrIncludeRadius);
            }
        }

        #endregion

        #region CoolMoment

        /// <summary>
        /// Proposes a candidate moment. While one is pending, a less cool proposal is dropped, and
        /// an equal or cooler one replaces it and restarts the delay with additionalDelay.
        /// </summary>
        public void AddNextFrame(float coolness, MomentType type, float additionalDelay = 0)
        {
            if (Capture && coolness < _nextMomentToCapture.Coolness)
            {
                return;
            }

                _nextMomentToCapture.Coolness = coolness;
                _nextMomentToCapture.Type = type;
                Capture = true;
                _additionalWait = additionalDelay;
        }

        /// <summary>
        /// Decides whether a candidate gets a slot. A stored moment of the same type taken within
        /// the last 3 seconds makes this a same-type case: the new one replaces the least cool
        /// moment of that type only if it beats at least one of them. Otherwise a free slot is
        /// filled directly. When all three slots are taken, the new one replaces the overall least
        /// cool moment if it beats any stored one. For example, with other-type moments of 0.3, 0.5
        /// and 0.9 and a new Kill of 0.4, the 0.3 moment is released and the new one takes its
        /// texture.
        /// </summary>
        private void TryAddCoolMoment(float coolness, MomentType type)
        {
            Moment newMoment = null;
            var hasMomentOfType = AlreadyHaveMomentOfType(type);

            //No type based
            if (_coolMoments.Count < MaxMomentsToStore && !hasMomentOfType)
            {
                newMoment = CreateNewMoment(coolness, type);
            }
            else if (hasMomentOfType)
            {
                //Same type
                if (NewMomentIsCoolerThanPreviousOnes(coolness, type))
                {
                    ReleaseLeastCoolestMoment(type);
                    newMoment = CreateNewMoment(coolness, type);
                }
            }
            else if (NewMomentIsCoolerThanPreviousOnes(coolness))
            {
                ReleaseLeastCoolestMoment();
                newMoment = CreateNewMoment(coolness, type);
            }

            //Create a screenshot
            if (newMoment != null)
            {
                // The moment is stored before the coroutine runs, so its slot is already counted
                // when the next candidate is tested, even though its texture is filled only at the
                // end of the frame.
                _coolMoments.Add(newMoment);
                StartCoroutine(TakeScreenshot(newMoment));
            }
        }

        /// <summary>
        /// Returns every stored texture to the pool and clears gibs, streak state, the pending
        /// capture, the UI link and the podium strings; GibId keeps counting.
        /// </summary>
        public void ResetAllMoments()
        {
            // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
            for (var i = _coolMoments.Count - 1; i >= 0; i--)
            {
                var coolMoment = _coolMoments[i];
                coolMoment.GibsInScreenshot.Clear();
                _screenshotFramebuffers.Add(coolMoment.Screenshot);
                _coolMoments.RemoveAt(i);
            }

            _gibs.Clear();
            _lastKillTimeStamp = DateTime.MinValue;
            Capture = false;
            _numberOfStreaks = 0;
            _accumulatedStreak = 0;
            IngameUi = null;

            PodiumString = string.Empty;
            PodiumTimeString = string.Empty;
            PodiumMapName = string.Empty;
        }

        /// <summary>
        /// Releases the lowest-coolness moment of the given type and returns its texture to the
        /// pool; it does nothing when no moment of that type is stored.
        /// </summary>
        public void ReleaseLeastCoolestMoment(MomentType ofType)
        {
            var leastCoolest = GetLeastCoolMoment(ofType);
            if (leastCoolest != null)
            {
                _coolMoments.Remove(leastCoolest);
                _screenshotFramebuffers.Add(leastCoolest.Screenshot);
            }
        }

        /// <summary>
        /// Same as the typed overload, but across all types.
        /// </summary>
        public void ReleaseLeastCoolestMoment()
        {
            var leastCoolest = GetLeastCoolMoment();
            if (leastCoolest != null)
            {
                _coolMoments.Remove(leastCoolest);
                _screenshotFramebuffers.Add(leastCoolest.Screenshot);
            }
        }

        /// <summary>
        /// True when the list is empty or at least one stored moment of this type is strictly less
        /// cool; a tie does not count.
        /// </summary>
        private bool NewMomentIsCoolerThanPreviousOnes(float newMomentCoolness, MomentType type)
        {
            if (_coolMoments.Count <= 0)
            {
                return true;
            }

            foreach (var moment in _coolMoments)
            {
                if (moment.Type == type && moment.Coolness < newMomentCoolness)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when the list is empty or any stored moment is strictly less cool; a tie does not
        /// count.
        /// </summary>
        private bool NewMomentIsCoolerThanPreviousOnes(float newMomentCoolness)
        {
            if (_coolMoments.Count <= 0)
            {
                return true;
            }

            foreach (var moment in _coolMoments)
            {
                if (moment.Coolness < newMomentCoolness)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Only same-type moments taken within the last 3 seconds count, so an older moment of the
        /// same type neither blocks nor forces a replacement.
        /// </summary>
        private bool AlreadyHaveMomentOfType(MomentType type)
        {
            var utcNow = DateTime.UtcNow;
            foreach (var moment in _coolMoments)
            {
                if (moment.Type == type)
                {
                    TimeSpan delta = utcNow - moment.Timestamp;
                    if (delta.TotalSeconds <= 3)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Ties keep the earlier moment because the comparison is strict; returns null when no
        /// stored moment has the type.
        /// </summary>
        private Moment GetLeastCoolMoment(MomentType ofType)
        {
            if (_coolMoments.Count <= 0)
                return null;

            var minCoolness = float.MaxValue;
            Moment leastCool = null;
            foreach (var moment in _coolMoments)
            {
                if (moment.Coolness < minCoolness && ofType == moment.Type)
                {
                    minCoolness = moment.Coolness;
                    leastCool = moment;
                }
            }

            return leastCool;
        }

        /// <summary>
        /// Lowest coolness over all stored moments; the earliest wins on ties.
        /// </summary>
        private Moment GetLeastCoolMoment()
        {
            if (_coolMoments.Count <= 0)
            {
                return null;
            }

            var minCoolness = float.MaxValue;
            Moment leastCool = null;
            foreach (var moment in _coolMoments)
            {
                if (moment.Coolness < minCoolness)
                {
                    minCoolness = moment.Coolness;
                    leastCool = moment;
                }
            }

            return leastCool;
        }

        /// <summary>
        /// Takes the last pooled texture for the new moment and stamps it with the current UTC
        /// time, which AlreadyHaveMomentOfType later compares against; returns null when the pool
        /// is empty.
        /// </summary>
        private Moment CreateNewMoment(float coolness, MomentType type)
        {
            if (_screenshotFramebuffers.Count > 0)
            {
                var lastIndex = _screenshotFramebuffers.Count - 1;
                var screenshot = _screenshotFramebuffers[lastIndex];
                _screenshotFramebuffers.RemoveAt(lastIndex);

                var newMoment = new Moment
                {
                    Coolness = coolness,
                    Screenshot = screenshot,
                    Type = type,
                    Timestamp = DateTime.UtcNow,
                    GibsInScreenshot = new List<Gib>()
                };

                return newMoment;
            }

            return null;
        }

        #endregion

        #region Camera magic

        /// <summary>
        /// Renders cam once into targetTexture, centred on the camera target plus
        /// GamePlayCamera.ScreenshotOffset and at the in-game screenshot zoom, with the UI layers
        /// and the ability indicator hidden. It then restores zoom, position and target texture.
        /// When present, the underwater effect is prepared for the new position before rendering
        /// and set up again afterwards.
        /// </summary>
        private void StoreCurrentCameraToFramebuffer(Camera cam, RenderTexture targetTexture)
        {
            if (GamePlayCamera.Target == null)
            {
                return;
            }

            UnderwaterRender underwaterRender = UnderwaterRender.Instance;
            bool hasUnderwaterRender = underwaterRender != null;

            //Set the camera zoom to screenshot zoom
            var originalOrthoSize = cam.orthographicSize;
            cam.orthographicSize = ScreenshotOrthographicSizeIngame;

            // Setting targetTexture before Render sends the output into the moment's texture
            // instead of the screen; it is set back to null afterwards so normal rendering goes to
            // the screen again.
            cam.targetTexture = targetTexture;

            var originalPosition = cam.transform.position;
            var newPosition = GamePlayCamera.Target.position + GamePlayCamera.ScreenshotOffset;
            cam.transform.position = newPosition;

            SetupCameraForScreenshot(cam);
            if (hasUnderwaterRender)
            {
                underwaterRender.PrepareForScreenshot(newPosition);
            }

            // Parallax layers are refreshed for the moved camera so the background in the render
            // matches the shifted position.
            Parallax.ParallaxUpdate();
            cam.Render();

            RevertCameraAfterScreenshot(cam);
            cam.transform.position = originalPosition;
            cam.targetTexture = null;

            //Revert back to game zoom
            cam.orthographicSize = originalOrthoSize;
            if (hasUnderwaterRender)
            {
                underwaterRender.Setup();
            }
        }

        /// <summary>
        /// Renders the podium view into the podium texture at the given point, using a tighter zoom
        /// than in-game, with the same hide-render-restore sequence as the in-game capture.
        /// </summary>
        public void StorePodium(Camera cam, Vector3 position)
        {
            UnderwaterRender underwaterRender = UnderwaterRender.Instance;
            bool hasUnderwaterRender = underwaterRender != null;

            cam.targetTexture = _podiumTexture;

            //Set the camera zoom to screenshot zoom
            var originalOrthoSize = cam.orthographicSize;
            cam.orthographicSize = ScreenshotOrthographicSizePodium;

            var originalPosition = cam.transform.position;
            // The camera's own z is kept, so only x and y move.
            position.z = originalPosition.z;
            cam.transform.position = position;

            SetupCameraForScreenshot(cam);
            if (hasUnderwaterRender)
            {
                underwaterRender.PrepareForScreenshot(position);
            }

            Parallax.ParallaxUpdate();
            cam.Render();

            RevertCameraAfterScreenshot(cam);
            cam.transform.position = originalPosition;
            cam.targetTexture = null;

            //Revert back to game zoom
            cam.orthographicSize = originalOrthoSize;
            if (hasUnderwaterRender)
            {
                underwaterRender.Setup();
            }
        }

        /// <summary>
        /// Clears the UI and UIOverlay bits from the camera's culling mask, keeping the full
        /// previous mask for RevertCameraAfterScreenshot.
        /// </summary>
        private void SetupCameraForScreenshot(Camera cam)
        {
            var cullingMask = cam.cullingMask;
            _cullingMaskBeforeScreenshot = cullingMask;
            // The & 31 keeps the shift amount within the 32 bits of the mask.
            cullingMask &= ~(1 << (LayerMask.NameToLayer("UI") & 31));
            cullingMask &= ~(1 << (LayerMask.NameToLayer("UIOverlay") & 31));
            cam.cullingMask = cullingMask;

            //Special case, disable the player direction indicator
            if (PlayerAbilityIndicator.IndicatorRenderer != null)
                PlayerAbilityIndicator.IndicatorRenderer.enabled = false;
        }

        private void RevertCameraAfterScreenshot(Camera cam)
        {
            var cullingMask = cam.cullingMask;
            // Only the UI and UIOverlay bits are set back, and only if they were set before; any
            // other layer bits are left as they are now.
            cullingMask |= _cullingMaskBeforeScreenshot & (1 << (LayerMask.NameToLayer("UI") & 31));
            cullingMask |= _cullingMaskBeforeScreenshot & (1 << (LayerMask.NameToLayer("UIOverlay") & 31));
            cam.cullingMask = cullingMask;

            if (PlayerAbilityIndicator.IndicatorRenderer != null)
                PlayerAbilityIndicator.IndicatorRenderer.enabled = true;
        }

        public void PrintStatus(string context)
        {
            // Logs the context, the stored moment count and the free texture count.
            Loggers.System.Info("CoolMoments {0}: {1}, {2}", context, _coolMoments.Count, _screenshotFramebuffers.Count);
        }

        #endregion

        #region Results screen

        /// <summary>
        /// Fills image slot i with stored moment i, and deactivates the parent of any slot beyond
        /// the stored count and tints it black. With bubbles on, each moment's gibs are first
        /// passed through TrimDownNumberOfGibs(2). One text bubble per remaining gib is then placed
        /// under the slot's first child, offset by the gib's position relative to the camera target
        /// at capture time.
        /// </summary>
        public void AttachToRawImages(IList<RawImage> rawImages, bool createGibBubblesWithText)
        {
            for (var i = 0; i < rawImages.Count; i++)
            {
                if (i < _coolMoments.Count)
                {
                    var coolMoment = _coolMoments[i];
                    rawImages[i].texture = coolMoment.Screenshot;
                    rawImages[i].color = Color.white;

                    if (createGibBubblesWithText)
                    {
                        coolMoment.TrimDownNumberOfGibs(2);
                        for (var gibIndex = 0; gibIndex < coolMoment.GibsInScreenshot.Count; gibIndex++)
                        {
                            var gib = coolMoment.GibsInScreenshot[gibIndex];
                            TextBubbleFactory.CreateGibTextBubble(rawImages[i].transform.GetChild(0),
                                gib.DeltaPosition, gib.GetDescription());
                        }
                    }
                }
                else
                {
                    rawImages[i].transform.parent.gameObject.SetActive(false);
                    rawImages[i].color = Color.black;
                }
            }
        }

        /// <summary>
        /// The podium image shows whatever StorePodium last rendered into the podium texture.
        /// </summary>
        public void AttachToRawImagesAndPodium(IList<RawImage> rawImages, bool createGibBubblesWithText, RawImage podium)
        {
            AttachToRawImages(rawImages, createGibBubblesWithText);

            //Podium
            podium.texture = _podiumTexture;
            podium.color = Color.white;
        }
        
        #endregion

        #region Results

        public static CoolMoments Get()
        {
            return _singleton;
        }

        /// <summary>
        /// Encodes stored moment index as PNG and writes it under persistentDataPath, named by the
        /// current UTC tick count; an index past the stored count makes the list indexer throw.
        /// </summary>
        public void SaveMoment(int index)
        {
            RenderTexture momentTexture = _coolMoments[index].Screenshot;
            var coolMomentImageBytes = RenderTextureToByteArray(momentTexture);
            var path = Application.persistentDataPath + "/" + DateTime.UtcNow.Ticks + ".png";

            File.WriteAllBytes(path, coolMomentImageBytes);
        }

        /// <summary>
        /// Builds a caption from a random description for the moment's type followed by hashtags,
        /// writes the PNG the same way as SaveMoment, and passes the path and caption to
        /// ShareSocialMedia.ShareImage.
        /// </summary>
        public void ShareMoment(int index)
        {
            //Build hashtags
            var hashtags = " ";
            var players = GameController.Players;
            if (players != null)
                foreach (var player in players)
                {
                    // With players named A and B in Arena mode, the result after Trim is "#A #B
                    // #arena #funRunArena".
                    hashtags = hashtags + "#" + player.PlayerName + " ";
                }

            if (GameController.GameMode == GameMode.Arena)
            {
                hashtags += "#arena #funRunArena";
            }
            else if (GameController.GameMode == GameMode.TwoVersusTwo)
            {
                hashtags += "#clanBattle #funRunArena";
            }
            else
            {
                hashtags += "#funRunArena";
            }

            hashtags = hashtags.Trim();

            //Write scheenshot to disk
            var coolMoment = _coolMoments[index];
            RenderTexture momentTexture = coolMoment.Screenshot;
            var description = GetDescriptionFromMomentType(coolMoment.Type);
            description += hashtags;
                
            var coolMomentPhoto = RenderTextureToByteArray(momentTexture);
            var path = Application.persistentDataPath + "/" + DateTime.UtcNow.Ticks + ".png";
            File.WriteAllBytes(path, coolMomentPhoto);

            //Share!
            ShareSocialMedia.ShareImage(path, string.Empty, string.Empty, description);
        }

        /// <summary>
        /// Copies a Screen.height by Screen.height square from the lower left of the texture into a
        /// temporary RGB24 Texture2D through RenderTexture.active, and encodes it as PNG. It then
        /// clears RenderTexture.active and destroys the temporary texture.
        /// </summary>
        public static byte[] RenderTextureToByteArray(RenderTexture targetTexture)
        {
            var height = Screen.height;
            var tex = new Texture2D(height, height, TextureFormat.RGB24, false);
            RenderTexture.active = targetTexture;
            tex.ReadPixels(new Rect(0, 0, height, height), 0, 0);
            tex.Apply();
            RenderTexture.active = null;
            byte[] image = tex.EncodeToPNG();
            Destroy(tex);

            return image;
        }

        public static string GetDescriptionFromMomentType(MomentType type)
        {
            if (RandomDescriptions.ContainsKey(type))
            {
                var descriptions = RandomDescriptions[type];
                if (descriptions != null && descriptions.Count > 0)
                {
                    // Random.Range with int bounds excludes the upper bound, so every entry of the
                    // list can be picked.
                    var randomPick = UnityEngine.Random.Range(0, descriptions.Count);
                    return descriptions[randomPick];
                }
            }

            return string.Empty;
        }

        #endregion

        #region Getters

        /// <summary>
        /// Returns a value from 0.01 to 0.19.
        /// </summary>
        public static float NotVeryCool()
        {
            return 0.1f + UnityEngine.Random.Range(-0.09f, 0.09f);
        }

        /// <summary>
        /// Returns a value from 0.21 to 0.61.
        /// </summary>
        public static float PrettyCool()
        {
            return 0.41f + UnityEngine.Random.Range(-0.2f, 0.2f);
        }

        /// <summary>
        /// Returns a value from 0.75 to 1.25; the three bands do not overlap, so a closer kill
        /// always scores higher.
        /// </summary>
        public static float Awesome()
        {
            return 1f + UnityEngine.Random.Range(-0.25f, 0.25f);
        }

        #endregion

        #region WorldEvents

        public void OnPlayerKilled(Player killer, Player victim)
        {
            // Only a kill of someone else by the main player counts.
            if (!killer.MainPlayer || killer == victim)
                return;

            AddCoolMomentBasedOnDistance(killer.transform.position, victim.transform.position, MomentType.Kill);
        }

        /// <summary>
        /// Same filter by identity for events that carry only the killer's id; the event is ignored
        /// when there is no main player.
        /// </summary>
        public void OnPlayerKilled(int killerId, Player victim)
        {
            if (victim.PlayerIdentity == killerId)
                return;

            if (GameController.MainPlayer == null || killerId != GameController.MainPlayer.PlayerIdentity)
                return;

            AddCoolMomentBasedOnDistance(GameController.MainPlayer.transform.position,
                victim.transform.position, MomentType.Kill);
        }

        public void OnPlayerBlocked(int blockerId)
        {
            if (blockerId != GameController.MainPlayer.PlayerIdentity)
                return;

            // A block by the main player is proposed at PrettyCool with a 0.1 s delay.
            AddNextFrame(PrettyCool(), MomentType.Block, 0.1f);
        }

        private void OnAboutToDrop(int droppingOn)
        {
            if (droppingOn != GameController.MainPlayer.PlayerIdentity)
                return;

            AddNextFrame(PrettyCool(), MomentType.AboutToDrop, 0);
        }

        /// <summary>
        /// Fires once when the drop value is above 0.1 and subtracting this frame's deltaTime
        /// brings it to 0.1 or below. For example, 0.12 with a deltaTime of 0.033 gives 0.087.
        /// targetIndex indexes GameController.Players, and a negative index is ignored.
        /// </summary>
        public void CurrentDrop(float drop, int targetIndex)
        {
            if (drop > 0.1f && drop - Time.deltaTime <= 0.1f && targetIndex >= 0)
            {
                var dropTarget = GameController.Players[targetIndex].PlayerIdentity;
                OnAboutToDrop(dropTarget);
            }
        }

        /// <summary>
        /// Scores a kill by the distance between the two positions and chains it to a streak.
        /// Within 1.5 units it adds Awesome and proposes with a 0.5 s delay; within 4 units it adds
        /// PrettyCool with a 0.4 s delay. Farther kills only add NotVeryCool to the streak and
        /// propose nothing. Example: a kill at 1 unit after a long gap scores about 1.0, and
        /// another 300 ms later at 3 units makes the streak count 1 and proposes about 1.0 + 0.41 +
        /// 0.75 = 2.16.
        /// </summary>
        private void AddCoolMomentBasedOnDistance(Vector3 a, Vector3 b, MomentType type)
        {
            var distance = (a - b).magnitude;
            var nowStamp = DateTime.UtcNow;
            var delta = (nowStamp - _lastKillTimeStamp).TotalMilliseconds;
            
            //Update streak data
            if (delta <= 400)
            {
                _numberOfStreaks += 1;
            }
            else
            {
                _numberOfStreaks = 0;
                _accumulatedStreak = 0.0f;
            }

            _lastKillTimeStamp = nowStamp;

            if (distance <= 1.5f)
            {
                _accumulatedStreak += Awesome();
                AddNextFrame(_accumulatedStreak + _numberOfStreaks * StreakBonus, type, 0.5f);
            }
            else if (distance <= 4.0f)
            {
                _accumulatedStreak += PrettyCool();
                AddNextFrame(_accumulatedStreak + _numberOfStreaks * StreakBonus, type, 0.4f);
            }
            else
            {
                _accumulatedStreak += NotVeryCool();
            }
        }

        #endregion

        #region Gibs

        public void AddGib(Player player, DeathAnimation type, GameObject go)
        {
            // Ids come from GibId, so each registered gib gets its own Id.
            _gibs.Add(new Gib {Id = ++GibId, Owner = player, Type = type, GibObject = go});
        }

        public void AddGib(Player player, SharedTextures texture, GameObject go)
        {
            _gibs.Add(new Gib {Id = ++GibId, Owner = player, Texture = texture, GibObject = go});
        }

        /// <summary>
        /// Copies every registered gib within the radius into toAddTo, storing its x/y offset from
        /// centerPosition for later bubble placement; gibs whose object is null or destroyed are
        /// skipped.
        /// </summary>
        private void AddGibsCloseEnough(List<Gib> toAddTo, Vector3 centerPosition, float sqrIncludeRadius)
        {
            for (var i = _gibs.Count - 1; i >= 0; i--)
            {
                var origGib = _gibs[i];
                if (origGib.GibObject != null)
                {
                    var toGibObject = origGib.GibObject.transform.position - centerPosition;
                    if (toGibObject.sqrMagnitude <= sqrIncludeRadius)
                    {
                        var isNew = true;
                        for (var j = toAddTo.Count - 1; j >= 0; j--)
                        {
                            if (toAddTo[j].Id == origGib.Id)
                            {
                                isNew = false;
                                break;
                            }
                        }

                        if (isNew)
                        {
                            toAddTo.Add(new Gib
                            {
                                Owner = origGib.Owner,
                                Type = origGib.Type,
                                Texture = origGib.Texture,
                                DeltaPosition = new Vector2(toGibObject.x, toGibObject.y)
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the registered gibs; stored moments keep their own copies.
        /// </summary>
        public void ClearGibs()
        {
            _gibs.Clear();
        }

        #endregion

        #region CoolMoments.Shared

        public int GetNumberOfCoolMoments()
        {
            return _coolMoments.Count;
        }

        #endregion
    }
}
