/*
 * Holds three audio clips for entering water, leaving water and goal applause.
 */
using UnityEngine;
using com.syvefen.fra.utils;

namespace com.syvefen.fra.gamePlay {
public class PlayerSounds : MonoBehaviour {

	public AudioClip WaterEnter;
	public AudioClip WaterExit;
	public AudioClip GoalApplause;
}
}
