/*
 * Spreads all child transforms outward and eases them back to their original local positions while
 * the inherited Active flag is set, reversing while Deactive, at one unit of progress per second.
 */
namespace com.syvefen.fra.utils
{
	using UnityEngine;


	public class ChildrenMoveInwards : VisualActivator
	{
		public float MovementDistance = 5.0f;
		private float _perc = 0f;
		private Transform[] _list;
		private Vector3[] _init;

		private void LoadList()
		{
			_list = this.GetComponentsInChildren<Transform>();
			_init = new Vector3[_list.Length];
			for (int i=0; i<_list.Length; i++) {
				_init[i] = _list[i].localPosition;
			}
		}

		//----------------------------
		public void Awake()
		{
		}

		//----------------------------
		public void Start()
		{
		}


		//----------------------------
		public void Update()
		{
			// Children are captured on the first Update, so their local positions at that moment
			// become the resting positions.
			if (_list == null || _list.Length == 0)
				this.LoadList();

			UpdateMovement();
		}

		//----------------------------
		void UpdatePosition()
		{
			for (int i=0; i<_list.Length; i++) {
				if (_list[i] == this.transform) //Dont move our root.
					continue; 
				// The resting offset is scaled by 1 + (1 - progress) * MovementDistance; with
				// distance 5, a child resting at (1,0,0) sits at (6,0,0) at progress 0 and at
				// (1,0,0) at progress 1.
				Vector3 newpos = _init[i] + _init[i]*(1f-_perc)*MovementDistance;
				_list[i].localPosition = newpos;
			}
		}

		//----------------------------
		void UpdateMovement()
		{
			if (_list == null)
				return;

			if (Deactive && _perc > 0f) {
				_perc = Mathf.Clamp( _perc - Time.deltaTime, 0f, 1f);
				UpdatePosition();
			}
			if (Active && _perc < 1f) {
				_perc = Mathf.Clamp( _perc + Time.deltaTime, 0f, 1f); 
				UpdatePosition();
			}
		}
	}
}
