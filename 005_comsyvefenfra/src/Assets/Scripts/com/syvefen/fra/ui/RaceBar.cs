using UnityEngine;
using System.Collections.Generic;
using com.syvefen.fra;
using com.syvefen.fra.gamePlay;
using UnityEngine.UI;
using com.syvefen.fra.controllers;
using com.syvefen.fra.model;
using com.syvefen.fra.spine;
using com.syvefen.fra.gamePlay.objects;
using com.syvefen.fra.serialization;
using Spine.Unity;

namespace Assets.Scripts.com.syvefen.fra.ui
{
	/// <summary>
	/// Race-progress bar: one element per player, moved along the bar width by distance from start
	/// to goal, with face icons, position text and a roulette marker.
	/// </summary>
	public class RaceBar : MonoBehaviour
	{
		public GameObject PlayerIcon;
		List<RectTransform> _faces = new List<RectTransform> ();
		public List<RectTransform> RaceBarElements = new List<RectTransform> ();
		public GameObject BullseyePrefab;
		public GameObject PositionText;
		public Sprite PlayerPositionRed;
		public Sprite PlayerPositionDisconnect;
		public Sprite PlayerPositionTeam;
		public Vector3 TextOffset = new Vector3 (0, 40, 0);
		bool _start = false;
		public GameObject Bullseye;
		public Vector3 BullseyeOffset = new Vector3 (0, 70, 0);
		Vector3 _startLocation;
		Vector3 _goalLocation;
		float _mapLength;
		float _raceBarWidth;
		public float PlayerIconScale;

		public Vector3 MainPlayerOffset = new Vector3 (0, 40, 0);

		int _lastSpectator = -1;

		/// How many Layer Indexes should be reserved for the Racebars.  This is done by multiplying the amount of players by two.
		/// The FacePrefab uses two slots of this reserved amount.
		int _totalLayerIndexesForRacebarIcons = 0;

		public void Start ()
		{
			_startLocation = GameController.GetStartLocation ();
			_goalLocation = GoalLocation.Position;
			// Assumes the goal lies to the right of the start; a zero length would make the ratio
			// in UpdatePlayers divide by zero.
			_mapLength = _goalLocation.x - _startLocation.x;
			// Read once in Start, so later resizing of the bar is not reflected.
			_raceBarWidth = GetComponent<RectTransform> ().rect.width;
		}

		public void Update ()
		{
			UpdatePlayers ();
		}

		/// <summary>
		/// Set the layer order of the Canvas on a gameobject.
		/// </summary>
		/// <param name="go">Go.</param>
		/// <param name="index">Index.</param>
		private void SetLayerOrder (GameObject go, int index)
		{
			Canvas canvas = go.GetComponent<Canvas> ();
			if (canvas != null) {
				// Only objects with their own Canvas can be sorted; others are left as they are.
				canvas.overrideSorting = true;
				
				canvas.sortingOrder = index;
				canvas.sortingLayerName = "UI";
			}
		}

		/// <summary>
		/// Creates the race bar element.
		/// </summary>
		/// <returns>The race bar element.</returns>
		/// <param name="g">The prefab gameobject.</param>
		/// <param name="x">The x position of the prefab.</param>
		private RectTransform CreateRaceBarElement (GameObject g, float x, int index)
		{
			if (!g) {
				Debug.LogWarning ("racebar prefab not found");
				return null;
			}
			GameObject newElement = GameObject.Instantiate (g);
			newElement.transform.SetParent (this.transform);
			newElement.transform.localScale = Vector3.one;

			RectTransform element = newElement.GetComponent<RectTransform> ();

			Vector3 position = this.transform.position;
			position.x = x;
			newElement.transform.position = position;

			return element;
		}

