/*
 * Empty type holding no state; its constructor does nothing.
 */
using UnityEngine;

namespace com.syvefen.fra.ui.container
{
    public class HeaderDone
    {
        public HeaderDone() {

        }
    } 
}
