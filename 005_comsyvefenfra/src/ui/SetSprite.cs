/*
 * SwapSprite invokes the assignable ActionToCall delegate and does nothing while it is unset.
 */
using System;
using UnityEngine;

namespace com.syvefen.fra.ui
{
    public class SetSprite : MonoBehaviour
    {
        public Action ActionToCall;

        public void SwapSprite()
        {
            if (ActionToCall != null) ActionToCall();
        }
    }

}
