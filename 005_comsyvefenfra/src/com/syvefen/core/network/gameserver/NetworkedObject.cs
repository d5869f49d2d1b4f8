/*
 * Unity component that, on Awake, stores the TextMesh on its own GameObject in a public field.
 */
using UnityEngine;

namespace com.syvefen.core.network.gameserver {
    public class NetworkedObject : MonoBehaviour {
        public TextMesh TextMesh;

        public void Awake() {
            TextMesh = GetComponent<TextMesh>();
        }

    }
}
