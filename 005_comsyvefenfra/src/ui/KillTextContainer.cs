/*
 * Shows one kill-feed entry for a set time and then hands itself back to a shared pool list.
 * Activate fills in the names and an optional icon. It then places the entry first under
 * ToAttachTo and shows it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{ 
	public class KillTextContainer : MonoBehaviour
	{
		public List<KillTextContainer> DeactivateList;
		public Text KillerName;
		public Text KilledName;
		public Image PowerUpIcon;
		public Transform ToAttachTo;
		public float TimeToLive;
		
		private float _timeLeft;
		
		private void Awake()
		{
			gameObject.SetActive(false);
		}

		public void Activate(string killerName, string killedName, Sprite sprite)
		{
			_timeLeft = TimeToLive;

		    KillerName.text = killerName;

		    KilledName.text = killedName;

		    // A null sprite hides the icon.
		    PowerUpIcon.enabled = sprite != null;

		    if (PowerUpIcon.enabled)
		    {
		        PowerUpIcon.sprite = sprite;
		    }
			
			// Keeps local values when reparented; the entry goes first, above older entries.
			transform.SetParent(ToAttachTo, false);
			
			transform.localScale = Vector3.one;
			
			transform.SetAsFirstSibling();
			
			gameObject.SetActive(true);
		}

		private void Update()
		{
			_timeLeft -= Time.deltaTime;
			if (_timeLeft <= 0f)
			{
				_timeLeft = 0f;
				Deactivate();
			}
		}

		private void Deactivate()
		{
			// With no pool list, the entry stays visible.
			if (DeactivateList != null)
			{
				DeactivateList.Add(this);
				transform.SetParent(null);
				gameObject.SetActive(false);
			}
		}
	}
}
