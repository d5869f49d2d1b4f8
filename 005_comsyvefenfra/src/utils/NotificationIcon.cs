/*
 * Tags a UI object with a notification category and shows a green badge on it through
 * NotificationManager. Every live icon adds itself to a static list in Awake and removes itself in
 * OnDestroy, so Notify can set the count on all icons of one type at once. Player icons are also
 * tracked by index. PlayerIconIndexList records indices in a static list, and
 * ApplyPlayerIconIndexNotification shows a count of 1 when an icon's index is listed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.syvefen.fra.utils
{
	public class NotificationIcon : MonoBehaviour
	{
		public Vector2 offset;
		public ENotificationType NotificationType = ENotificationType.NONE;
		public enum ENotificationType
		{
			NONE,
			MENUBAR_POWERUPS,
			SHOP_POWERUPS,
			SHOP_CLOTHING,
			SHOP_SKINS,
			SHOP_ANIMALS,
			SHOP_OTHER,
			CLOTHING_HATS,
			CLOTHING_GLASSES,
			CLOTHING_NECK,
			CLOTHING_BODY,
			CLOTHING_HANDS,
			CLOTHING_FEET,
			CLOTHING_TRAILS,
			PLAYER_ICON
		}

		public static List<NotificationIcon> NotificationIcons = new List<NotificationIcon>();
		public static List<int> PlayerIconIndex = new List<int>();

		private void Awake()
		{
			NotificationIcons.Add(this);
		}

		private void OnDestroy()
		{
			NotificationIcons.Remove(this);
		}

		// Use this for initialization
		private void Start()
		{
		}

		private bool UseSmallIcon()
		{
			// Clothing slot icons get the small badge; UseNew below marks only player icons as
			// new.
			switch (NotificationType)
			{
			case ENotificationType.CLOTHING_HATS:
			case ENotificationType.CLOTHING_GLASSES:
			case ENotificationType.CLOTHING_NECK:
			case ENotificationType.CLOTHING_BODY:
			case ENotificationType.CLOTHING_HANDS:
			case ENotificationType.CLOTHING_FEET:
			case ENotificationType.CLOTHING_TRAILS:
				return true;
			}
			return false;
		}

		private bool UseNew()
		{
			switch (NotificationType)
			{
			case ENotificationType.PLAYER_ICON:
				return true;
			}
			return false;
		}

		public void Set(int num, int index = -1)
		{
			// The type name plus an optional index keys the badge. PLAYER_ICON with index 3 gives
			// "PLAYER_ICON3", while Notify passes no index.
			string uniqueID = NotificationType.ToString();
			if (index>=0)
			{
				uniqueID += index;
			}
			NotificationManager.CreateGreenNotification(uniqueID, transform, num, null, offset, UseSmallIcon(), UseNew());
		}

		public static void Notify(int num, ENotificationType type)
		{
			for (int i=0; i<NotificationIcons.Count; ++i)
			{
				if (NotificationIcons[i].NotificationType == type)
				{
					NotificationIcons[i].Set(num);
				}
			}
		}

		public static void PlayerIconIndexList(List<int> indexList)
		{
			if (indexList.Count > 0)
			{
				for (int i = 0; i < indexList.Count; ++i)
				{
					// Duplicates are skipped, and indices are never removed here.
					if (!PlayerIconIndex.Contains(indexList[i]))
					{
						PlayerIconIndex.Add(indexList[i]);
					}
				}
			}
		}

		public void ApplyPlayerIconIndexNotification(int index)
		{
			if (PlayerIconIndex.Contains(index))
			{
				Set(1, index);
			}
		}

		// Update is called once per frame
		private void Update()
		{
		}
	}
}
