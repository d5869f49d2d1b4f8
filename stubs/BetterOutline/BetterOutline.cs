// Stand-in for the BetterOutline UI text effect (global class BetterOutline): holds its colour and enabled state;
// nothing is drawn.
using UnityEngine;

public class BetterOutline : MonoBehaviour {
	public Color effectColor;
}
