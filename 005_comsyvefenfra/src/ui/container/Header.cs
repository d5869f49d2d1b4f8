/*
 * Data for a friend-list category header: its title, expanded state, click callback, item count
 * and category.
 */
using com.syvefen.fra.scenes;
using UnityEngine;

namespace com.syvefen.fra.ui.container
{
    /*
     * 
     *  Header of a FriendListCategory
     * 
     */
    public class Header
    {
        public string Title;
        public bool Expanded;
        public System.Action OnClick;
        public int Count;

        public FriendListCategory Category;

    } 
}
