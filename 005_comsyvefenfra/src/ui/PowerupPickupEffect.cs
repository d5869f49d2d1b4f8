/*
 * Plays PowerupPickupBong on this object at Start and on each PlayAnimation. PlayAnimation also
 * aims the RotatePowerUpEffect on Canvas/Anchor/PowerUpButtonArea at this transform and plays
 * PowerupPickupFss there. If that area is missing, Start stops before caching those components.
 */
namespace com.syvefen.fra.ui
{
	using UnityEngine;

	public class PowerupPickupEffect : MonoBehaviour
	{
		private Animator _animator = null;
		private GameObject _powerupButtonAreaObject = null;
		private Animator _uiEffectAnimator = null;
		private RotatePowerUpEffect _rotationPowerUpEffect = null;

		private bool _shouldUpdate = false;

		private void Awake()
		{
			_animator = GetComponent<Animator>();	
		}

		private void Start()
		{
			_powerupButtonAreaObject = GameObject.Find("Canvas/Anchor/PowerUpButtonArea");

			if (_powerupButtonAreaObject == null)
			{
				return;
			}

			_uiEffectAnimator = _powerupButtonAreaObject.GetComponent<Animator>();
			_rotationPowerUpEffect = _powerupButtonAreaObject.GetComponent<RotatePowerUpEffect>();

			// Layer -1 and normalized time 0 restart the state from its beginning.
			_animator.Play("PowerupPickupBong", -1, 0);
		}

		public void PlayAnimation()
		{
			_animator.Play("PowerupPickupBong", -1, 0);

			_rotationPowerUpEffect.SetTarget(this.transform);
			_uiEffectAnimator.Play("PowerupPickupFss", -1, 0);

			_shouldUpdate = true;
		}

		private void Update()
		{
		}

		public void ScreenEffectDestroyed()
		{
			_uiEffectAnimator = null;
		}
	}
}
