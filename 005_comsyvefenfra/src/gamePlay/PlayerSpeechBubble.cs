/*
 * Shows a teammate's picked-up powerup icon in a speech bubble, only in two-versus-two mode and
 * only for remote members of the main player's clan. A pickup message activates the bubble, sets
 * its icon from the shop and starts a pulse. Using the powerup starts a shrink that hides the
 * bubble at its end. Update drives both animations through the single signed timer _scaleTimer.
 */
using UnityEngine;
using com.syvefen.fra.config;
using com.syvefen.fra.scenes;

namespace com.syvefen.fra.gamePlay {
public class PlayerSpeechBubble : MonoBehaviour {

	public SpriteRenderer PowerupIcon;
	public SpriteRenderer Arrow;
	public SpriteRenderer Box;

	/// <summary>
	/// Turns the whole bubble to face along the given direction. It then resets the box and the
	/// icon to world up so they stay upright.
	/// </summary>
	public void SetRight(Vector3 right) {

		transform.right = right;
		Box.transform.up = Vector3.up;
		PowerupIcon.transform.up = Vector3.up;

	}

	void Awake () {
		// The original icon scale is captured once, because both animations overwrite localScale
		// and scale relative to this baseline rather than compounding.
		_scaleStart = PowerupIcon.transform.localScale;
	}

	void Start() {
	}
	
		
	/// <summary>
	/// Positive values mean the pulse is running, negative values mean the shrink is running, and
	/// zero means idle.
	/// </summary>
	float _scaleTimer = 0;

	float _scaleMax = .2f;
	float _scaleSpeed = 10.0f;
	float _scaleDownTime = .25f;

	Vector3 _scaleStart;

	// Update is called once per frame
	void Update () {
		UpdateScaling ();

	}

	void UpdateScaling() {
		if (_scaleTimer > 0) {
			_scaleTimer -= Time.deltaTime;
			if (_scaleTimer <= 0) {
				_scaleTimer = 0;
			}
			// The pulse lasts 2π·0.1 ≈ 0.63 s, and at speed 10 that is one full sine cycle. The
			// extra scale swings between 0 and 0.4, so the icon moves between 1.0× and 1.4× and
			// comes to rest at 1.2× when the timer reaches zero.
			float scale = _scaleMax  * Mathf.Sin (_scaleTimer * _scaleSpeed) + _scaleMax;
			Vector3 s = _scaleStart * (1.0f + scale);
			PowerupIcon.transform.localScale = s;
		}
		if (_scaleTimer < 0) {

			_scaleTimer += Time.deltaTime;
			if (_scaleTimer >= 0) {
				gameObject.SetActive(false);
				_scaleTimer = 0;

			}
			// The timer climbs from -0.25 to 0, so the factor falls from 1 to 0. For example,
			// -0.125 gives 0.5×.
			float s = _scaleTimer / -_scaleDownTime;
			Vector3 ss = _scaleStart * s;
			PowerupIcon.transform.localScale = ss;
		}
	}

	bool IsRemoteTeamMember(Player p) {

		if (!p.MainPlayer && p.ClanId == GameController.MainPlayer.ClanId){
			return true;
		}
		return false; 
	}

	bool ShouldDraw(Player p) {
		if (GameController.GameMode != com.syvefen.fra.model.GameMode.TwoVersusTwo ) {
			return false;
		}

		if (!IsRemoteTeamMember(p)) {
			return false;
		}

		return true;
	}

	public void OnPickupPowerupMessage(int powerupId, Player player) {
		if (!ShouldDraw(player)) {
			return;
		}
		_scaleTimer = 2 * Mathf.PI * .1f;
		gameObject.SetActive(true);
		ShopProduct prod = null;

		if (Shop.GetProduct(powerupId, out prod, false)) {
			Sprite icon = prod.GetIcon(-1);
			PowerupIcon.sprite = icon;
		}
	}

	public void OnUsePowerup(int powerupId, int pid, Player player) {

		if (!ShouldDraw(player)) {
			return;
		}

		// A shrink already in progress is not restarted.
		if (_scaleTimer >= 0) {
			_scaleTimer = -_scaleDownTime;
		}
	}

}
}
