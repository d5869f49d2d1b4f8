/*
 * Drives the game-mode settings panel, where the player picks one of three modes, toggles bots and
 * power-ups, and chooses a map from a scrollable list. Settings come from the current party
 * through PartyModule when the player is in a party, and from the locally stored GameSettings
 * otherwise. The mode and map choices are also written to local storage in both cases. Start must
 * run first: it looks up every UI object by scene path, builds the mode rows and fills the map
 * list, and the public handlers rely on those references. The general tab and the map tab are
 * shown one at a time, swapped by ToggleMapView.
 */
using System.Collections.Generic;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;
using ChangeScene = com.syvefen.fra.utils.ChangeScene;

namespace com.syvefen.fra.scenes
{
    public class CustomGameSettings : BaseScene
    {

        /// <summary>
        /// Maps each selectable mode to its expandable row in the general tab. Only these three
        /// modes have rows, so indexing any other mode throws KeyNotFoundException.
        /// </summary>
        private Dictionary<GameMode, Expandable> _gameModeSelection;
        public Sprite RadioButtonOn;
        public Sprite RadioButtonOff;
        /// <summary>
        /// Static copies of the radio-button sprites, set in Start so code without an instance
        /// reference can reach them. They hold whatever the most recently started instance
        /// assigned.
        /// </summary>
        internal static Sprite StaticRadioButtonOn;
        internal static Sprite StaticRadioButtonOff;

        public Sprite ToggleButtonOn;
        public Sprite ToggleButtonOff;
        
        public Sprite BackgroundUnselected;
        public Sprite BackgroundSelected;

        private Transform _mapElementList;
        public GameObject RandomMapElementPrefab;
        public GameObject MapElementPrefab;
        /// <summary>
        /// The map list element currently highlighted. Its name holds the map id as text, and it
        /// stays null until an element is clicked or auto-selected.
        /// </summary>
        public GameObject SelectedMap;
        /// <summary>
        /// True while the map tab is showing instead of the general tab. Only ToggleMapView flips
        /// it, and it starts false.
        /// </summary>
        private bool _inMapView;

        private GameObject _generalTab;
        private GameObject _mapSelectionTab;
        
        private Text _levelButtonText;

        private Image _botToggleButton;
        private Image _powerUpsToggleButton;

        private MainMenu _mainMenu;

        protected override void Start()
        {
            base.Start();
            StaticRadioButtonOn = RadioButtonOn;
            StaticRadioButtonOff = RadioButtonOff;

            // Common parent path of the general tab's rows. Each lookup below that calls
            // GetComponent on the result throws NullReferenceException if the hierarchy no longer
            // matches the path.
            string anchorPath = "Canvas/Anchor/General/Background/Scroll View/Viewport/Content";
            _mainMenu = FindObjectOfType<MainMenu>();
            _levelButtonText = GameObject.Find(anchorPath + "/CustomRow/Details/LevelButton/Value").GetComponent<Text>();
            _mapElementList = GameObject.Find("Canvas/Anchor/MapSelection/Background/Scroll View/Viewport/Content").transform;
            _generalTab = GameObject.Find("Canvas/Anchor/General");
            _mapSelectionTab = GameObject.Find("Canvas/Anchor/MapSelection");
            _botToggleButton = GameObject.Find(anchorPath + "/CustomRow/Details/UseBotsButton").GetComponent<Image>();
            _powerUpsToggleButton = GameObject.Find(anchorPath + "/CustomRow/Details/UsePowerUpsButton").GetComponent<Image>();
            
            // Each Expandable is built from a row path. These keys are the only modes
            // SetActiveGameMode can mark as selected.
            _gameModeSelection = new Dictionary<GameMode, Expandable>()
            {
                {GameMode.QuickPlay, new Expandable(anchorPath + "/QuickplayRow")},
                {GameMode.TwoVersusTwo, new Expandable(anchorPath + "/2v2Row")},
                {GameMode.Custom, new Expandable(anchorPath + "/CustomRow")},
            };

            PartyModule partyModule = PartyModule.Instance;
	        
            // Party settings take precedence: a party member sees the party's mode, map, bots and
            // power-ups, not their own stored ones.
            if (partyModule.InParty())
            { 
                // SetActiveGameMode also writes the mode into local storage, so opening this in a
                // party overwrites the stored CurrentGameMode with the party's mode.
                SetActiveGameMode(partyModule.GetParty().GameMode);
                OnChooseNewMap(partyModule.GetParty().CustomGameSettings.CustomMapId);
                SetBotButtonText(partyModule.GetParty().CustomGameSettings.BotsEnabled);
                SetPowerUpsButtonText(partyModule.GetParty().CustomGameSettings.AllowPowerUps);
                // Toggles the active mode's row once on open, so that mode's details change
                // visibility; a mode missing from the dictionary throws here.
                _gameModeSelection[partyModule.GetParty().GameMode].ToggleExpand();
            }
            else
            {
                GameSettings settings = Storage.Instance.GameStateData.Settings;
                SetActiveGameMode(settings.CurrentGameMode);
                OnChooseNewMap(settings.CurrentLevel);
                SetBotButtonText(settings.UseBots);
                SetPowerUpsButtonText(settings.UsePowerUps);
                _gameModeSelection[settings.CurrentGameMode].ToggleExpand();
            }

            // Built last, because the list highlights the current map by calling
            // OnClickMapElement. That call compares against GetSelectedMap and must find the same
            // id so that no settings are rewritten and the view is not switched.
            PopulateMapList();
        }

