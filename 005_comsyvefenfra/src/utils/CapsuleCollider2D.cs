namespace com.syvefen.fra.utils
{
	using UnityEngine;

	//NOTE: Capsule collider has the problem that it can get stuck on curve corners.
	//In addition it also has the issue, that colliders with u-turns cannot be built (always results in a assertation).
	//Therefore we provide also this one.
	public partial class CapsuleCollider2D : MonoBehaviour
	{
		//Public
		public float Height = 1f;
		public float Width = 0.5f;
		public Vector2 Offset = new Vector2(0f, 0.05f);

		public PhysicsMaterial2D PhysMaterial;

		//Private
		private UnityEngine.CircleCollider2D _top;
		private UnityEngine.CircleCollider2D _base;
		private UnityEngine.BoxCollider2D _body;

		public bool ForceUpdate = false;
		/// <summary>
		/// Starts true so the first Update always sizes the shapes, even when ForceUpdate is off.
		/// </summary>
		private bool _forceupdate = true;

		//-------------------------
		public CapsuleCollider2D ()
		{
		}

		//-------------------------
		public void Awake()
		{
			// One box and two circles make up the capsule; all three take the same physics
			// material.
			_body = gameObject.AddComponent<BoxCollider2D>();
			_body.sharedMaterial = PhysMaterial;

			_top = gameObject.AddComponent<CircleCollider2D>();
			_top.sharedMaterial = PhysMaterial;

			_base = gameObject.AddComponent<CircleCollider2D>();
			_base.sharedMaterial = PhysMaterial;
		}

		//-------------------------
		public void CalculateSize(bool force = false)
		{
			// After the first sizing, only ForceUpdate or the force argument recomputes, so edits
			// to Width, Height or Offset at runtime need one of them.
			if (!this.ForceUpdate && !this._forceupdate && !force) {
				return;
			}
			// Cleared before computing, so one sizing happens per request even when ForceUpdate is
			// off.
			this._forceupdate = false;

			Vector2 bodysize, bodyoffset;
			float topradius = 0f;
			Vector2 topoffset;
			float baseradius = 0f;
			Vector2 baseoffset;

			ComputeSize(Width, Height, Offset, out bodysize, out bodyoffset, out topradius, out topoffset, out baseradius, out baseoffset);

			_body.size = bodysize;
			_body.offset = bodyoffset;
			
			_top.radius = topradius;
			_top.offset = topoffset;

			_base.radius = baseradius;
			_base.offset = baseoffset;
		}

		/// <summary>
		/// An upright capsule of the given width and total height, centred on offset: a box for the
		/// straight middle and a circle of half the width at each end. For example width 0.5 and
		/// height 1 give a 0.5 x 0.5 box and two circles of radius 0.25 at offset +-0.25. A capsule
		/// lower than it is wide becomes a single circle (no straight part).
		/// </summary>
		public static void ComputeSize(float width, float height, Vector2 offset, out Vector2 bodysize, out Vector2 bodyoffset,
			out float topradius, out Vector2 topoffset, out float baseradius, out Vector2 baseoffset)
		{
			float radius = Mathf.Min(width, height) * 0.5f;
			float straight = Mathf.Max(0f, height - 2f * radius);
			bodysize = new Vector2(width, straight);
			bodyoffset = offset;
			topradius = radius;
			topoffset = new Vector2(offset.x, offset.y + straight * 0.5f);
			baseradius = radius;
			baseoffset = new Vector2(offset.x, offset.y - straight * 0.5f);
		}

		//-------------------------
		public void Start()
		{
		}

		//-------------------------
		public void Update()
		{
			// Runs every frame but returns at once unless an update is pending or forced.
			CalculateSize();
		}

	}
}
