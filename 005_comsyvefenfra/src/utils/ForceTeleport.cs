using com.syvefen.fra.gamePlay;
using UnityEngine;

namespace com.syvefen.fra.utils
{
    public class ForceTeleport : MonoBehaviour
    {
        public Transform TeleportTo;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Only sets the player's teleport target; the move itself is done by the player.
	/// </summary>
	public virtual void OnTriggerEnter2D(Collider2D collision)
	{
		Player player = collision.gameObject.GetComponent<Player>();
		if (player)
		{
			player.TeleportPosition = TeleportTo.position;
		}
	}
    }
}
