using UnityEngine;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.powerups;

namespace com.syvefen.fra.utils
{
    /// <summary>
    /// Part of a power-up's visual that reacts to the power-up's phases. The power-up sets Owner and
    /// MyPowerup together with Active, Trigger or Deactive; a change of Active calls OnActiveChange.
    /// </summary>
    public class VisualActivator : MonoBehaviour
    {
        public Player Owner;
        public Powerup MyPowerup;
        public bool Trigger;
        public bool Deactive;

        private bool _active;

        public bool Active
        {
            get { return _active; }
            set
            {
                if (_active == value)
                {
                    return;
                }
                _active = value;
                OnActiveChange();
            }
        }

        protected virtual void OnActiveChange()
        {
        }
    }
}
