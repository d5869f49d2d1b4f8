/*
 * Draws a race progress bar. Each frame it places each player's element along the bar by how far
 * that player has moved from the start toward the goal, and swaps its background on elimination or
 * disconnection. Element i of RaceBarElements belongs to player i of GameController.Players. Setup
 * waits for the first Update that sees players; it then orders sorting layers, creates a frozen
 * head portrait per player and destroys unused elements. Each frame it also lifts and fronts the
 * spectated player's element and moves the bullseye marker onto the roulette-selected player.
 */
namespace com.syvefen.fra.ui
{
	using UnityEngine;
	using System.Collections.Generic;
	using com.syvefen.fra.gamePlay.objects;
	using com.syvefen.fra.utils;
	using com.syvefen.fra.gamePlay;
	using com.syvefen.fra.model;
	using com.syvefen.fra.spine;

	public class RaceBar : MonoBehaviour
	{
		public GameObject PlayerIcon;
		public GameObject BullseyePrefab;
		public GameObject Bullseye;
		public List<RectTransform> RaceBarElements = new List<RectTransform>();
		public GameObject PositionText;

		public Vector3 TextOffset = new Vector3(0, 40f, 0f);
		public Vector3 BullseyeOffset = new Vector3(0f, 70f, 0f);
		public Vector3 MainPlayerOffset = new Vector3(0f, 40f, 0f);

		public Sprite PlayerPositionRed;
		public Sprite PlayerPositionDisconnect;
		public Sprite PlayerPositionTeam;
		private List<RectTransform> _faces = new List<RectTransform>();

		private bool _start;
		/// <summary>
		/// Index of the element currently lifted for spectating; -1 means none yet.
		/// </summary>
		private int _lastSpectator = -1;
		private Vector3 _startLocation;
		private Vector3 _goalLocation;
		private float _mapLength;
		private float _raceBarWidth;

		public float PlayerIconScale;

		/// <summary> Total count of Sorting Layer indexes to assign to icons in the racebar </summary>
		private int _totalLayerIndexesForRacebarIcons;

		public void Start()
		{
			_startLocation = GameController.GetStartLocation();
			_goalLocation = GoalLocation.Position;
			// Bar positions divide by this, so the goal must lie at a different x than the start.
			_mapLength = _goalLocation.x - _startLocation.x;
			_raceBarWidth = GetComponent<RectTransform>().rect.width;
		}

		public void Update()
		{
			UpdatePlayers();
		}

		/// <summary> Assign the Canvas Sorting layer, count 2 indexes for racebar icon - icons are 2 units tall </summary>
		private void SetLayerOrder(GameObject go, int index)
		{
			Canvas canvas = go.GetComponent<Canvas>();
			if (canvas != null)
			{
				// overrideSorting lets this nested canvas sort by its own order instead of its
				// parent canvas's order.
				canvas.overrideSorting = true;
				canvas.sortingOrder = index;
				canvas.sortingLayerName = "UI";
			}
		}

		private RectTransform CreateRaceBarElement(GameObject g, float x, int index)
		{
			if (!g)
			{
				Debug.LogWarning("racebar prefab not found");
				return null;
			}

			GameObject newGo = Instantiate(g);
			newGo.transform.SetParent(transform);
			newGo.transform.localScale = Vector3.one;

			RectTransform newGoRT = newGo.GetComponent<RectTransform>();
			// Keeps the bar's y and z and takes only the given world x.
			Vector3 position = transform.position;
			position.x = x;
			newGo.transform.position = position;

			return newGoRT;
		}

