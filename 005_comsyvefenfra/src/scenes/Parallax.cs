/*
 * Keeps background layers positioned relative to the camera. Each Parallax adds itself to a static
 * list in Awake and removes itself in OnDestroy. The static ParallaxUpdate walks that list and
 * repositions each live instance. Because of ExecuteInEditMode, registration also happens in the
 * editor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.syvefen.fra.scenes
{
	[ExecuteInEditMode]
	public class Parallax : MonoBehaviour {
		public bool Static;
		private Camera gameCamera;

		public bool Underwater;
		List<ParallaxMod> Mods = new List<ParallaxMod>();

		static List<Parallax> List = new List<Parallax>();

		void Awake()
		{
			List.Add(this);

			Mods.AddRange(GetComponentsInChildren<ParallaxMod>());
		}

		void OnDestroy()
		{
			List.Remove(this);
		}

		void Update () {
		}

		private void UpdateCamera() {

			// The camera is found by object name once and cached. If it is missing, the update is
			// skipped until it appears.
			if (!gameCamera) {
				var mainCamera = GameObject.Find("Camera");
				if (mainCamera) {
					gameCamera = mainCamera.GetComponent<Camera>();
				} else {
					return;
				}
			}

			var cameraTransform = gameCamera.transform;

			if (!Static) {
				Vector3 Pos = transform.localPosition;

				// A negative z uses z itself as the factor; otherwise the factor is (z - 1) / z.
				// For example, z = 2 gives 0.5, so the layer follows half the camera's x and y,
				// and z = 1 gives 0.
				float Scale = transform.position.z < 0 ? transform.position.z : 1 / transform.position.z * (transform.position.z - 1);

				Pos.x = cameraTransform.position.x * Scale;
				Pos.y = cameraTransform.position.y * Scale;
				
				transform.localPosition = Pos;

				for (int i = 0; i < Mods.Count; i++)
				{
					Vector3 ModPosition = Mods[i].transform.localPosition;
					// Child mods drift by Movement units per second, independent of the camera.
					ModPosition += Mods[i].Movement * Time.deltaTime;

					Mods[i].transform.localPosition = ModPosition;
				}
			} else {
				// Static layers copy the camera's x and y in world space, so they appear fixed on
				// screen.
				Vector3 Pos = transform.position;

				Pos.x = cameraTransform.position.x;
				Pos.y = cameraTransform.position.y;

				transform.position = Pos;
			}
		}

		public static void ParallaxUpdate()
		{
			for (int i = 0; i < List.Count; i++)
			{
				List[i].UpdateCamera();
			}
		}

		void LateUpdate()
		{
		}
	}

	/// <summary>
	/// Movement defaults to one unit per second along x.
	/// </summary>
	public class ParallaxMod : MonoBehaviour
	{
		public Vector3 Movement = Vector3.right;

		// Use this for initialization
		void Start () {
		
		}
		
		// Update is called once per frame
		void Update () {
		
		}
	}
}
