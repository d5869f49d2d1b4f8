using System;
using UnityEngine;

namespace com.syvefen.fra.gamePlay
{
    /// <summary>
    /// A hint trigger of the onboarding map: calls Trigger once when the player passes its x
    /// position. OnboardingController sets both fields.
    /// </summary>
    public class OnboardingTextHint : MonoBehaviour
    {
        public Action Trigger;
        public Transform PlayerTransform;
        private bool _triggered;

        void Update()
        {
            if (_triggered || PlayerTransform == null || PlayerTransform.position.x < transform.position.x)
            {
                return;
            }
            _triggered = true;
            if (Trigger != null)
                Trigger();
        }
    }
}
