/*
 * Launches whatever enters the cannon's trigger out of its exit point along the launch direction,
 * and plays the barrel shot and base recoil animations. Players are stopped, teleported and given
 * the new velocity through their own members. Other objects with the control component are moved
 * through their attached rigidbody. It runs in edit mode too, so the barrel angle and the launch
 * line update while editing.
 */
using UnityEngine;
using com.syvefen.fra;
using Spine.Unity;


namespace com.syvefen.fra.gamePlay.objects { 
	[ExecuteInEditMode]
	public class Cannon : MonoBehaviour

	{
		public Transform LaunchVector;
		public GameObject Enter;
		public GameObject Exit;
		public float Force = 50.0f;

		[Range(-120.0f, 60.0f)]
		public float Angle = 0.0f;
		
		Transform _barrelTransform;
		
		SkeletonAnimation _barrelAnimation;
		Animator _baseAnimator;
		
		public void Awake() {
			
			// Requires the child paths Base/BarrelParent/Barrel, with an Animator on Base and a
			// SkeletonAnimation on Barrel.
			_barrelTransform = base.transform.Find("Base/BarrelParent");
			_baseAnimator = 	base.transform.Find("Base").GetComponent<Animator>();
			_barrelAnimation = 	_barrelTransform.Find("Barrel").GetComponent<SkeletonAnimation>();
		}
		
		public void Start ()
		{
			
		}
			
		
		public void Update ()
		{
			
			Debug.DrawLine(Exit.transform.position, Exit.transform.position + (LaunchVector.right * Force));
			// Angle sets the barrel parent's world rotation about z every frame, replacing any
			// other rotation.
			_barrelTransform.rotation = Quaternion.AngleAxis(Angle, Vector3.forward);
			
			
		}
		void OnTriggerEnter2D(Collider2D c) {
			
			Player player = c.gameObject.GetComponent<Player>();
			LevelMechanicControlObject levelMechanicControlObject = 
							c.gameObject.GetComponent<LevelMechanicControlObject>();

			// Only objects carrying the control component are launched; a player without it passes
			// through.
			if(levelMechanicControlObject) {
				
				float modifiedForce = Force;
				if(player) {
					player.Stop(0, false);
					player.TeleportPosition = Exit.transform.position;
					// The velocity is LaunchVector.right times Force. Example: Force 50 along a
					// 45° vector gives about (35.4, 35.4).
					player.Velocity = (Vector2)(LaunchVector.right * modifiedForce);
					player.OnEnterCannon();
					
				} else {
					c.attachedRigidbody.transform.position = Exit.transform.position;
					c.attachedRigidbody.velocity = (Vector2)(LaunchVector.right * modifiedForce);
				}
				_barrelAnimation.state.SetAnimation(0, "shot", false);
				_baseAnimator.Play("cannonRecoil");
			}
		}
		
	}
}
