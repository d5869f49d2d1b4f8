/*
 * Unity component that forwards each Pressed call to the callback stored in PressedAction.
 */
using System;
using UnityEngine;

namespace com.syvefen.fra.gamePlay
{
    public class GameButton : MonoBehaviour
    {
        public Action PressedAction;

        public void Pressed()
        {
            // An unassigned handler makes a press do nothing instead of throwing.
            if (PressedAction != null)
                PressedAction ();
        }
    }
}
