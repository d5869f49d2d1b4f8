/*
 * SnowstormAnimation subclass with no members of its own, used for shrink ray clouds.
 */
using UnityEngine;

namespace com.syvefen.fra.powerups.animation
{
    public class ShrinkRayCloudsAnimation : SnowstormAnimation
    {

    }
}
