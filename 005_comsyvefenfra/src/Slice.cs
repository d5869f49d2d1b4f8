using UnityEngine;

/// <summary>
/// Empty component; it does nothing beyond existing on its object.
/// </summary>
public class Slice : MonoBehaviour {

    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
