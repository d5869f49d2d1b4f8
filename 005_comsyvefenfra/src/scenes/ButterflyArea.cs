/*
 * Marks spots that butterflies fly to or land on. Each area is in the static Areas list from Start
 * to OnDestroy and draws its radius as a cyan gizmo.
 */
using UnityEngine;
using System.Collections.Generic;

namespace com.syvefen.fra.scenes
{
	public class ButterflyArea : MonoBehaviour
	{
		public bool Land;
		public float Radius = 1;

		#region PUBLIC STATIC
		public static List<ButterflyArea> Areas = new List<ButterflyArea>();
		#endregion 

		#region Unity Methods

		void Start ()
		{
			Areas.Add(this);
		}

		void OnDestroy()
		{
			Areas.Remove(this);
		}

		void Update () {
		}

		void OnDrawGizmos()
		{
			Gizmos.color = Color.cyan;
			Gizmos.DrawWireSphere(transform.position, Radius);
		}
		#endregion

		#region PUBLIC STATIC
		/// <summary>
		/// Returns a random area whose centre lies strictly within radius of position, comparing
		/// squared distances, or null when none does.
		/// </summary>
		public static ButterflyArea FindArea(Vector3 position, float radius)
		{
			List<ButterflyArea> validAreas = new List<ButterflyArea>();
			for (int i=0; i<Areas.Count; i++)
			{
				float f = (Areas[i].transform.position - position).sqrMagnitude;
				if (f < radius * radius)
				{
					validAreas.Add(Areas[i]);
				}
			}
			int randomIndex = Random.Range(0, validAreas.Count);
			if (validAreas.Count > 0)
			{
				return validAreas[randomIndex];
			}
			return null;
		}

		#endregion
	}
}
