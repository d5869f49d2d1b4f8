/*
 * Draws a predicted jump arc in the Scene view every frame, in the editor as well as in play. It
 * steps a simple velocity simulation forward from the object's position.
 */
using UnityEngine;
using com.syvefen.fra.gamePlay;

namespace com.syvefen.fra.utils{
	[ExecuteInEditMode]
	public class MovementPrediction : MonoBehaviour {
		public float JumpForce = 330.0f;
		public float JumpPenalty = 0.5f;
		public Vector2 Acceleration = new Vector2(6.0f, 0.0f);
		public float MaxSpeed = 6.0f;

		public Vector3 Gravity = Physics.gravity;

		public int Steps = 100;
		public float Time = 2.0f;

		public void Awake() 
		{
			
		}
		// Use this for initialization
		public void Start () {
		
		}

		void FixedUpdate () {
		
		}
		
		// Update is called once per frame
		public void Update () {
		
			UpdateDebug();
		}



		public void UpdateDebug()
		{
			// A Time of 2 with 100 Steps gives a 0.02 second step.
			float timestep = Time/(float)Steps;

			// The jump starts at MaxSpeed scaled by JumpPenalty horizontally and at JumpForce
			// divided by 60 vertically.
			Vector3 velocity = new Vector3(MaxSpeed*JumpPenalty, JumpForce*(1.0f/60.0f));

			float x = 0;
			float y = 0;
			for (int i = 0; i < Steps; ++i)
			{

				velocity.x = global::com.syvefen.fra.gamePlay.abilities.PlayerAbilityRun.ApplyAcceleration(velocity, MaxSpeed, Acceleration, 1.0f, timestep, false, true, Vector2.right).x;

				velocity.y += Gravity.y * timestep;

				x += velocity.x * timestep;
				y += velocity.y * timestep;

				// Each line runs from the object to the current point, so the arc shows as a fan
				// of lines.
				Debug.DrawLine(transform.position + new Vector3(0,0,0), transform.position + new Vector3(x,y,0), Color.blue);
			}

		}
	}
}
