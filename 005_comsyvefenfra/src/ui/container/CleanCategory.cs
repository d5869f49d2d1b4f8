/*
 * Holds one OnYesClick callback; the constructor sets nothing up.
 */
using System;
namespace com.syvefen.fra.ui.container
{
    public class CleanCategory
    {
        public Action OnYesClick;
        public CleanCategory() {

        }
    } 
}
