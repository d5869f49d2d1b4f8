/*
 * Holds the inspector references for one player slot in the arena lobby, which ArenaEnter fills
 * and toggles.
 */
using UnityEngine;
using com.syvefen.fra.ui;
using UnityEngine.UI;
using com.syvefen.fra.spine;
namespace com.syvefen.fra.scenes.arena
{
    public class ArenaEnterPanel : MonoBehaviour
    {
        public Text TextInfo;
        public Image SawbladeIcon;
        public GameObject Wins;
        public GameObject ArenaStatus;
        public Text NameText;
        public Canvas Canvas;
    }
}