		/// <summary>
		/// Creates the race bar face element.
		/// </summary>
		/// <returns>The race bar face element.</returns>
		/// <param name="g">The prefab gameobject.</param>
		/// <param name="x">The x position of the prefab.</param>
		/// <param name="y">The y position of the prefab.</param>
		/// <param name="parent">Parent of the prefab.</param>
		/// <param name="index">Index.</param>
		private RectTransform CreateRaceBarFaceElement (GameObject g, float x, float y, Transform parent, int index, Player player)
		{
			if (!g) {
				Debug.LogWarning ("racebar prefab not found");
				return null;
			}
			GameObject newElement = GameObject.Instantiate (g);
			newElement.transform.SetParent (parent);
			RectTransform element = newElement.GetComponent<RectTransform> ();

			Vector3 position = new Vector3 (x, y, 0);
			newElement.transform.localPosition = position;

			// Faces are scaled by PlayerIconScale and use Spine renderers, so they are sorted
			// through SpineSetupController rather than a Canvas.
			newElement.GetComponent<RectTransform> ().localScale = Vector3.one * PlayerIconScale;

			SpineSetupController spineController = newElement.GetComponentInChildren<SpineSetupController> ();
			spineController.SetOutfit (player.GetPlayerOutfit ());
			spineController.HideAllAttachments ();
			spineController.ShowHead ();
			SpineAnimationHandler animationHandler = newElement.GetComponentInChildren<SpineAnimationHandler> ();
			animationHandler.enabled = false;

			SkeletonAnimation animation = newElement.GetComponentInChildren<SkeletonAnimation> ();
			animation.loop = false;
			// With time scale zero and no loop, the face stays as a still head.
			animation.timeScale = 0;

			spineController.SetSortingLayer ("UI");
			spineController.SetOrderInSortingLayer (index);

			// In two-versus-two, other players not found among clan friends get the red marker,
			// and friends get the team marker.
			if (GameController.GameMode == GameMode.TwoVersusTwo) {
				if (!player.MainPlayer) {
					bool isEnemy = Storage.Instance.PlayerAccount.GetClanFriend (player.PlayerId) == null;

					if (isEnemy) {
						parent.GetComponent<Image> ().sprite = PlayerPositionRed;
					} else if(player != GameController.MainPlayer){
						parent.GetComponent<Image> ().sprite = PlayerPositionTeam;

					}

				}
			}
			return element;
		}

		/// <summary>
		/// Update's the race bars and starts them if they havent'.  It removes the faces it doesn't need, and
		/// sets the sorting order so that the main player appears to be in the front.
		/// </summary>
		private void UpdateInitialization ()
		{
			// Runs once, on the first frame where players exist; RaceBarElements must hold at
			// least as many elements as players.
			if (!_start && GameController.Players.Count > 0) {

				// Two sorting slots per player, so player a gets slots counting down from the top;
				// with 4 players, player 0 gets 7 and player 1 gets 5.
				_totalLayerIndexesForRacebarIcons = GameController.Players.Count * 2;

				for (int a = 0; a < GameController.Players.Count; a++) {
					Player player = GameController.Players [a];
					if (player && player.MainPlayer) {
						// Swaps the main player's prefab element into the slot matching their
						// index, so the main player uses the first element's look.
						if (a != 0) {
							RectTransform temp = RaceBarElements [0];
							RaceBarElements [0] = RaceBarElements [a];
							RaceBarElements [a] = temp;
						}
						break;
					}
				}
				_start = true;
				for (int a = 0; a < GameController.Players.Count; a++) {
					Player player = GameController.Players [a];
					player.Racebar = this;

					#region Set Sorting Layers
					// Setup Racebar
					int maxLayerIndex = _totalLayerIndexesForRacebarIcons - 1;
					int layer = maxLayerIndex - a * 2;
					SetLayerOrder (RaceBarElements [a].gameObject, layer);
					
					// Setup Racebar elements that show position
					if (player.MainPlayer) {
						// Adding 50 lifts the main player's bar and position text above every
						// other player's slots.
						SetLayerOrder (RaceBarElements [a].gameObject, layer + 50);
						SetLayerOrder (this.PositionText.gameObject, layer + 50);
					}
					#endregion
				}
				
				// Setup Racebar Faces
				for (int a = 0; a < GameController.Players.Count; a++) {
					float y = -45;
					Player player = GameController.Players[a];
					if (player.MainPlayer) {
						y = -20; // offset main player so that he is always shown ontop of other enemies.  Sorting doesn't seem to work on race bar.
					}
					if (PlayerIcon) {
						// Face layers start one above the bar layer of the same player, so each
						// face draws over its own bar.
						int layer = _totalLayerIndexesForRacebarIcons - a * 2;
						if (player.MainPlayer) {
							layer += 50;
						}
						RectTransform icon = CreateRaceBarFaceElement (PlayerIcon, 0, y, RaceBarElements [a], layer, GameController.Players[a]);
					
						_faces.Add (icon);
					}
				}

				//Delete un-needed faces
				for (int a = GameController.Players.Count; a < RaceBarElements.Count; a++) {
					GameObject.Destroy (RaceBarElements [a].gameObject);
				}
			}
		}

