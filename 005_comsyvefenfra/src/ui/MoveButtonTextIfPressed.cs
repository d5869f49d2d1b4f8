/*
 * Gives a button a pressed look by shifting and shrinking its direct children while the pointer is
 * held. Pointer down applies OffsetWhileClicked and NewScale once, but only when a Button
 * component is present and interactable. Pointer up or pointer exit undoes the change once. The
 * _movedChildElements flag pairs every subtraction of the offset with an earlier addition.
 * Children whose names start with Hand_Click or Notification are left untouched.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
 {
     public class MoveButtonTextIfPressed : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
     {
         public Vector3 OffsetWhileClicked;
         public Vector3 NewScale;
 
         private Button _buttonAttachedTo;
 
         /// <summary>
         /// This flag is true between an applied press and its release. It stops a second down from
         /// adding the offset twice and stops an up after an exit from subtracting it twice.
         /// </summary>
         private bool _movedChildElements = false;
 
         private void Awake()
         {
             _buttonAttachedTo = GetComponent<Button>();
         }
 
         /// <summary>
         /// Unity calls Reset when the component is added or reset in the editor. It sets the
         /// defaults to a downward nudge of 3 units and a scale of 0.9 on x and y.
         /// </summary>
         void Reset()
         {
             OffsetWhileClicked = new Vector3(0, -3.0f, 0);
             NewScale = new Vector3(0.9f, 0.9f, 0.0f);
         }
 
         private bool CanMoveContents()
         {
             if (_buttonAttachedTo == null)
             {
                 return false;
             }
             return _buttonAttachedTo.interactable;
         }
 
         public void OnPointerDown(PointerEventData eventData)
         {
             if (!_movedChildElements && CanMoveContents())
             {
                 _movedChildElements = true;
                 for (int i = 0; i < transform.childCount; i++)
                 {
                    if (ShouldTransformChild(transform.GetChild(i)))
                     {
                         transform.GetChild(i).localPosition += OffsetWhileClicked;
                         transform.GetChild(i).localScale = NewScale;
                     }
                 }
             }
         }
 
         public void OnPointerUp(PointerEventData eventData)
         {
             if (_movedChildElements)
             {
                 _movedChildElements = false;
                 for (int i = 0; i < transform.childCount; i++)
                 {
                    if (ShouldTransformChild(transform.GetChild(i)))
                     {
                         transform.GetChild(i).localPosition -= OffsetWhileClicked;
                         // Release sets the scale back to one, not to each child's earlier scale,
                         // so affected children are expected to sit at unit scale.
                         transform.GetChild(i).localScale = Vector3.one;
                     }
                 }
             }
         }
 
         public void OnPointerExit(PointerEventData eventData)
         {
             if (_movedChildElements)
             {
                 _movedChildElements = false;
                 for (int i = 0; i < transform.childCount; i++)
                 {
                    if (ShouldTransformChild(transform.GetChild(i)))
                     {
                         transform.GetChild(i).localPosition -= OffsetWhileClicked;
                         transform.GetChild(i).localScale = Vector3.one;
                     }
                 }
             }
         }
        
        /// <summary>
        /// The prefix check is case-sensitive. For example, a child named Notification_Badge is
        /// skipped, but notification_badge would be moved.
        /// </summary>
        private bool ShouldTransformChild(Transform child)
        {
            if (child.name.StartsWith("Hand_Click") ||
                child.name.StartsWith("Notification"))
            {
                return false;
            }
	        
            return true;
        }
     }
 }
