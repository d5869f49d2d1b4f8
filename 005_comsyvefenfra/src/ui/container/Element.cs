/*
 * Plain data for one friend-list entry: its category, payload, yes and no callbacks, text and
 * color.
 */
using com.syvefen.fra.scenes;
using UnityEngine;

namespace com.syvefen.fra.ui.container
{
    public class Element
    {

        public FriendListCategory Category;
        public object Data;
        public System.Action OnYesClick;
        public System.Action OnNoClick;
        public string Text;
        public Color Color;
    } 
}