		private RectTransform CreateRaceBarFaceElement(GameObject g, float x, float y, Transform parent, int index, Player player)
		{
			if (!g)
			{
				Debug.LogWarning("racebar prefab not found");
				return null;
			}

			GameObject newGo = Instantiate(g);
			newGo.transform.SetParent(parent);
			RectTransform newGoRT = newGo.GetComponent<RectTransform>();

			Vector3 localPosition = new Vector3(x, y, 0.0f);
			newGo.transform.localPosition = localPosition;
			newGo.GetComponent<RectTransform>().localScale = Vector3.one * PlayerIconScale;

			// Setup photo shirt and outfit
			SpineSetupController setupController = newGo.GetComponentInChildren<SpineSetupController>();
			// A head-only outfit with the spine animation stopped (no loop, time scale 0) gives a
			// still portrait.
			setupController.SetOutfit(player.GetPlayerOutfit());
			setupController.HideAllAttachments();
			setupController.ShowHead();

			// Disable spine animation for the player photo
			newGo.GetComponentInChildren<SpineAnimationHandler>().enabled = false;
			newGo.GetComponentInChildren<Spine.Unity.SkeletonAnimation>().loop = false;
			newGo.GetComponentInChildren<Spine.Unity.SkeletonAnimation>().timeScale = 0f;

			setupController.SetSortingLayer("UI");
			setupController.SetOrderInSortingLayer(index);

			// In 2v2, a non-main player gets red unless they are a clan friend, in which case they
			// get team. In other modes, a shared non-empty clan id or friendship gives team;
			// otherwise the background is left unchanged.
			if (GameController.GameMode == GameMode.TwoVersusTwo && !player.MainPlayer)
			{
				bool isNotClanMember = Storage.Instance.PlayerAccount.GetClanFriend(player.PlayerId) == null; // 2v2 check if teammate is random

				if (isNotClanMember)
				{
					parent.GetComponent<UnityEngine.UI.Image>().sprite = PlayerPositionRed;
				}
				else if (player != GameController.MainPlayer)
				{
					parent.GetComponent<UnityEngine.UI.Image>().sprite = PlayerPositionTeam;
				}
			}
			else if (player != GameController.MainPlayer)
			{
				if (!string.IsNullOrEmpty(GameController.MainPlayer.ClanId) && GameController.MainPlayer.ClanId == player.ClanId)
				{
					parent.GetComponent<UnityEngine.UI.Image>().sprite = PlayerPositionTeam;
				}
				
				if (player.IsFriend)
				{
					parent.GetComponent<UnityEngine.UI.Image>().sprite = PlayerPositionTeam;
				}
			}

			return newGoRT;
		}

		private void UpdateInitialization()
		{
			// Runs once, on the first frame with players, since _start then blocks it.
			if (!_start && GameController.Players.Count > 0)
			{
				_totalLayerIndexesForRacebarIcons = GameController.Players.Count * 2;

				for (int j = 0; j < GameController.Players.Count; j++)
				{
					Player player = GameController.Players[j];
					if (player && player.MainPlayer)
					{
						// The swap gives the main player's slot the element that was first in the
						// list.
						if (j != 0)
						{
							var t = RaceBarElements[0];
							RaceBarElements[0] = RaceBarElements[j];
							RaceBarElements[j] = t;
						}

						break;
					}
				}

				_start = true;

				for (int i = 0; i < GameController.Players.Count; i++)
				{
					Player player = GameController.Players[i];
					player.Racebar = this;

					// Get the layer index for the Racebar icon. It's 2 units tall so we subtract by 2 for every icon.
					int layerIndex = _totalLayerIndexesForRacebarIcons - 1 - i * 2;
					SetLayerOrder(RaceBarElements[i].gameObject, layerIndex);

					// The main player's element and the position text get +50 so they draw above
					// every other icon.
					if (player.MainPlayer)
					{
						// this player is in front of all others
						SetLayerOrder(RaceBarElements[i].gameObject, layerIndex + 50);
						SetLayerOrder(PositionText.gameObject, layerIndex + 50);
					}
				}

				for (int i = 0; i < GameController.Players.Count; i++)
				{
					float yOffset = -45;
					Player p = GameController.Players[i];

					if (p.MainPlayer)
					{
						yOffset = -20;
					}

					if (PlayerIcon)
					{
						// The face sits one order above its element. Example with 3 players: the
						// total is 6, elements get 5, 3, 1 and faces get 6, 4, 2, plus 50 for the
						// main player.
						int layerIndex = _totalLayerIndexesForRacebarIcons - i * 2;
						if (p.MainPlayer)
						{
							layerIndex += 50;
						}

						RectTransform faceGameObject = CreateRaceBarFaceElement(PlayerIcon, 0f, yOffset, RaceBarElements[i], layerIndex, GameController.Players[i]);
						_faces.Add(faceGameObject);
					}
				}

				// Elements with no matching player are destroyed.
				for (int i = GameController.Players.Count; i < RaceBarElements.Count; i++)
				{
					Destroy(RaceBarElements[i].gameObject);
				}
			}
		}

