/*
 * Registers every checkpoint in a static list kept sorted by x position, re-sorted whenever one
 * wakes or a module moves. In the editor, each checkpoint draws a tall vertical magenta gizmo
 * line. Destroyed checkpoints remove themselves from the list.
 */
using UnityEngine;
using System.Collections.Generic;
using com.syvefen.fra.model;
using com.syvefen.core.log;
using com.syvefen.fra.ui;


namespace com.syvefen.fra.gamePlay.objects {
	public class Checkpoint : MonoBehaviour, System.IComparable<Checkpoint>

	{
		public static List<Checkpoint> Checkpoints = new List<Checkpoint>();
		public void Awake()
		{
			Checkpoints.Add(this);
			Checkpoints.Sort();
		}
		public void Start ()
		{
		}
		
		public void Update ()
		{
			
		}

		void OnDestroy()
		{
			Checkpoints.Remove(this);
		}

		public int CompareTo(Checkpoint other)
		{
			Vector3 pos = transform.position;
			return pos.x.CompareTo(other.transform.position.x);
		}
		
		void OnDrawGizmos()
		{
			Gizmos.color = Color.magenta;
			Gizmos.DrawLine(transform.position, transform.position + (Vector3.up * 500));
		}
	}
}
