/*
 * Turns the child named PickupEffect so that its right axis points at a target transform, on every
 * frame while a target is set. SetTarget(null) stops the tracking and resets the effect to no
 * rotation.
 */
using com.syvefen.fra.utils;
using UnityEngine;

namespace com.syvefen.fra.ui
{
    public class RotatePowerUpEffect : MonoBehaviour
    {
        private Transform _powerupBox;
        private RectTransform _uiPickupEffectTransform;

        private void Start()
        {
            _uiPickupEffectTransform = transform.Find("PickupEffect").GetComponent<RectTransform>();
        }


        public void SetTarget(Transform target)
        {
            _powerupBox = target;

            if (target == null)
            {
                _uiPickupEffectTransform.rotation = Quaternion.identity;
            }
        }

        private void RotateUIEffect()
        {
            var from = _uiPickupEffectTransform.position;
            var to = _powerupBox.position;

            // Flattening to the effect's depth keeps the direction in the XY plane, so only the
            // rotation about the forward axis matters.
            to.z = from.z;

            // Vector3.SignedAngle about the forward axis gives -180 to 180, so a target below is
            // distinguished from one mirrored above it.
            var rotation = Quaternion.AngleAxis(Vector3.SignedAngle(Vector3.right, (to - from), Vector3.forward), Vector3.forward);
            _uiPickupEffectTransform.rotation = rotation;
        }

        private void Update()
        {
            if (_powerupBox != null)
            {
                RotateUIEffect();
            }

        }

    }
}
