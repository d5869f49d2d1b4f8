/*
 * Adjusts the main menu for players still in onboarding. On each scene load, a positive onboarding
 * state on build index 1 swaps the daily challenge controller for its onboarding variant and sets
 * a flag. Start then reads that flag to show forced-click overlays. Each overlay hides side UI,
 * raises one panel above the overlay on a high-order sub-canvas, and permits presses on a single
 * button. The component destroys itself once onboarding is complete. The static helpers for paths
 * and sub-canvases are public for use by other UI code.
 */
using com.syvefen.fra.model;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes
{
	public class OnboardingSceneModifier : MonoBehaviour
	{
		/// <summary>
		/// Sorting order given to sub-canvases that must draw above the overlay.
		/// IsAttachedSubCanvas also uses it as the threshold.
		/// </summary>
		public const int SUBCANVAS_SORTINGORDER = 1000;
		private bool _shouldCheckForOverlays;

		private bool _highlightedMoveToStore = false;
		private bool _highlightedPowerUpTab = false;
		private bool _highlightedEquipExplosionTrap = false;
		private Button _buttonToHighlight;
		private float offset;

		/// <summary>
		/// Unity raises sceneLoaded for a scene after its objects' Awake and before their Start. So
		/// when this object loads with the scene, OnSceneLoaded has already set the flag by the
		/// time Start runs.
		/// </summary>
		protected void Start()
		{
			if (_shouldCheckForOverlays)
			{
				CheckIfShouldShowOverlay();
			}
		}

		protected void Update()
		{
		}

		void Awake()
		{
			// The subscription is removed in OnDestroy, which also runs after Destroy(this) below.
			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		void OnDestroy()
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}

		void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
		{
			int currentOnboardingState = 0;
			// A missing onboarding state counts as state 0, which does nothing.
			if (Storage.Instance.OnboardingState != null)
			{
				if (Storage.Instance.OnboardingState.IsOnboardingCompleted())
				{
					// Removes only this component, and with it the scene-load subscription.
					Destroy(this);
					return;
				}
				currentOnboardingState = Storage.Instance.OnboardingState.GetCurrentOnboardingState();
			}
			// Build index 1 is taken to be the main menu, as in CheckIfShouldShowFirstStep.
			if (currentOnboardingState > 0 && scene.buildIndex == 1)
			{
				com.syvefen.core.log.Loggers.Game.Debug("Loaded Main Menu");
				MainMenu mainMenu = FindObjectOfType<MainMenu>();
				DailyChallenge dailyChallengeController = FindObjectOfType<DailyChallenge>();
				if (mainMenu && dailyChallengeController)
				{
					GameObject dailyChallengeGO = dailyChallengeController.gameObject;
					// Swaps in the onboarding controller on the same GameObject. It copies the
					// container and prefab references, repoints MainMenu to it, then destroys the
					// original so only one controller remains.
					OnboardingDailyChallenge onboardingDailyChallenge =  dailyChallengeGO.AddComponent<OnboardingDailyChallenge>();
					onboardingDailyChallenge.DailyChallengeContainer = dailyChallengeController.DailyChallengeContainer;
					onboardingDailyChallenge.DailyChallengeCellPrefab = dailyChallengeController.DailyChallengeCellPrefab;
					onboardingDailyChallenge.DailyRewardCellPrefab = dailyChallengeController.DailyRewardCellPrefab;
					mainMenu.DailyChallengeController = onboardingDailyChallenge;
					Destroy(dailyChallengeController);
				}
				// Start reads this flag to decide whether overlays are checked.
				_shouldCheckForOverlays = true;
			}
		}

		public void CheckIfShouldShowOverlay()
		{
			int currentOnboardingState = 0;
			if (Storage.Instance.OnboardingState != null)
			{
				currentOnboardingState = Storage.Instance.OnboardingState.GetCurrentOnboardingState();
			}

			// A state of zero or below, including a missing state, shows no overlay.
			if (currentOnboardingState <= 0)
				return;

			CheckIfShouldShowFirstStep(currentOnboardingState);

			CheckForOnboardingClaimHelp();
		}

		/// <summary>
		/// Finds the objects under one of two layouts. If SignStick sits directly under
		/// Canvas/Anchor, that path is the base; otherwise the objects are looked up inside the
		/// scroll view's S0 anchor.
		/// </summary>
		public static string GetBasePathToObjects()
		{
			if (GameObject.Find("Canvas/Anchor/SignStick") != null)
			{
				return "Canvas/Anchor/";
			}
			return "Canvas/Background/Scroll View/Viewport/Content/S0/Anchor/";
		}


		private void CheckForOnboardingClaimHelp()
		{
			// Claim helper needs to be shown here and not the OnboardingState because we don't know what happens when it's shown
			// for how many times it has been shown we need to see if the claim button exists first
			if (!Storage.Instance.OnboardingState.ShowClaimDauilyChallengeHelperHand())
			{
				return;
			}
			// If several cells are claimable, the loop keeps the one with the lowest local y. For
			// example, cells at y -50 and y -200 give the -200 cell.
			var allDailyChallengeCells = FindObjectsOfType<DailyChallengeCell>();

			DailyChallengeCell readyToClaimCell = null;
			foreach (var dailyChallengeCell in allDailyChallengeCells)
			{
				if (dailyChallengeCell.IsReadyToClaim())
				{
					if (readyToClaimCell == null)
					{
						readyToClaimCell = dailyChallengeCell;
					}
					else if (readyToClaimCell.transform.localPosition.y > dailyChallengeCell.transform.localPosition.y)
					{
						readyToClaimCell = dailyChallengeCell;
					}
				}
			}

			if (readyToClaimCell == null)
			{
				// With no claimable cell, this pass is counted as a game played without claiming.
				Storage.Instance.OnboardingState.IncrementGamesPlayedWithoutClaiming(true);
			}
			else
			{
				// The hand uses the same offset (-82, -127, 1), scale (-1, 1, 1) and 99-degree
				// rotation as the helper click in the claim overlay below, so both look alike.
				GameObject prefab = Instantiate<GameObject>(Resources.Load<GameObject>("Prefab/UI/Hand_Click"));
				prefab.transform.SetParent(readyToClaimCell.transform.Find("RightPart/DailyChallengeIcon"));
				prefab.transform.localScale = VectorUtils.SetVectorComponentsTo(prefab.transform.localScale, -1, 1, 1);
				prefab.transform.localPosition = VectorUtils.SetVectorComponentsTo(prefab.GetComponent<RectTransform>().anchoredPosition, -82, -127, 1);
				prefab.transform.localRotation = Quaternion.Euler(0, 0, 99);
			}
		}

//
// These are the first onboarding races which show the overlay
//
		private void CheckIfShouldShowFirstStep(int currentOnboardingState)
		{
			// This step runs only while waiting for a name and on the main menu.
			Scene scene = SceneManager.GetActiveScene();
			bool isMainMenu = scene.buildIndex == 1; // assume buildIndex=1 is MainMenu

			if (currentOnboardingState == OnboardingState.WaitingForName && isMainMenu)
			{
				// The onboarding challenge is looked up by this fixed id and matched against cells
				// by the same id.
				int challengeId = 1001;
				var onboardingAchievement =
					Storage.Instance.OnboardingState.GetOnboardingChallenge(challengeId);

				// Started progress either leads to the reward or asks for another race. No
				// challenge or no progress shows the intro overlay. A challenge that is completed
				// with zero progress matches neither branch and shows nothing.
				if (onboardingAchievement != null && onboardingAchievement.GetPercentComplete() > 0f)
				{
					GameObject infoBarPlayerInfo = GameObject.Find("Canvas/Anchor/InfoBar/PlayerInfo");
					// GameObject.Find returns null for missing or inactive objects, so these paths
					// must resolve at this point.
					infoBarPlayerInfo.SetActive(false);
					GameObject mainMenuPlayerGroup = GameObject.Find(GetBasePathToObjects() + "PlayerAreas");
					mainMenuPlayerGroup.SetActive(false);
					GameObject.Find("Canvas/Anchor/FriendButton").SetActive(false);
					GameObject.Find("Canvas/Anchor/ChatButton").SetActive(false);

					HideNewsButton();

					if (onboardingAchievement.IsCompleted())
					{
						// Player info comes back once the challenge is completed, while the other
						// hidden items stay hidden.
						infoBarPlayerInfo.SetActive(true);
						if (onboardingAchievement.IsClaimed())
						{
							// The reward was already claimed, so the state is told and no overlay
							// is shown.
							Storage.Instance.OnboardingState.OnClaimedOnboardingChallenge(challengeId);
						}
						else
						{
							var allDailyChallengeCells = FindObjectsOfType<DailyChallengeCell>();

							Button button = null;
							foreach (var dailyChallengeCell in allDailyChallengeCells)
							{
								int chId = dailyChallengeCell.GetChallenge();
								// The loop does not stop at a match, so the last matching cell's
								// claim button wins.
								if (chId == challengeId)
								{
									button = dailyChallengeCell.transform.Find("RightPart/ClaimButton").GetComponent<Button>();
								}
							}
							if (button != null)
							{
								GameObject daialyChallengeView = GameObject.Find(GetBasePathToObjects() + "DailyChallenge");

								// The sub-canvas lifts the panel above the overlay. A nested
								// canvas needs its own GraphicRaycaster for its buttons to receive
								// clicks.
								Canvas subCanvas = AttachSubCanvas(daialyChallengeView, SUBCANVAS_SORTINGORDER);
								GraphicRaycaster rc = daialyChallengeView.AddComponent<GraphicRaycaster>();

								OverlayParameters overlayParameters = new OverlayParameters()
								{
									ButtonToAllowPressesOn = button,
									HelperText = "Let's Get The Reward!",
									PutHelperClickInFront = true,
									KeepAlive = true,
									HelperClickPosition = new Vector3(-82, -127, 1),
									HelperClickScale = new Vector3(-1, 1, 1),
									HelperClickRotation = 99,
									DoNotCopyButton = true,
									OnPressCallback = () =>
									{
										// After the claim press, the panel returns to the main
										// canvas, and a transparent overlay then locks all input.
										Destroy(rc);
										Destroy(subCanvas);
										LockUserInput();
									}
								};
								ForceClickOverlay.CreateOverlay(overlayParameters);
							}
							else
							{
								Debug.Log("Could not find achievement to hightlight");
							}
						}
					}
					else
					{
						Button button = GameObject.Find(GetBasePathToObjects() + "PlayButtonSign/PlayButtonGroup/PlayButton").GetComponent<Button>();
						Button buttonSettings = GameObject.Find(GetBasePathToObjects() + "PlayButtonSign/PlayButtonGroup/PlaySettingsButton").GetComponent<Button>();
						// Settings are disabled so that Play is the only way forward.
						buttonSettings.interactable = false;

						GameObject dailyChallengeView = GameObject.Find(GetBasePathToObjects() + "DailyChallenge");
						// this has to be animation false in editor or it is overwritten
						Animator dailyChallengeViewAnimator = dailyChallengeView.GetComponent<Animator>();
						dailyChallengeViewAnimator.enabled = false;

						Vector3 orgPos = dailyChallengeView.GetComponent<RectTransform>().anchoredPosition3D;
						// Slides the panel from 200 units above its anchored position down to that
						// position.
						StartCoroutine(CoroutineUtils.MoveFromToAnchored(dailyChallengeView.GetComponent<RectTransform>(),
							orgPos + new Vector3(0, 200, 0),
							orgPos,
							200));

						// No raycaster is added here; the press callback removes the sub-canvas
						// and any raycaster on it.
						Canvas subCanvas = AttachSubCanvas(dailyChallengeView, SUBCANVAS_SORTINGORDER);

						OverlayParameters overlayParameters = new OverlayParameters()
						{
							ButtonToAllowPressesOn = button,
							HelperText = "Great race!\nRace again for a reward!",
							OnPressCallback = () =>
							{
								Destroy(subCanvas.GetComponent<GraphicRaycaster>());
								Destroy(subCanvas);
							}
						};
						ForceClickOverlay.CreateOverlay(overlayParameters);
					}
				}
				else if (onboardingAchievement == null || onboardingAchievement.IsCompleted() == false)
				{
					// The daily challenge panel is hidden through its CanvasGroup rather than by
					// deactivating it.
					CanvasGroupUtil.ToggleCanvasGroup(GameObject.Find(GetBasePathToObjects() + "DailyChallenge").GetComponent<CanvasGroup>(), false);
					GameObject mainMenuPlayerGroup = GameObject.Find(GetBasePathToObjects() + "PlayerAreas");
					mainMenuPlayerGroup.SetActive(false);
					GameObject.Find("Canvas/Anchor/InfoBar/PlayerInfo").SetActive(false);
					GameObject.Find("Canvas/Anchor/FriendButton").SetActive(false);
					GameObject.Find("Canvas/Anchor/ChatButton").SetActive(false);

					HideNewsButton();

					Button button = GameObject.Find(GetBasePathToObjects() + "PlayButtonSign/PlayButtonGroup/PlayButton").GetComponent<Button>();
					Button buttonSettings = GameObject.Find(GetBasePathToObjects() + "PlayButtonSign/PlayButtonGroup/PlaySettingsButton").GetComponent<Button>();
					buttonSettings.interactable = false;

					OverlayParameters overlayParameters = new OverlayParameters()
					{
						ButtonToAllowPressesOn = button,
						ShowBandages = true,
						HelperText = "You got me good!\nLets play a proper race!"
					};
					ForceClickOverlay.CreateOverlay(overlayParameters);
				}
			}
		}

		/// <summary>
		/// Unlike the other lookups, a missing news button is tolerated.
		/// </summary>
		private void HideNewsButton()
		{
			GameObject newsButton = GameObject.Find("Canvas/Anchor/NavbarRight/NewsButton");
			if (newsButton != null)
			{
				newsButton.SetActive(false);
			}
		}

		/// <summary>
		/// An overlay with no allowed button and a kept-alive transparent background catches every
		/// press.
		/// </summary>
		private void LockUserInput()
		{
			OverlayParameters overlayParameters = new OverlayParameters();
			overlayParameters.TransparentBackground = true;
			overlayParameters.KeepAlive = true;
			ForceClickOverlay.CreateOverlay(overlayParameters);
		}

		/// <summary>
		/// Reuses an existing Canvas or adds one. Override sorting on the UIOverlay layer makes it
		/// draw by its own order instead of its parent's.
		/// </summary>
		public static Canvas AttachSubCanvas(GameObject container, int sortingOrder = SUBCANVAS_SORTINGORDER)
		{
			Canvas canvas = container.GetComponent<Canvas>();
			if (!canvas)
			{
				canvas = container.AddComponent<Canvas>();
			}
			canvas.overrideSorting = true;
			canvas.sortingLayerName = "UIOverlay";
			canvas.sortingOrder = sortingOrder;
			return canvas;
		}      

		/// <summary>
		/// Any canvas with order 1000 or more counts as attached. For example, 1000 gives true and
		/// 999 gives false, and a null or destroyed canvas gives false.
		/// </summary>
		public static bool IsAttachedSubCanvas(Canvas c)
		{
			if (!c)
			{
				return false;
			}
			if (c.sortingOrder >= SUBCANVAS_SORTINGORDER)
			{
				return true;
			}
			return false;
		}
	}
}
