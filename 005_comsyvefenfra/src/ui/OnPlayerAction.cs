/*
 * Swaps an Image's sprite while a player action is available. Each instance adds itself to a
 * static list in Awake and removes itself in OnDestroy, so ActivateAction reaches every live
 * instance. Activate acts only when the type matches Type and the state actually changes. Update
 * polls GameController.MainPlayer each frame and handles only CANSLAM.
 */
using com.syvefen.fra.gamePlay;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui {

	public class OnPlayerAction : MonoBehaviour
	{
		public enum EActionTrigger
		{
			NONE = -1,
			CANSLAM
		};


		public EActionTrigger Type = EActionTrigger.NONE;
		public float Duration;

		public Sprite Sprite;

		private Sprite _originalSprite;

		
		private Image _image;
		

		private bool _active;

		static List<OnPlayerAction> Actions = new List<OnPlayerAction>();

		public void Awake()
		{
			Actions.Add(this);
			_image = GetComponent<Image>();
			_originalSprite = _image.sprite;
		}

		private void OnDestroy()
		{
			Actions.Remove(this);
		}

		// Use this for initialization
		public void Start () 
		{
		}

		public static void ActivateAction(EActionTrigger type, bool b)
		{
			for (int i = 0; i < Actions.Count; ++i)
			{
				Actions[i].Activate(type, b);
			}
		}

		/// <summary>
		/// When Sprite is unset, _active still changes but the image keeps its sprite.
		/// </summary>
		public void  Activate(EActionTrigger type, bool b)
		{
			if (type != Type)
			{
				return;
			}
			if (_active == b)
			{
				return;
			}

			_active = b;
			if (_active)
			{
				if (Sprite)
				{
					_image.sprite = Sprite;
				}
			}
			else
			{
				if (Sprite)
				{
					_image.sprite = _originalSprite;
				}
			}
		}
		
		// Update is called once per frame
		public void Update () 
		{
			if (GameController.MainPlayer == null) {
				return;
			}

			switch(Type)
			{
			case EActionTrigger.CANSLAM:
				Activate(EActionTrigger.CANSLAM, GameController.MainPlayer.CanSlam());
				break;
			}
		}
	}
}
