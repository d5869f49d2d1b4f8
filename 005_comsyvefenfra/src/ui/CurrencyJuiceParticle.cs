/*
 * Per-particle state: the release time, random amplitude, offsets and phase. Init sets these and
 * the parent animation's Update reads them every frame. The RectTransform is cached in Awake.
 */
namespace com.syvefen.fra.ui {
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	public class CurrencyJuiceParticle : MonoBehaviour {
		public RectTransform Rect;
		public DateTime StartedAt;
		public CurrencyJuiceAnimation ParentAnimation;
		public float Amplitude;
		public Vector3 RandomStartOffset;
		public Vector3 RandomEndOffset;
		public float RandomPiShift;
		public Image ParticleImage;

		public void Awake() {
			this.Rect = this.GetComponent<RectTransform>();
		}
	}
}
