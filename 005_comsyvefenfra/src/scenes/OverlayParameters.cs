/*
 * Holds one overlay's settings as a struct of public fields, so each copy is separate; unset
 * fields keep their defaults: false, null, zero vectors or zero numbers.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes
{
    public struct OverlayParameters
    {
        public Button ButtonToAllowPressesOn;
        public Action OnPressCallback;
        public string HelperText;
        public bool KeepAlive;
        public bool HideBackground;
        /// <summary>
        /// Nullable, so either text coordinate can be left unset; both are null by default.
        /// </summary>
        public int? OverrideTextXPosition;
        public int? OverrideTextYPosition;
        public bool ShowBandages;
        public bool PutHelperClickInFront;
        public bool PutButtonInFront;
        public Vector3 HelperClickPosition;
        public float HelperClickRotation;
        public Vector3 HelperClickScale;
        public bool TransparentBackground;
        public float AvatarOffset;
        public bool DoNotCopyButton;
    }
}
