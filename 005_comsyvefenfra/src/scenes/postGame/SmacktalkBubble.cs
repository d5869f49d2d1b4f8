/*
 * A short-lived smack-talk bubble placed at a world position. Text ids show their label and hide
 * the emote image. Emote ids clear the text and play a one-shot Spine animation with the matching
 * skin. The bubble destroys itself after four seconds, or earlier if the emote image is visible
 * and track 0 has no current animation.
 */
using System;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes.postGame
{
    public class SmacktalkBubble : MonoBehaviour
    {
        [Header("Referance images")] 
        public SkeletonAnimation SpineEmote;
        public GameObject ImageGameObject;
        public Text TextToChange;
        /// <summary>
        /// Seconds left before the bubble destroys itself; Update counts it down by the frame time.
        /// </summary>
        private float _duration = 4f;

        void Update()
        {
            _duration -= Time.deltaTime;
            if (_duration < 0)
            {
                Destroy(gameObject);
            }

            // Checked only while the emote image is visible in the hierarchy, so text bubbles are
            // never ended early by this test.
            if (ImageGameObject.activeInHierarchy && SpineEmote.state.GetCurrent(0) == null)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Moves the bubble to the given position and fills it for the id. It returns its own
        /// GameObject, which PostGameBase keeps so that the next bubble from the same player can
        /// replace it.
        /// </summary>
        public GameObject SetSmackTalkId(int smackChatId, Vector3 position)
        {
            transform.position = position;
            SmacktalkIds id = (SmacktalkIds) smackChatId;
            
            if (SmackTalkSender.IsTextSmacktalk(id))
            {
                TextToChange.text = SmackTalkSender.GetTextString(id);
                ImageGameObject.SetActive(false);
            }
            else
            {
                TextToChange.text = String.Empty;
                // The emote path leaves ImageGameObject in its prefab state. A non-text id without
                // a case here sets no skin or animation and shows an empty bubble.
                switch (id)
                {
                    case SmacktalkIds.Happy:
                    SpineEmote.Skeleton.SetSkin("happy");
                    SpineEmote.state.SetAnimation(0, "happy", false);
                        break;

                    case SmacktalkIds.Angry:
                        SpineEmote.Skeleton.SetSkin("angry");
                        SpineEmote.state.SetAnimation(0, "angry", false);
                        break;
                    
                    case SmacktalkIds.Sad:
                        SpineEmote.Skeleton.SetSkin("sad");
                        SpineEmote.state.SetAnimation(0, "sad", false);
                        break;
                    
                    case SmacktalkIds.Tounge:
                        SpineEmote.Skeleton.SetSkin("tounge");
                        SpineEmote.state.SetAnimation(0, "tounge", false);
                        break;
                    
                }
            }

            return this.gameObject;
        }
    }
}
