/*
 * Keeps at most one notification badge per string tag in a static dictionary, cloning one of four
 * prefabs loaded from Resources. LoadNotificationResources has to run before any create call so
 * that the prefab fields are set. A create call with a count of zero or less removes the badge.
 * Otherwise it spawns the badge if it is absent or already destroyed, parents it, wires an
 * optional click action and writes the count. It bounces the badge when a visible badge's number
 * changes. The green and red public methods both feed the same private routine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using UnityEngine.Events;

namespace com.syvefen.fra.utils
{
    class NotificationManager
    {
        static GameObject NotificationGreen;
        static GameObject NotificationGreenSmall;
        static GameObject NotificationGreenNew;
        static GameObject NotificationRed;

        static Dictionary<string, GameObject> _notificationDictionary = null;

        public NotificationManager()
        {
        }

        /// <summary>
        /// Each prefab is loaded only while its field is null, so repeated calls reuse what is
        /// already loaded.
        /// </summary>
        public static void LoadNotificationResources()
        {
            if (NotificationGreen == null)
            {
                NotificationGreen = Resources.Load<GameObject>("Prefab/UI/NotificationGreen");
            }
            if (NotificationGreenSmall == null)
            {
                NotificationGreenSmall = Resources.Load<GameObject>("Prefab/UI/NotificationGreenSmall");
            }
            if (NotificationGreenNew == null)
            {
                NotificationGreenNew = Resources.Load<GameObject>("Prefab/UI/NotificationGreenNew");
            }
            if (NotificationRed == null)
            {
                NotificationRed = Resources.Load<GameObject>("Prefab/UI/NotificationRed");
            }
        }

        /// <summary>
        /// An unknown tag, or a dictionary that was never created, makes this a no-op. Removing the
        /// entry lets the next create spawn a fresh badge.
        /// </summary>
        public static void DestroyNotification(string tag)
        {
            if (_notificationDictionary != null && _notificationDictionary.ContainsKey(tag))
            {
                GameObject.Destroy(_notificationDictionary[tag]);
                _notificationDictionary.Remove(tag);
            }
        }

        static void CreateNotification(bool green, string tag, Transform toAttachTo, int numberToDisplay, Action onClickAction, Vector3 offset, bool small = false, bool newIcon = false)
        {
            // We need a place to store and pull from the dictionary, so make store it here!
            if (_notificationDictionary == null)
            {
                _notificationDictionary = new Dictionary<string, GameObject>();
            }

            // Zero or negative counts mean hide, not display.
            if (numberToDisplay <= 0)
            {
                DestroyNotification(tag);
                return;
            }

            // This is captured before any spawning, so a badge created by this call does not
            // bounce.
            bool wasPreviouslyVisible = _notificationDictionary.ContainsKey(tag) && _notificationDictionary[tag] != null;

            // Check to see if we already have a given notification, if not spawn it in
            if (!_notificationDictionary.ContainsKey(tag) || _notificationDictionary[tag] == null)
            {
                // Sanity check, ensure we don't have a NULL inside of the dictionary and it does have our tag
                if (_notificationDictionary.ContainsKey(tag) && _notificationDictionary[tag] == null)
                {
                    // A destroyed Unity object compares equal to null. The stale entry is removed
                    // because Add below would throw on a duplicate key.
                    _notificationDictionary.Remove(tag);
                }
                GameObject toSpawn;
                // For green badges, small takes precedence over newIcon. Red badges ignore both
                // flags.
                if (green)
                {
                    if (small)
                    {
                        toSpawn = NotificationGreenSmall;
                    }
                    else if (newIcon)
                    {
                        toSpawn = NotificationGreenNew;
                    }
                    else
                    {
                        toSpawn = NotificationGreen;
                    }
                }
                else
                {
                    toSpawn = NotificationRed;
                }
                _notificationDictionary.Add(tag, GameObject.Instantiate(toSpawn));
                // The offset is added before SetParent with worldPositionStays false, which keeps
                // the local values, so the offset ends up relative to the parent.
                _notificationDictionary[tag].transform.localPosition += offset;
                _notificationDictionary[tag].transform.SetParent(toAttachTo, false);
                if (onClickAction != null)
                {
                    var button = _notificationDictionary[tag].GetComponent<Button>();
                    if (button == null)
                    {
                        button = _notificationDictionary[tag].AddComponent<Button>();
                    }
                    // The listener is attached only when the badge is spawned, so later calls with
                    // a different action do not replace it.
                    button.onClick.AddListener(() => onClickAction());
                }
            }
            // New-icon badges skip the count text entirely.
            if (!newIcon)
            {
                var text = _notificationDictionary[tag].GetComponentInChildren<Text>();
                var prevVal = text.text;
                text.text = $"{numberToDisplay}";
                // For example, a badge showing "3" that is called with 5 becomes "5" and bounces.
                // A second call with 5 leaves the text the same and does not bounce.
                if (wasPreviouslyVisible && prevVal != text.text)
                {
                    var comp = _notificationDictionary[tag].GetComponent<BounceInOnStart>();
                    if (comp)
                    {
                        comp.DoHalfwayBounce();
                    }
                }
            }
        }

        public static void CreateGreenNotification(string tag, Transform toAttachTo, int numberToDisplay, Action onClickAction, Vector3 offset, bool small = false, bool newIcon = false)
        {
            CreateNotification(true, tag, toAttachTo, numberToDisplay, onClickAction, offset, small, newIcon);
        }

        /// <summary>
        /// The default offset is the zero vector. Red badges always use the non-small, non-new
        /// layout.
        /// </summary>
        public static void CreateRedNotification(string tag, Transform toAttachTo, int numberToDisplay, Action onClickAction = null, Vector3 offset = new Vector3())
        {
            CreateNotification(false, tag, toAttachTo, numberToDisplay, onClickAction, offset);
        }
    }
}
