/*
 * Runs a scripted tutorial race in a fixed scene. Start looks up scene objects by hierarchy path,
 * sets up two bots and the main player, and places the camera one screen left of its normal offset
 * behind a welcome overlay. Update first plays a timed camera pan and a 3-2-1-GO countdown. Only
 * after that does it start the player and check analytics checkpoints, the goal and an automatic
 * break of a blocking object. Trigger volumes enable the jump, slide and power-up buttons in turn,
 * and a hand is shown over a button when the player stalls in set x ranges. Reaching the goal
 * records the next onboarding state locally and on the server, then loads the main menu.
 */
using System;
using System.Collections.Generic;
using com.syvefen.fra.analytics;
using com.syvefen.fra.gamePlay.objects;
using com.syvefen.fra.map;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.scenes;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.syvefen.fra.gamePlay
{
	public class OnboardingController : MonoBehaviour
	{
		public Image JumpButtonImage, PowerUpButtonImage, SlamButtonImage;
		public EventTrigger JumpAreaTrigger, PowerUpAreaTrigger, SlamAreaTrigger;
		public Text OnboardingText, CountdownText;
		public AudioSource SoundCountdown, SoundGo;
		public GameObject SkipOnboardingButton;
		/// <summary>
		/// Starts outside the 1 to 3 range, so the first number shown also plays its sound.
		/// </summary>
		private int _lastSecSoundPlayed = 5;
		public GameObject PlayerPrefab;

		private Player _mainPlayer, _botPlayerEnd, _botPlayerStart;

		private Vector3 _goalLocation;
		private GameObject _goal;

		public GameObject AnimationHand;
		private CanvasGroup _animationHandCanvasGroup;
		private bool _willActivateHand = false;

		/// <summary>
		/// Its children's x positions become the ordered analytics checkpoints.
		/// </summary>
		private Transform _analyticsCheckpoints;
		/// <summary>
		/// World x past which the breakable object is broken after a delay.
		/// </summary>
		private float _autoBreakCheck;
		/// <summary>
		/// Time the player first passed _autoBreakCheck; MaxValue means not yet.
		/// </summary>
		private DateTime _passedAutoBreakPoint = DateTime.MaxValue;
		private Breakable _breakableScript;
		private GameObject _playersParentGameObject;

		private Camera _camera;
		private GamePlayCamera _gamePlayCamera;
		private Vector3 _gamePlayCameraStartOffset;
		private Vector3 _gamePlayCameraTargetOffset;

		/// <summary>
		/// MaxValue keeps the pan from starting until a time is set.
		/// </summary>
		private DateTime _startPanning = DateTime.MaxValue;

		private bool _donePanning = false;
		private bool _removedHelper = false;

		private bool finishedOnboarding = false;
		/// <summary>
		/// Set once the goal is reached; the main menu loads after this time.
		/// </summary>
		private DateTime moveToMainMenuAt = DateTime.MaxValue;

		protected void Awake()
		{
			OnboardingText.enabled = false;
		}

		protected void Start()
		{
			_playersParentGameObject = GameObject.Find("Players");

			_botPlayerStart = GameObject.Find("Players/PlayerBotStart").GetComponent<Player>();
			_botPlayerStart.SetPlayerOutfit(Outfit.GetDefaultOutfit());
			_botPlayerStart.Spine.SetAccessory(AccessoriesIndecies.Avatar, 1001);

			_botPlayerEnd = GameObject.Find("Players/PlayerBotEnd").GetComponent<Player>();
			_botPlayerEnd.SetPlayerOutfit(Outfit.GetDefaultOutfit());
			_botPlayerEnd.Spine.SetAccessory(AccessoriesIndecies.Avatar, 1001);

			_goal = GameObject.Find("GoalLocation");

			_analyticsCheckpoints = GameObject.Find("AnalyticsCheckpoints").GetComponent<Transform>();
			_breakableScript = GameObject.Find("LevelObjects/BreakableBig").GetComponent<Breakable>();
			_autoBreakCheck = GameObject.Find("AutoBreakCheck").GetComponent<Transform>().position.x;

			_goalLocation = _goal.transform.position;

			_animationHandCanvasGroup = AnimationHand.GetComponent<CanvasGroup>();
			HideAnimationArrow();

			_camera = Camera.main;
			_camera.backgroundColor = MapTheme.ClearColor[Theme.Forest];
			_gamePlayCamera = _camera.GetComponent<GamePlayCamera>();

			_gamePlayCameraTargetOffset = _gamePlayCamera.Offset;

			// Visible world width from the orthographic size. Subtracting it starts the camera a
			// full screen left of its final offset.
			float screenHeight = (2f * _camera.orthographicSize);
			float screenWidth = screenHeight * _camera.aspect;
			_gamePlayCameraStartOffset = _gamePlayCameraTargetOffset - new Vector3(screenWidth, 0f, 0f);

			Button button = (GameObject.Find("Canvas/Anchor/ExitButton")).GetComponent<Button>();
			// Existing listeners are removed, so the exit button only opens the skip confirmation.
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(ShowAreYouSureDialog);

			// CreateHints reads _mainPlayer, so CreatePlayer must run first.
			CreateAnalyticsPointList();
			CreatePlayer();
			CreateHints();
			SetCameraStartPosition();

			FraAnalytics.ActiveMapID = 0;
			CreateHelperWelcome();
		}

		private List<float> _analyticsPoints;
		private int _activeIndex;

		private void CreateAnalyticsPointList()
		{
			_analyticsPoints = new List<float>();

			for (int i = 0; i < _analyticsCheckpoints.childCount; i++)
			{
				float f = _analyticsCheckpoints.GetChild(i).transform.position.x;
				_analyticsPoints.Add(f);
			}

			// Ascending order lets CheckForAnalyticsPointPassed walk the list with a single index.
			_analyticsPoints.Sort((p1, p2) => p1.CompareTo(p2));
		}


		private void CreatePlayer()
		{
			GameController.GameMode = GameMode.Onboarding;

			GameObject player = (GameObject)Instantiate(PlayerPrefab, StartLocation.Instance.GetStartLocation(-1), Quaternion.identity);

			_mainPlayer = player.GetComponent<Player>();
			_mainPlayer.SetPlayerOutfit(Outfit.GetDefaultOutfit());
			_mainPlayer.MainPlayer = true;

			player.transform.parent = _playersParentGameObject.transform;

			GamePlayCamera.IsInGame(true);
			GamePlayCamera.Target = _mainPlayer.transform;

			// The bots are listed too, so the death animation controller initialised from this
			// list covers all three.
			GameController.Players.Add(_mainPlayer);
			GameController.Players.Add(_botPlayerStart);
			GameController.Players.Add(_botPlayerEnd);

			// A press hides any hand shown for that button; EnablePowerUpButton later clears the
			// jump and slam handlers.
			JumpAreaTrigger.GetComponent<GameButton>().PressedAction += ResetJumpArrowTimer;
			SlamAreaTrigger.GetComponent<GameButton>().PressedAction += ResetSlamArrowTimer;
			PowerUpAreaTrigger.GetComponent<GameButton>().PressedAction += ResetPowerUpArrowTimer;

			DeathAnimationController.Instance.Init(GameController.Players);
		}

		private void CreateHints()
		{
			Transform list = GameObject.Find("OnboardingTriggers").transform;
			for (int i = 0; i < list.childCount; i++)
			{
				OnboardingTextHint trigger = list.GetChild(i).GetComponent<OnboardingTextHint>();
				Action functionToCall = null;

				// Child index picks the callback: 0 jump, 1 slide, 2 power-up, 3 end bot runs.
				// Further children keep their own Trigger but still get the player transform.
				if (i == 0)
				{
					functionToCall = EnableJumpButton;
				}

				if (i == 1)
				{
					functionToCall = EnableSlideButton;
				}

				if (i == 2)
				{
					functionToCall = EnablePowerUpButton;
				}

				if (i == 3)
				{
					functionToCall = BotStartRunning;
				}

				if (functionToCall != null)
				{
					trigger.Trigger = functionToCall;
				}

				trigger.PlayerTransform = _mainPlayer.transform;
			}
		}

		private void SetCameraStartPosition()
		{
			_gamePlayCamera.Offset = _gamePlayCameraStartOffset;
		}

		public void CreateHelperWelcome()
		{
			FraAnalytics.OnboardingGame(1);

			// The pan starts 4 s from now, or at once if the overlay is tapped.
			StartPanningSoon();
			OverlayParameters parameters = new OverlayParameters
			{
				HelperText = "Hi! Let's race to Town!",
				TransparentBackground = true,
				OnPressCallback = delegate
				{
					_startPanning = DateTime.UtcNow;
				}
			};

			ForceClickOverlay.CreateOverlay(parameters);
		}

		private void StartPanningSoon()
		{
			_startPanning = DateTime.UtcNow.AddSeconds(4);
		}

		protected void Update()
		{
			if (!_donePanning)
			{
				// Gameplay checks wait until the pan and countdown are over.
				WaitForPanningToComplete();
				return;
			}

			CheckForAnalyticsPointPassed();

			CheckIfPlayerHasFinishedOnboarding();
			CheckAutoBreakPoint();
		}

		private void CheckAutoBreakPoint()
		{
			var playerX = _mainPlayer.transform.position.x;
			if (playerX > _autoBreakCheck)
			{
				var now = DateTime.UtcNow;
				// Keeps the earliest time past the point; the MaxValue start makes the first such
				// frame record it.
				if (now < _passedAutoBreakPoint)
				{
					_passedAutoBreakPoint = now;
				}

				// Ten seconds after first passing, the object is broken unless its broken renderer
				// is already enabled.
				if (now > _passedAutoBreakPoint.AddSeconds(10) && !_breakableScript.Broken.enabled)
				{
					_breakableScript.Break();
				}
			}
		}

		private void CheckForAnalyticsPointPassed()
		{
			// -1 means every checkpoint has been reported.
			if (_activeIndex == -1) return;

			float x = _mainPlayer.transform.position.x;

			float checkpoint = _analyticsPoints[_activeIndex];

			if (x > checkpoint)
			{
				// At most one checkpoint is reported per frame, by its index.
				FraAnalytics.OnboardingGameDetail(_activeIndex);
				_activeIndex += 1;
				if (_activeIndex > _analyticsPoints.Count - 1)
				{
					_activeIndex = -1;
				}

			}
		}

		/// <summary>
		/// Easing curve sampled with the pan's progress.
		/// </summary>
		public AnimationCurve ErlendsCurve;
		private void WaitForPanningToComplete()
		{
			// Negative while still waiting for the overlay tap or the 4 s delay.
			double waitUntilSecond = (DateTime.UtcNow - _startPanning).TotalSeconds;

			if (waitUntilSecond < 0)
			{
				// Dont move the camera at all, still clicking the premove the preMove screen.
			}
			else if (waitUntilSecond < 0.5)
			{
				// Dont move the camera, still initializing
				_gamePlayCamera.Offset = _gamePlayCameraStartOffset;
			}
			else if (waitUntilSecond < 3.5)
			{
				// Move the camera from the edge of the start to the middle using a AnimationCurve
				float currentX = _gamePlayCamera.Offset.x;

				// Progress is 0 at 0.5 s, 0.5 at 1.5 s and 1 at 2.5 s.
				float timeMove = (float)((waitUntilSecond - 0.5) / 2.0);

				float evaluation = ErlendsCurve.Evaluate(timeMove);

				// Blends the start and target offsets by the curve value.
				Vector3 newOffset = _gamePlayCameraStartOffset * (1f - evaluation) + _gamePlayCameraTargetOffset * evaluation;

				_gamePlayCamera.Offset = newOffset;

				currentX = _gamePlayCamera.Offset.x - currentX;

				if (!_removedHelper)
				{
					// The welcome overlay is closed once, when panning begins.
					_removedHelper = true;
					ForceClickOverlay.ForceCloseOverlay();
				}
			}
			else if (waitUntilSecond < 7.5)
			{
				// Count down 3...2...1...GO!
				int n = 3 - (int)(waitUntilSecond - 3.5);
				// n falls with whole seconds past 3.5: 3.5 gives 3, 4.5 gives 2, 5.5 gives 1 and
				// 6.5 gives 0, which shows GO.
				if (n > 0)
				{
					// A sound plays only when the number changes.
					if (_lastSecSoundPlayed != n && SoundCountdown)
					{
						_lastSecSoundPlayed = n;
						SoundCountdown.Play();
					}
					CountdownText.text = string.Empty + n;
				}
				else
				{
					// GO starts the start bot once; the main player starts only when this window
					// ends at 7.5 s.
					if (!_botPlayerStart.GameStarted)
					{
						_botPlayerStart.GameStarted = true;
						if (SoundGo)
						{
							SoundGo.Play();
						}
						CountdownText.text = "GO!";
					}
				}
			}
			else
			{
				FraAnalytics.OnboardingGame(2);

				CountdownText.enabled = false;
				// Snaps the camera to its final offset after the curve.
				_gamePlayCamera.Offset = _gamePlayCameraTargetOffset;
				_donePanning = true;

				_mainPlayer.StartGame();
			}
		}

		private void EnableJumpButton()
		{
			ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.ONBOARDINGUP, 9999);
			// The start bot is removed when the jump lesson begins.
			_botPlayerStart.transform.gameObject.SetActive(false);
			JumpAreaTrigger.GetComponent<GameButton>().PressedAction += _mainPlayer.Up;
			FraAnalytics.OnboardingGame(3);
		}

		private void ShowAnimationArrowWithYOffset(Transform toAttachTo, float xOffset, float yOffset,
			float rotationZ, float xScale)
		{
			_animationHandCanvasGroup.alpha = 1f;
			// Parented with local values kept, so the offsets are relative to the button.
			AnimationHand.transform.SetParent(toAttachTo, false);
			Vector3 localPosition = AnimationHand.transform.localPosition;
			// Offsets are scaled by camera pixel size over screen size, so they shrink when the
			// camera draws to part of the screen.
			localPosition.x = xOffset * ((float) Camera.main.pixelWidth / (float) Screen.width);
			localPosition.y = yOffset * ((float) Camera.main.pixelHeight / (float) Screen.height);
			AnimationHand.transform.localPosition = localPosition;
			AnimationHand.transform.localRotation = Quaternion.Euler(0, 0, rotationZ);
			// A negative x scale mirrors the hand.
			AnimationHand.transform.localScale = new Vector3(xScale, 1, 1);
		}

		private DateTime _actionCooldown = DateTime.MinValue;
		private void HideAnimationArrow()
		{
			// For 300 ms after hiding, the stall checks cannot arm the hand again.
			_actionCooldown = DateTime.UtcNow.AddMilliseconds(300);
			_animationHandCanvasGroup.alpha = 0f;
			_willActivateHand = false;
		}

		private void EnableSlideButton()
		{
			ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.ONBOARDINGDOWN, 9999);
			SlamAreaTrigger.GetComponent<GameButton>().PressedAction += _mainPlayer.Down;
			FraAnalytics.OnboardingGame(4);

			// The slam hand appears 3.5 s later unless the slam button is pressed first.
			_enabledDownButtonTimestamp = DateTime.UtcNow.AddSeconds(3.5);
		}

		private void BotStartRunning()
		{
			_botPlayerEnd.GameStarted = true;
		}

		private void EnablePowerUpButton()
		{
			ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.ONBOARDINGPU, 9999);
			PowerUpAreaTrigger.GetComponent<GameButton>().PressedAction += _mainPlayer.UsePowerup;
			FraAnalytics.OnboardingGame(5);

			_enabledPowerUpButtonTimestamp = DateTime.UtcNow.AddSeconds(3.5);

			JumpButtonImage.color = Color.grey;
			// Assigning null drops every handler, including movement and arrow resets, so only the
			// power-up button responds afterwards.
			JumpAreaTrigger.GetComponent<GameButton>().PressedAction = null;
			SlamButtonImage.color = Color.grey;
			SlamAreaTrigger.GetComponent<GameButton>().PressedAction = null;
		}

		public void SkipMap()
		{
		}

		public void OnSkipOnboardingButtonPress()
		{
		}

		private void CheckIfPlayerHasFinishedOnboarding()
		{
			DateTime now = DateTime.UtcNow;
			if (!finishedOnboarding && IsInGoal(_mainPlayer))
			{
				_mainPlayer.FinishGame(FinishState.Finished);
				_mainPlayer.PlayGoalApplause();
				finishedOnboarding = true;
				moveToMainMenuAt = DateTime.UtcNow.AddSeconds(2);
				FraAnalytics.OnboardingGame(6);

				// The new onboarding state is stored locally and queued for the server.
				Storage.Instance.OnboardingState.SetCurrentOnboardingState(OnboardingState.WaitingForName);
				SocialServer.Instance.QueueRequest(new NewOnboardingStateRequest(OnboardingState.WaitingForName, false));
			}
			else if (finishedOnboarding)
			{
				// Once finished, the main menu loads after the 2 s delay.
				if ((now - moveToMainMenuAt).TotalSeconds > 0)
				{
					ChangeScene.LoadMainMenu();
				}
			}
			else
			{
				float playerX = _mainPlayer.transform.position.x;
				Vector2 velocity = _mainPlayer.GetComponent<Rigidbody2D>().velocity;
				float playerVelocityX = velocity.x;
				float playerVelocityY = velocity.y;

				ShowAnimationArrowOverJumpButton(now, playerX, playerVelocityX);
				ShowAnimationArrowOverDownButton(now, playerX, playerVelocityX);
				ShowAnimationArrowOverPowerUpButton(now);

				ShowAnimationArrowOverSmashPlatform(playerX, playerVelocityY);
				SlowDownTimeIfTooCloseToFinishLine(playerX);
				CheckIfKilledBotAtEnd();

				// The hand is hidden while the player moves in x ranges 55 to 60, 88 to 100 or 120
				// to 145.
				bool xBetween55And60 = playerX > 55 && playerX < 60;
				bool xBetween96And100 = playerX > 88 && playerX < 100;
				bool xMoreThan120 = playerX > 120;
				bool xLessThan145 = playerX < 145;
				bool shouldInvalidate = (xBetween55And60 || xBetween96And100 || xMoreThan120) && xLessThan145;

				if (shouldInvalidate && Mathf.Abs(playerVelocityX) > 0.01f)
				{
					HideAnimationArrow();
				}
			}
		}

		private void ShowAnimationArrowOverJumpButton(DateTime now, float playerX, float playerVelocityX)
		{
			// Arms the hand when the player stalls (|vx| ≤ 0.01) in 3 to 60 or 96 to 120, with no
			// hand pending and the cooldown over; it appears 200 ms later.
			if ((playerX > 3 && playerX < 60 || playerX > 96 && playerX < 120)
				&& Mathf.Abs(playerVelocityX) <= 0.01f
				&& !_willActivateHand
				&& now > _actionCooldown)
			{
				_willActivateHand = true;
				_enabledJumpButtonTimestamp = now.AddMilliseconds(200);
			}

			if (now > _enabledJumpButtonTimestamp)
			{
				// Reset to MaxValue, so the hand is placed once per arming.
				_enabledJumpButtonTimestamp = DateTime.MaxValue;
				ShowAnimationArrowWithYOffset(JumpButtonImage.transform, -105, 167, 0, -1);
			}
		}

		private DateTime _enabledJumpButtonTimestamp = DateTime.MaxValue;

		private void ShowAnimationArrowOverDownButton(DateTime now, float playerX, float playerVelocityX)
		{
			// Same arming rule as the jump hand, for the slam button, in 70 to 90.
			if (playerX > 70 && playerX < 90 && Mathf.Abs(playerVelocityX) <= 0.01f && !_willActivateHand && now > _actionCooldown)
			{
				_willActivateHand = true;
				_enabledDownButtonTimestamp = now.AddMilliseconds(200);
			}

			if (now > _enabledDownButtonTimestamp)
			{
				_enabledDownButtonTimestamp = DateTime.MaxValue;
				ShowAnimationArrowWithYOffset(SlamButtonImage.transform, -187, 97, 28, -1);
			}
		}

		private DateTime _enabledDownButtonTimestamp = DateTime.MaxValue;

		private void ShowAnimationArrowOverSmashPlatform(float playerX, float playerVelocityY)
		{
			// Between 129 and 133 the hand is refreshed every frame: nearly still vertically
			// points to jump, and rising points to slam.
			if (playerX > 129 && playerX < 133 && playerVelocityY >= 0)
			{
				if (playerVelocityY <= 0.01f)
				{
					ShowAnimationArrowWithYOffset(JumpButtonImage.transform, -105, 167, 0, -1);
				}
				else if (playerVelocityY > 0.01f)
				{
					ShowAnimationArrowWithYOffset(SlamButtonImage.transform, -187, 97, 28, -1);
				}
				else
				{
					HideAnimationArrow();
				}
			}
		}

		private void ShowAnimationArrowOverPowerUpButton(DateTime now)
		{
			// Shown once the 3.5 s delay after EnablePowerUpButton has passed, until the power-up
			// is pressed.
			bool timePassedSinceBothFingersTriggers = (now - _enabledPowerUpButtonTimestamp).TotalSeconds > 0;
			if (timePassedSinceBothFingersTriggers && !_pressedPowerUp)
			{
				_enabledPowerUpButtonTimestamp = DateTime.MaxValue;
				ShowAnimationArrowWithYOffset(PowerUpButtonImage.transform, 127, 164, 0, 1);
			}
		}

		private DateTime _enabledPowerUpButtonTimestamp = DateTime.MaxValue;
		private bool _pressedPowerUp = false;

		private void SlowDownTimeIfTooCloseToFinishLine(float playerX)
		{
			if (_pressedPowerUp) return;

			float x = 282f;
			float slowZone = 10; // how much before finish line it starts to slow

			// At 292 or beyond, the player is held at 292 and time stops until the power-up press
			// restores it.
			if (playerX >= x + slowZone)
			{
				Vector3 playerPosition = _mainPlayer.transform.position;
				playerPosition.x = x + slowZone;
				_mainPlayer.transform.position = playerPosition;
				Time.timeScale = 0;
			}
			else if (playerX > x)
			{
				float slowRange = Mathf.Clamp(playerX - x, 0, slowZone);
				// Time slows linearly from 282 to 292: at x = 287, slowRange is 5 and timeScale is
				// 0.5.
				Time.timeScale = 1 - (slowRange / slowZone);
			}
		}

		private float _alternatorSummer;

		private void CheckIfKilledBotAtEnd()
		{
			// When the end bot dies, its finish is recorded once and the goal moves 18 units ahead
			// of the player.
			if (!_botPlayerEnd.Alive && !_movedFinishFlag)
			{
				_botPlayerEnd.FinishGame(FinishState.Finished);
				_movedFinishFlag = true;
				Vector3 newPosition = _goal.transform.position;
				newPosition.x = _mainPlayer.transform.position.x + 18;
				_goal.transform.position = newPosition;
				// IsInGoal reads _goalLocation, not the goal object, so it is updated too.
				_goalLocation = newPosition;
			}
		}

		private bool _movedFinishFlag = false;

		private bool IsInGoal(Player p)
		{
			// The player must be strictly past the goal's x; height is ignored.
			return p.transform.position.x > _goalLocation.x;
		}

		private void ShowAreYouSureDialog()
		{
			// Confirming runs SkipIntro.
			ModalDialogue.Create("Stop Tutorial", "Are you sure you want to skip the intro to Fun Run Arena?",
				SkipIntro
				);
		}

		private void SkipIntro()
		{
		}


		private void ResetJumpArrowTimer()
		{
			_enabledJumpButtonTimestamp = DateTime.MaxValue;
			HideAnimationArrow();
		}

		private void ResetSlamArrowTimer()
		{
			_enabledDownButtonTimestamp = DateTime.MaxValue;
			HideAnimationArrow();
		}

		private void ResetPowerUpArrowTimer()
		{
			_enabledPowerUpButtonTimestamp = DateTime.MaxValue;
			HideAnimationArrow();
			// Restores normal time if the finish-line slowdown froze it, and the flag turns that
			// slowdown off.
			Time.timeScale = 1f;
			_pressedPowerUp = true;
		}
	}
}
