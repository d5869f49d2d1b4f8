/*
 * Empty component that requires a PowerupModule on its GameObject.
 */
using UnityEngine;
using com.syvefen.fra.gamePlay;

namespace com.syvefen.fra.powerups
{
    [RequireComponent(typeof(PowerupModule))]
    public class PowerupAnimationManager : MonoBehaviour
    {
        
    }
}