        /// <summary>
        /// Returns the map id in effect: the party's custom map in a party, otherwise the stored
        /// CurrentLevel. OnClickMapElement and PopulateMapList compare against it.
        /// </summary>
        private int GetSelectedMap()
        {
            PartyModule partyModule = PartyModule.Instance;
            if (partyModule.InParty())
            {
                return partyModule.GetParty().CustomGameSettings.CustomMapId;
            }
            else
            {
                GameSettings settings = Storage.Instance.GameStateData.Settings;
                return settings.CurrentLevel;
            }
        }
	    
        /// <summary>
        /// The two tabs are always set to opposite states, so exactly one is visible after each
        /// call.
        /// </summary>
        public void ToggleMapView()
        {
            _inMapView = !_inMapView;
            _generalTab.SetActive(!_inMapView);
            _mapSelectionTab.SetActive(_inMapView);
        }

        /// <summary>
        /// Expands or collapses the Quick Play row without changing the selected mode. Toggle2V2
        /// and ToggleCustomGame do the same for their own rows.
        /// </summary>
        public void ToggleQuickPlay()
        {
            _gameModeSelection[GameMode.QuickPlay].ToggleExpand();
        }
        
        public void Toggle2V2()
        {
            _gameModeSelection[GameMode.TwoVersusTwo].ToggleExpand();
        }
        
        public void ToggleCustomGame()
        {
            _gameModeSelection[GameMode.Custom].ToggleExpand();
        }

        /// <summary>
        /// Applies Quick Play locally, then either pushes it to the party and updates the play
        /// sign, or, outside a party, asks the main menu to refresh its play buttons. Set2V2 and
        /// SetCustom follow the same steps with their own mode and sign text.
        /// </summary>
        public void SetQuickPlay()
        {
            SetActiveGameMode(GameMode.QuickPlay);
            
            PartyModule partyModule = PartyModule.Instance;
            if (partyModule.InParty())
            {
                partyModule.SetGameMode(GameMode.QuickPlay);
                TrySetSignText("QuickPlay");
            }
            else
            {
                // FindObjectOfType in Start may have found no MainMenu, so the refresh is skipped
                // when the reference is null.
                if (_mainMenu != null)
                {
                    _mainMenu.UpdateBothPlayButtons();
                }
            }
        }
        
        public void Set2V2()
        {
            SetActiveGameMode(GameMode.TwoVersusTwo);
            
            PartyModule partyModule = PartyModule.Instance;
            if (partyModule.InParty())
            {
                partyModule.SetGameMode(GameMode.TwoVersusTwo);
                // TrySetSignText uppercases its argument, so this shows as CLAN BATTLE.
                TrySetSignText("Clan Battle");
            }
            else
            {
                if (_mainMenu != null)
                {
                    _mainMenu.UpdateBothPlayButtons();
                }
            }
        }
        
        public void SetCustom()
        {
            SetActiveGameMode(GameMode.Custom);
            
            PartyModule partyModule = PartyModule.Instance;
            if (partyModule.InParty())
            {
                partyModule.SetGameMode(GameMode.Custom);
                TrySetSignText("Custom");
            }
            else
            {
                if (_mainMenu != null)
                {
                    _mainMenu.UpdateBothPlayButtons();
                }
            }
        }

        /// <summary>
        /// Marks the given mode's row selected and every other row unselected, then stores the mode
        /// locally. The store happens even in a party and even for a mode with no row, in which
        /// case no row ends up selected.
        /// </summary>
        public void SetActiveGameMode(GameMode gameMode)
        {
            foreach (GameMode mode in _gameModeSelection.Keys)
            {
                if (mode == gameMode)
                {
                    _gameModeSelection[mode].SetSelected(true);
                }
                else
                {
                    _gameModeSelection[mode].SetSelected(false);
                }
            }

            Storage.Instance.GameStateData.Settings.CurrentGameMode = gameMode;
        }

