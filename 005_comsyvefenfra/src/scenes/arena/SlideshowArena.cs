/*
 * Pages through a list of arena images with matching texts and a position marker, then sends a
 * request to pay for an arena run. Next and Previous move the index and swap which navigation
 * buttons are visible. The server reply in SuccessCallback unloads the slideshow and moves on to
 * arena matchmaking.
 */
using System.Collections.Generic;
using com.syvefen.core.network.json;
using com.syvefen.fra.analytics;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.message.arena;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes.arena
{
    public class SlideshowArena : BaseScene
    {
        [Header("Arena images")]
        public List<Sprite> ArenaImages;
        public List<string> ArenaTexts;
        public List<GameObject> ArenaIndicator = new List<GameObject>();
        public GameObject ArenaActiveIndicator;
        [Header("References")]
        public Image ArenaImage;
        public Text ArenaText;
        public GameObject ButtonStart;
        public GameObject ButtonNext;
        public GameObject ButtonPrevoius;

        private int _indexActive;
        private int _maxIndex;
        private bool _startedBuy;

        protected override void Start()
        {
            base.Start();
            // Index of the last page. ArenaTexts and ArenaIndicator need at least as many entries
            // as ArenaImages, or SetImageAndText throws.
            _maxIndex = ArenaImages.Count - 1; 
            SetImageAndText(_indexActive);
        }

        public void NextButton()
        {

            // There is no bounds check here. The index stays in range only because Next is hidden
            // on the last page and Previous on the first.
            _indexActive ++;
            // Example with four images: reaching index 3 replaces Next with Start, and moving from
            // 0 to 1 shows Previous.
            if (_indexActive == _maxIndex)
            {
                ButtonNext.SetActive(false);
                ButtonStart.SetActive(true);
            }
            else if (_indexActive == 1)
            {
                ButtonPrevoius.SetActive(true);
            }
            SetImageAndText(_indexActive);
        }

        private void SetImageAndText(int index)
        {
            ArenaImage.sprite = ArenaImages[index];
            ArenaText.text = ArenaTexts[index];
            ArenaActiveIndicator.transform.position = ArenaIndicator[index].transform.position;
        }

        public void PreviousButton()
        {
            _indexActive--;
            // Leaving the last page brings Next back and hides Start; returning to index 0 hides
            // Previous.
            if (_indexActive == _maxIndex - 1)
            {
                ButtonNext.SetActive(true);
                ButtonStart.SetActive(false);
            }
            else if (_indexActive == 0)
            {
                ButtonPrevoius.SetActive(false);
            }
            SetImageAndText(_indexActive);
        }

        public void StartArenaButton()
        {
            // Blocks repeat requests until a response clears the flag.
            if (_startedBuy) return;

            _startedBuy = true;
            SocialServer.Instance.SendRequest(new PayForArenaRunRequest(true));
        }

        public override void SuccessCallback(Response response)
        {
            if (response is PayForArenaRunResponse)
            {
                FraAnalytics.ArenaRunPurchased();

                var mainMenu = FindObjectOfType<MainMenu>();
                if (mainMenu)
                {
                    mainMenu.UpdateBothPlayButtons();
                }

                _startedBuy = false;
                // The scene is unloaded directly by its known name before matchmaking starts.
                ChangeScene.UnloadScene(ChangeScene.LoadableScene.SlideshowArena);
                SocialServer.Instance.SendRequest(GetGameServerRequest.RequestArenaGame());
                ChangeScene.LoadScene(ChangeScene.LoadableScene.findingArena);
            }
        }

        public override void ErrorCallback(Response response)
        {
            // Only the flag is cleared, so the player can press Start again; no message is shown
            // and the base handler is not called.
            if (response is PayForArenaRunResponse)
            {
                _startedBuy = false;
            }
        }

    }
}
