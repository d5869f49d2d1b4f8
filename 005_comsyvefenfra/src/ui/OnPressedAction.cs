/*
 * Plays a pop when a GameButton fires PressedAction. The object jumps to PressedScale and grows
 * back to its Awake scale over PressedTime seconds, with the pivot centred.
 */
using com.syvefen.fra.gamePlay;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui {
	public class OnPressedAction : MonoBehaviour
	{
		public GameButton Button;
		public Vector3 PressedScale = Vector3.zero;
		public float PressedTime = 0.5f;

		private float _timer;

		private Vector3 _originalScale = Vector3.one;

		private RectTransform _rectT;

		private void OnPressed()
		{
			_timer = PressedTime;
		}

		public void Awake()
		{
			if(Button)
			{
				Button.PressedAction += OnPressed;
			}
			_originalScale = transform.localScale;
			_rectT = GetComponent<RectTransform> ();
		}

		// Use this for initialization
		public void Start () 
		{
		}
		
		// Update is called once per frame
		public void Update () 
		{
			if (_timer > 0)
			{
				_timer -= Time.deltaTime;
				if(_timer <= 0)
				{
					_timer = 0;
				}
				_rectT.pivot = new Vector2(0.5f,0.5f);
				// For example, PressedTime 0.5 with 0.25 s left gives t = 0.5, halfway between the
				// two scales.
				transform.localScale = Vector3.Lerp(PressedScale, _originalScale, 1f - (_timer / PressedTime));
			}
		}
	}
}
