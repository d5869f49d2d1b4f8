/*
 * Plays a magnet particle effect on the owner when a magnet powerup is used on it, turned toward
 * the attacker. Start creates the system as a child centred on this object.
 */
using UnityEngine;

namespace com.syvefen.fra.gamePlay.abilities
{
    public class PlayerAbilityPowerupUsedOnEffect : PlayerAbility
    {
        private const int MagnetPowerupType = 10006;

        public ParticleSystem MagnetParticleSystemPrefab;
        private ParticleSystem _magnetSystem;


        protected override void Start()
        {
            _magnetSystem = Instantiate(MagnetParticleSystemPrefab);
            _magnetSystem.transform.SetParent(transform);
            _magnetSystem.transform.localPosition = Vector3.zero;
        }

        protected override void Update()
        {
            base.Update();
        }

        public override void OnPowerupUsedOn(int powerupType, int powerupId, int powerupOwner, Player victim)
        {
            if(powerupType == MagnetPowerupType)
            {
                // The attacker is found by index in GameController.Players; keeping only
                // horizontal direction makes x -1, 1 or 0, giving a y rotation of -90, 90 or 0
                // degrees.
                Player attacker = GameController.Players[powerupOwner];
                Vector2 directionVector = attacker.transform.position - victim.transform.position;
                directionVector.y = 0;
                directionVector = directionVector.normalized;

                _magnetSystem.transform.rotation = Quaternion.Euler(0, directionVector.x*90, 90);
                // Stop then Play restarts the effect even if it is still playing.
                _magnetSystem.Stop();
                _magnetSystem.Play();
            }
        }
    }
}
