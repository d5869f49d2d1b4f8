/*
 * Carries a single inspector-set BlockScrollTime value and has no behaviour of its own.
 */
namespace com.syvefen.fra.utils
{
	using UnityEngine;

	public class BlockScrollInput : MonoBehaviour
	{
		public float BlockScrollTime;
	}
}