        /// <summary>
        /// In a party the toggle goes through PartyModule and the new value is read back from it;
        /// otherwise the stored flag is flipped. The sprite is then set from that resulting value,
        /// not from the previous sprite, so it follows whichever source holds the setting.
        /// </summary>
        public void ToggleBots()
        {
            PartyModule partyModule = PartyModule.Instance;

            bool isBotsEnabled;
            
            if (partyModule.InParty())
            {
                partyModule.ToggleBotsEnabled();
                isBotsEnabled = partyModule.IsBotsEnabled();
            }
            else
            {
                Storage.Instance.GameStateData.Settings.UseBots = !Storage.Instance.GameStateData.Settings.UseBots;
                isBotsEnabled = Storage.Instance.GameStateData.Settings.UseBots;
            }
            
            SetBotButtonText(isBotsEnabled);
        }

        /// <summary>
        /// Changes only the button sprite: the on sprite when enabled, the off sprite otherwise.
        /// </summary>
        private void SetBotButtonText(bool botsEnabled)
        {
            if (botsEnabled)
            {
                _botToggleButton.sprite = ToggleButtonOn;
            }
            else
            {
                _botToggleButton.sprite = ToggleButtonOff;
            }
        }

        /// <summary>
        /// Same flow as ToggleBots, applied to the power-ups flag and its button.
        /// </summary>
        public void TogglePowerUps()
        {
            PartyModule partyModule = PartyModule.Instance;
                
            bool powerUpsEnabled;
            
            if (partyModule.InParty())
            {
                partyModule.TogglePowerUpsEnabled();
                powerUpsEnabled = partyModule.IsPowerUpsEnabled();
            }
            else
            {
                Storage.Instance.GameStateData.Settings.UsePowerUps = !Storage.Instance.GameStateData.Settings.UsePowerUps;
                powerUpsEnabled = Storage.Instance.GameStateData.Settings.UsePowerUps;
            }
            
            SetPowerUpsButtonText(powerUpsEnabled);
        }

        private void SetPowerUpsButtonText(bool powerUpsEnabled)
        {
            if (powerUpsEnabled)
            {
                _powerUpsToggleButton.sprite = ToggleButtonOn;
            }
            else
            {
                _powerUpsToggleButton.sprite = ToggleButtonOff;
            }
        }

        /// <summary>
        /// Updates the play button's mode label if that object is found. When the object or its
        /// Text is missing, nothing happens. The name is uppercased, so QuickPlay shows as
        /// QUICKPLAY.
        /// </summary>
        private void TrySetSignText(string modeName)
        {
            GameObject go = GameObject.Find("Canvas/Anchor/PlayButtonSign/PlayButton/PlayModeText");

            if (go)
            {
                Text text = go.GetComponent<Text>();
                if (text)
                {
                    text.text = modeName.ToUpper();
                }
            }
        }

        /// <summary>
        /// Shows the title of the given map on the level button. Any id without an entry in the map
        /// configuration shows RANDOM, which covers the random element's -1 unless the
        /// configuration defines that id.
        /// </summary>
        private void OnChooseNewMap(int mapId)
        {
            MapConfiguration mapConfiguration = Config.Instance.MapConfig;
                
            if (mapConfiguration.maps.ContainsKey(mapId))
            {
                MapConfiguration.MapData map = mapConfiguration.maps[mapId];
                _levelButtonText.text =  map.title;
            }
            else
            {
                _levelButtonText.text = "RANDOM";
            }
        }

        /// <summary>
        /// Re-reads the current map id from the party or from local storage and refreshes the level
        /// button label from it.
        /// </summary>
        public void OnChooseNewMap()
        {
            PartyModule partyModule = PartyModule.Instance;

            int mapId;
            
            if (partyModule.InParty())
            {
                mapId = partyModule.GetCustomGameMap();
            }
            else
            {
                mapId = Storage.Instance.GameStateData.Settings.CurrentLevel;
            }
            
            OnChooseNewMap(mapId);
        }