		/// <summary>
		/// Do any layer sorting needed for when the user is in a spectate mode.
		/// </summary>
		/// <param name="i">The player that should be in main focus/front of sorting layers.</param>
		private void UpdateIfSpectating (int i)
		{
			// Set layer order if spectating
			if (GameController.Instance.IsSpectating && GameController.Instance.CameraLookingAt >= 0) {

				int maxLayerIndex = _totalLayerIndexesForRacebarIcons - 1;
				int layer = maxLayerIndex - i * 2;
				if (i == GameController.Instance.CameraLookingAt) {
					Vector3 spectatingOffset = TextOffset / 2;
					if (_lastSpectator != i) {
						if(_lastSpectator != -1) {
							RaceBarElements[_lastSpectator].gameObject.transform.localPosition -= spectatingOffset;
							_faces[_lastSpectator].gameObject.transform.localPosition -= spectatingOffset;
						}
						_lastSpectator = i;
						RaceBarElements[i].gameObject.transform.localPosition += spectatingOffset;
						_faces[i].gameObject.transform.localPosition += spectatingOffset;
					}
					
					// Position text moves under the followed player's element so it tracks them.
					this.PositionText.transform.SetParent(RaceBarElements[i].transform);
					layer += 50;
					

				}
				// Bar, text and face take consecutive layers so they stack in that order.
				SetLayerOrder (RaceBarElements [i].gameObject, layer);
				SetLayerOrder (this.PositionText.gameObject, layer + 1);
				SetSpineLayerOrder (_faces [i].gameObject, layer + 2);
			}
		}

		/// <summary>
		/// Sets the spine layer order.
		/// </summary>
		/// <param name="go">The gameobject that has SpriteRenderers (not UI Elements).</param>
		/// <param name="layer">Layer.</param>
		private void SetSpineLayerOrder (GameObject go, int layer)
		{
			SpineSetupController spineController = go.GetComponentInChildren<SpineSetupController> ();
			spineController.SetOrderInSortingLayer (layer);
		}

		/// <summary>
		/// Updates the bullseye's position if you have a bullseye, or disables it if you don't.
		/// </summary>
		/// <param name="i">The player index.</param>
		/// <param name="pos">This player's racebar position.</param>
		private void UpdateBullseye (int i, Vector3 pos)
		{

			Player player = GameController.Players [i];
			if (!player.GameStarted) {
				if (Bullseye.gameObject.activeSelf) {
					Bullseye.gameObject.SetActive (false);
				}
				return;
			}

			// lock on to the one holding the power up
			if (Bullseye) {
				// The marker shows only while the main player holds the bullseye power-up, and
				// only for the player the roulette points at.
				if (GameController.MainPlayer.PowerupIndicator != PowerupIndicator.Bullseye) {
					if (Bullseye.gameObject.activeSelf) {
						Bullseye.gameObject.SetActive(false);
					}
				} else if (GameController.MainPlayer.Roulette % GameController.Players.Count == i) {
					bool alive = player.Alive;
					if (Bullseye.gameObject.activeSelf != alive) {
						Bullseye.gameObject.SetActive (alive);
					}
					Vector3 bullseyePosition = BullseyeOffset;
					bullseyePosition.x = pos.x;
					if (player.MainPlayer) {
						bullseyePosition += this.MainPlayerOffset;
					}
					Bullseye.transform.localPosition = bullseyePosition;

					// Sorted one above the target's bar canvas so it draws on top of it.
					int racebarLayer = RaceBarElements [i].GetComponentInChildren<Canvas> ().sortingOrder;
					SetLayerOrder (this.Bullseye.gameObject, racebarLayer + 1);
				}
			}
		}

		private void UpdatePlayers ()
		{
			UpdateInitialization ();

			// Show proper player racebar positions and layers
			for (int i = 0; i < GameController.Players.Count; i++) {
				Player player = GameController.Players [i];
				// Set race bar position
				Vector3 barPosition = this.RaceBarElements [i].transform.localPosition;
				float playerDistance = player.transform.position.x - this._startLocation.x;
				// Distance is clamped to 0..1 of the map and shifted by half the width, so
				// positions run from -width/2 to +width/2; with width 400, halfway gives 0.
				barPosition.x = this._raceBarWidth * Mathf.Clamp01 (playerDistance / this._mapLength) - .5f * _raceBarWidth;
				
				this.RaceBarElements [i].transform.localPosition = barPosition;

				// Disconnected is checked after eliminated, so it wins if both were ever set.
				if (player.FinishState == FinishState.Eliminated) {
					this.RaceBarElements [i].GetComponent<Image> ().sprite = this.PlayerPositionRed;
				}
				if (player.FinishState == FinishState.Disconnected) {
					this.RaceBarElements [i].GetComponent<Image> ().sprite = this.PlayerPositionDisconnect;
				}
				UpdateIfSpectating (i);


				// Set Position text position
				PositionText.transform.localPosition = TextOffset; 
				UpdateBullseye (i, barPosition);

			}

		}
	}
}
