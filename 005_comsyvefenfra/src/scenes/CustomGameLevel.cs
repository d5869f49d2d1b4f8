/*
 * Lists the maps available for a custom game and tracks which one is selected. The file also
 * defines Expandable, a helper for collapsible sections with a radio button. PopulateMapList
 * builds one button per map id below 10000 from MapConfig and stores the id in the object's name.
 * SelectMap parses that name back, greys the chosen entry, and stores the map in the party when in
 * one or in local settings otherwise. It then notifies CustomGameSettings. Map 1 is selected as
 * soon as its button is built.
 */
using UnityEngine;
using UnityEngine.UI;
using com.syvefen.core.log;
using com.syvefen.fra.analytics;
using com.syvefen.fra.config;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.model;
using com.syvefen.fra.utils;

namespace com.syvefen.fra.scenes
{
    public class CustomGameLevel : BaseScene
    {
        private Transform _listContent;
        public GameObject MapElementPrefab;
        /// <summary>
        /// The selected list element. Its object name holds the map id that SelectMap parses.
        /// </summary>
        public GameObject SelectedMap;

        protected override void Awake()
        {
            base.Awake();
            _listContent = GameObject.Find("Canvas/Anchor/LevelBackground/Scroll View/Viewport/Content").transform;
        }

        protected override void Start()
        {
            base.Start();
            PopulateMapList();
        }

        private void SelectMap(GameObject element)
        {
            // Resets the previous selection to white before greying the new one.
            if (SelectedMap != null)
            {
                SelectedMap.GetComponentInChildren<Image>().color = Color.white;
            }
            element.GetComponentInChildren<Image>().color = Color.grey;

            SelectedMap = element;

            var party = PartyModule.Instance;
            if (party.InParty())
            {
                party.SetCustomGameMap(int.Parse(SelectedMap.name));
            }
            else
            {
                Storage.Instance.GameStateData.Settings.CurrentLevel = int.Parse(SelectedMap.name);
            }
            var settings = FindObjectOfType<CustomGameSettings>();
            if (settings)
            {
                settings.OnChooseNewMap();
            }
        }

        private void PopulateMapList()
        {
            var mapConfig = Config.Instance.MapConfig;

            foreach (var mapID in mapConfig.maps.Keys)
            {
                // Each key is converted through its string form to an int, so "12" becomes 12.
                int mapIdInt = int.Parse(mapID.ToString());

                // Show only maps that are not delivery maps
                if (mapIdInt < 10000)
                {
                    var mapData = mapConfig.maps[mapIdInt];
                    var go = GameObject.Instantiate(MapElementPrefab);
                    var text = go.GetComponentInChildren<Text>();

                    string title = "no name";
                    // A null entry is shown as "no name". Example: map 3 titled "Harbor" is listed
                    // as "Harbor[3]".
                    if (mapData != null)
                    {
                        title = mapData.title;
                    }


                    text.text = title + "[" + mapIdInt + "]";
                    go.transform.SetParent(_listContent, false);
                    go.transform.localScale = VectorUtils.SetAllVectorComponentsTo(go.transform.localScale, 1.0f);
                    // SelectMap reads the map id back from this name with int.Parse.
                    go.name = "" + mapIdInt;
                    // add callback
                    var button = go.GetComponentInChildren<Button>();
                    button.onClick.RemoveAllListeners();
                    // go is declared inside the loop body, so each listener captures its own
                    // element.
                    button.onClick.AddListener(delegate {
                        SelectMap(go);
                    });
                    // ### Default selected
                    if (mapIdInt == 1)
                    {
                        SelectMap(go);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finds a section's Details object, expand icon and radio button under basePath, using fixed
    /// child paths.
    /// </summary>
    public class Expandable
    {
        private readonly GameObject _content;
        private readonly Image _flipImage;
        private readonly Image _radioButtonSelected;
        public bool Expanded;
        public bool Selected;

        public Expandable(string basePath)
        {
            _content = GameObject.Find(basePath + "/Details");
            _flipImage = GameObject.Find(basePath + "/Header/ExpandIcon").GetComponent<Image>();
            _radioButtonSelected = GameObject.Find(basePath + "/Header/RadioButton").GetComponent<Image>();
        }

        /// <summary>
        /// Shows or hides Details to match Expanded and sets the icon's z rotation to 0 when
        /// expanded and 90 when collapsed.
        /// </summary>
        public void ToggleExpand()
        {
            Expanded = !Expanded;
            _content.SetActive(Expanded);
            var rotation = _flipImage.transform.localRotation.eulerAngles;
            rotation.z = Expanded ? 0 : 90;
            _flipImage.transform.localRotation
            = Quaternion.Euler(0, 0, rotation.z);
        }

        /// <summary>
        /// Takes the radio button sprites from static fields on CustomGameSettings.
        /// </summary>
        public void SetSelected(bool selected)
        {
            Selected = selected;
            _radioButtonSelected.sprite = 
                Selected ? CustomGameSettings.StaticRadioButtonOn : 
                    CustomGameSettings.StaticRadioButtonOff;
        }
    }
}