		private void UpdateIfSpectating(int i)
		{
			// Spectating overrides the initial orders: element L, text L+1 and face L+2, with L
			// raised by 50 for the watched player.
			if (GameController.Instance.IsSpectating && GameController.Instance.CameraLookingAt >= 0)
			{
				// Get the layer index for the Racebar icon. It's 2 units tall so we subtract by 2 for every icon.
				int layerIndex = _totalLayerIndexesForRacebarIcons - 1 - i * 2;
				if (i == GameController.Instance.CameraLookingAt)
				{
					Vector3 halfTextOffset = (TextOffset / 2f);
					// The previously watched element and face drop back by half TextOffset before
					// the new one is lifted, so at most one stays raised.
					if (_lastSpectator != i)
					{
						if (_lastSpectator != -1)
						{
							RaceBarElements[_lastSpectator].gameObject.transform.localPosition -= halfTextOffset;
							_faces[_lastSpectator].gameObject.transform.localPosition -= halfTextOffset;
						}

						_lastSpectator = i;
						RaceBarElements[i].gameObject.transform.localPosition += halfTextOffset;
						_faces[i].gameObject.transform.localPosition += halfTextOffset;
					}

					// The position text moves under the watched element; UpdatePlayers then sets
					// its local position to TextOffset relative to that element.
					PositionText.transform.SetParent(RaceBarElements[i].transform);

					// the spectated player should be in front of all others
					layerIndex += 50;
				}

				SetLayerOrder(RaceBarElements[i].gameObject, layerIndex);

				// Place text one layer in front of its Racebar icon
				if (i == GameController.Instance.CameraLookingAt)
				{
					SetLayerOrder(PositionText.gameObject, layerIndex + 1);
				}

				// Place the icon one layer in front of the text
				SetSpineLayerOrder(_faces[i].gameObject, layerIndex + 2);
			}
		}

		private void SetSpineLayerOrder(GameObject go, int layer)
		{
			SpineSetupController spineController = go.GetComponentInChildren<SpineSetupController>();
			spineController.SetOrderInSortingLayer(layer);
		}

		private void UpdateBullseye(int i, Vector3 pos)
		{
			Player player = GameController.Players[i];
			if (!player.GameStarted)
			{
				if (Bullseye.gameObject.activeSelf) { Bullseye.gameObject.SetActive(false); }
				return;
			}

			if (Bullseye)
			{
				if (GameController.MainPlayer.PowerupIndicator != PowerupIndicator.Bullseye)
				{
					if (Bullseye.gameObject.activeSelf) { Bullseye.gameObject.SetActive(false); }
					return;
				}

				// Roulette modulo the player count picks the marked index; for example, Roulette 7
				// with 3 players marks player 1.
				if (GameController.MainPlayer.Roulette % GameController.Players.Count == i)
				{
					// Shown only while that player is alive.
					bool b = player.Alive;
					if (Bullseye.gameObject.activeSelf != b)
					{
						Bullseye.gameObject.SetActive(b);
					}

					Vector3 modifiedBullseyeOffset = BullseyeOffset;
					// x follows the element's target x rather than its eased position.
					modifiedBullseyeOffset.x = pos.x;
					if (player.MainPlayer)
					{
						modifiedBullseyeOffset += MainPlayerOffset;
					}

					Bullseye.transform.localPosition = modifiedBullseyeOffset;

					// One order above the element's canvas so the marker draws over it.
					int layerIndex = RaceBarElements[i].GetComponentInChildren<Canvas>().sortingOrder + 1;
					SetLayerOrder(Bullseye.gameObject, layerIndex);
				}
			}
		}

		private void UpdatePlayers()
		{
			UpdateInitialization();

			for (int i = 0; i < GameController.Players.Count; i++)
			{
				Player p = GameController.Players[i];

				Vector3 pos = RaceBarElements[i].transform.localPosition;
				float xD = p.transform.position.x - _startLocation.x;
				// Maps progress into [-width/2, width/2]. Example: width 400, map length 100 and a
				// player 25 past the start give 400 * 0.25 - 200 = -100. Players before the start
				// or past the goal clamp to the ends.
				pos.x = _raceBarWidth * Mathf.Clamp01(xD / _mapLength) - 0.5f * _raceBarWidth;
				// Moves 20% of the remaining gap per frame, so the easing speed depends on frame
				// rate.
				RaceBarElements[i].transform.localPosition = Vector3.Lerp(RaceBarElements[i].transform.localPosition, pos, 0.2f);

				// Eliminated players get the red background and a bandage on their portrait every
				// frame.
				if (p.FinishState == FinishState.Eliminated)
				{
					RaceBarElements[i].GetComponent<UnityEngine.UI.Image>().sprite = PlayerPositionRed;
					SpineSetupController setupController = RaceBarElements[i].GetComponentInChildren<SpineSetupController>();
					setupController.ToggleBandage(true, true);
				}

				if (p.FinishState == FinishState.Disconnected)
				{
					RaceBarElements[i].GetComponent<UnityEngine.UI.Image>().sprite = PlayerPositionDisconnect;
				}

				UpdateIfSpectating(i);
				// Reset every iteration, relative to whichever element the text is currently
				// parented to.
				PositionText.transform.localPosition = TextOffset;
				UpdateBullseye(i, pos);
			}
		}
	}
}
