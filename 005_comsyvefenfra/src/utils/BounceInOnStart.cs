/*
 * Scales the object in with CoroutineUtils.ScaleInCoroutine when it starts, and DoHalfwayBounce
 * restarts that bounce from 35% scale with no delay.
 */
namespace com.syvefen.fra.utils
{
	using UnityEngine;
	using System;

	public class BounceInOnStart : MonoBehaviour
	{
		public float WaitSecondsBeforeStart;
		public float Speed;
		private Nullable<Vector3> _startScale;
	    private Coroutine _bounceRoutine;

		protected void Start()
		{
			this.Bounce();
		}

		public void DoHalfwayBounce()
		{
			this.WaitSecondsBeforeStart = 0f;
			this._startScale = Vector3.one * 0.35f;
			this.Bounce();
		}

		private void Bounce()
		{
	        // Stopping the earlier coroutine keeps two scale animations from running at once when
	        // DoHalfwayBounce follows Start.
	        if (_bounceRoutine != null) {
	            StopCoroutine(_bounceRoutine);
	        }

	        _bounceRoutine = StartCoroutine(CoroutineUtils.ScaleInCoroutine(
	            gameObject,
	            WaitSecondsBeforeStart,
	            Speed,
	            Vector3.zero,
	            Vector3.one - (_startScale ?? Vector3.zero),
	            true,
	            _startScale ?? Vector3.zero
	        ));
		}
	}
}
