/*
 * Holds public references, which Unity serializes and can assign in the Inspector, to the images,
 * texts and buttons of one friend-list element; it defines no methods.
 */
using UnityEngine;
using UnityEngine.UI;
public class FriendListContainer: MonoBehaviour {
    public Image CellBackground;
    public Image CellHighlight;
    public Image HeaderImage;
    public Image FooterImage;
    public Text FriendName;
    public Text FriendSubText;
    public Image FriendPortrait;
    /// <summary>
    /// The yes and no buttons each have two separate Image fields, one for the button face and one
    /// for its icon.
    /// </summary>
    public Button ButtonYes;
    public Image  ButtonYesButtonImage;
    public Image  ButtonYesIconImage;
    public Button ButtonNo;
    public Image  ButtonNoButtonImage;
    public Image  ButtonNoIconImage;
    public Button ElementButton;
    public Text HeaderText;
    public Image ExpandIcon;
    public Text LeftAdjustedText;





}
