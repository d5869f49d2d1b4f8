/*
 * Adds no behaviour of its own; Start and Update only pass through to the base.
 */
using UnityEngine;

namespace com.syvefen.fra.gamePlay.abilities
{
    public class PlayerAbilityNetwork : PlayerAbility
    {
        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();
        }
    }
}