        /// <summary>
        /// Handles a click on a map element, and is also called while the list is built to
        /// highlight the current map. The highlight always moves from the previous element to this
        /// one; settings change only when the id differs from the current one.
        /// </summary>
        public void OnClickMapElement(GameObject element)
        {
            if (SelectedMap != null)
            {
                SelectedMap.GetComponentInChildren<Image>().sprite = BackgroundUnselected;
            }
            element.GetComponentInChildren<Image>().sprite = BackgroundSelected;
            SelectedMap = element;

            // Element names are set to the map id when built, with -1 for the random element, so
            // int.Parse recovers the id. A name that is not an integer throws FormatException.
            int selectedMap = int.Parse(SelectedMap.name);
            int oldMap = GetSelectedMap();
            
            // During PopulateMapList the current map is clicked with its own id, so this check
            // keeps that call from rewriting settings or leaving the map tab.
            if(selectedMap != oldMap)
            {
	            PartyModule partyModule = PartyModule.Instance;
                if (partyModule.InParty())
                {
                    partyModule.SetCustomGameMap(int.Parse(SelectedMap.name));
                }

                // Stored locally in both cases. OnChooseNewMap then reads back the party id or the
                // local id to update the label.
                Storage.Instance.GameStateData.Settings.CurrentLevel = int.Parse(SelectedMap.name);
                OnChooseNewMap();

                // Returns to the general tab after a different map is picked. Clicking the map
                // already chosen leaves the map tab open.
                ToggleMapView();
            }
        }

        /// <summary>
        /// True when the map has no theme (0) or its theme matches the primary or secondary theme
        /// in ThemeState. For example, with themes 2 and 5, a map with theme 5 passes and a map
        /// with theme 3 fails.
        /// </summary>
        private bool ThemeValidMap(MapConfiguration.MapData map)
        {
            return !(map.theme != 0 && map.theme != (int) Storage.Instance.ThemeState.primaryTheme 
                && map.theme != (int) Storage.Instance.ThemeState.secondaryTheme);
        }

        /// <summary>
        /// Fills the map tab with the random element first, then one element per listed map. Each
        /// element is named by its id and wired to OnClickMapElement, and the one matching the
        /// current map is highlighted as it is created.
        /// </summary>
        private void PopulateMapList()
        {
            int selectedMapId = GetSelectedMap();
            CreateRandomMapElement(selectedMapId);

            MapConfiguration mapConfiguration = Config.Instance.MapConfig;
            foreach (int mapId in mapConfiguration.maps.Keys)
            {
                // Ids of 10000 and above are never listed.
                if (mapId >= 10000) continue;
                MapConfiguration.MapData map = mapConfiguration.maps[mapId];
                // Maps whose minBuild exceeds ApplicationConfig's GetMinBuild value are left out.
                if (map.minBuild > ApplicationConfig.Instance.GetMinBuild())
                {
                    continue;
                }

                GameObject element = Instantiate(MapElementPrefab);

                Text prizeText = element.GetComponentInChildren<Text>();

                string mapTitle = string.Empty;
                if (map != null)
                {
                    mapTitle = map.title;
                }

                prizeText.text = mapTitle.ToUpper();

                // Passing false to SetParent keeps the prefab's local layout instead of its world
                // position; the scale is then forced to 1 on all axes.
                element.transform.SetParent(_mapElementList, false);
                element.transform.localScale = element.transform.localScale.SetAllVectorComponentsTo(1f);
                // OnClickMapElement parses this name back into the map id.
                element.name = mapId.ToString();

                // Thumbnails are loaded from Resources by id; for example, map 7 loads
                // Images/maps/7. When no sprite exists there, the icon gets a null sprite.
                string thumbnailPath = string.Format("Images/maps/{0}", mapId);
                Sprite mapThumbnail = Resources.Load<Sprite>(thumbnailPath);
                Transform mapIcon = element.transform.Find("MapIcon");
                if (mapIcon)
                {
                    mapIcon.GetComponent<Image>().sprite = mapThumbnail;
                }
                Button button = element.GetComponent<Button>();
                // Clears any listeners the prefab carries so a click calls only OnClickMapElement
                // with this element.
                button.onClick.RemoveAllListeners();

                button.onClick.AddListener(() =>
                {
                    OnClickMapElement(element);
                });
                
                // Highlights the current map. Because the ids are equal, OnClickMapElement changes
                // no settings.
                if (mapId == selectedMapId)
                {
                    OnClickMapElement(element);
                }
            }
        }
        
        /// <summary>
        /// Adds the random-map element, named -1, at the top of the list. It is highlighted when
        /// the current map id is -1.
        /// </summary>
        private void CreateRandomMapElement(int selectedMapId)
        {
            GameObject element = Instantiate(RandomMapElementPrefab);

            element.transform.SetParent(_mapElementList, false);
            element.transform.localScale = element.transform.localScale.SetAllVectorComponentsTo(1f);
            element.name = "-1";

            Button button = element.GetComponent<Button>();
            button.onClick.RemoveAllListeners();

            button.onClick.AddListener(() =>
            {
                OnClickMapElement(element);
            });
                
            if (selectedMapId == -1)
            {
                OnClickMapElement(element);
            }
        }
    }
}
