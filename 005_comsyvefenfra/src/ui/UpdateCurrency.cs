/*
 * Keeps currency labels in step with the player account and plays highlight effects on them. Every
 * live instance sits in a static list, so ForceUpdate and ForceGlow reach all labels of one
 * currency. ForceUpdate schedules a text refresh for the next frame and raises the canvas for a
 * while. ForceGlow starts a one-second fade from GlowColor with a scale pulse. Update applies the
 * refresh, then runs glow, layer and size in that order.
 */
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
    public class UpdateCurrency : MonoBehaviour
    {

        private static List<UpdateCurrency> Updators = new List<UpdateCurrency>();

        public Product.ECurrency Currency;
        public Text Text;

        public Color GlowColor = Color.red;
        public float CurrencyScaling = 1.0f;
        private const float GLOW_DURATION = 1.0f;
        private Color _originalColor;
        public Canvas Canvas;
        private float _glowTimer;

        private float _layerTimer;

        /// <summary>
        /// Starts true so the first frame fills in the text.
        /// </summary>
        public bool _update = true;

        public void Awake()
        {
            Updators.Add(this);
            // Text must be assigned by Awake, since its starting color is captured here as the end
            // point of the glow fade.
            _originalColor = Text.color;
        }

        private void OnDestroy()
        {
            Updators.Remove(this);
        }

        public static void ForceUpdate(Product.ECurrency currency, float timeToShow)
        {
            for (int i = 0; i < Updators.Count; i++)
            {
                if (Updators[i].Currency == currency)
                    Updators[i].UpdateMe(timeToShow);
            }
        }

        public static void ForceGlow(Product.ECurrency currency)
        {
            for (int i = 0; i < Updators.Count; i++)
            {
                if (Updators[i].Currency == currency)
                    Updators[i].GlowMe();
            }
        }

        /// <summary>
        /// A zero or negative timeToShow leaves the canvas at order 101, because UpdateLayer only
        /// counts positive timers down.
        /// </summary>
        public void UpdateMe(float timeToShow)
        {
            _update = true;
            _layerTimer = timeToShow;

            Canvas.sortingLayerName = "UIOverlay";
            Canvas.sortingOrder = 101;
        }

        public void GlowMe()
        {
            _glowTimer = GLOW_DURATION;
        }

        private void UpdateText()
        {
            if (Text)
            {
                switch (Currency)
                {
                    case Product.ECurrency.COINS: Text.text = Storage.Instance.PlayerAccount.SoftCurrency.ToString(); break;
                    case Product.ECurrency.GEMS: Text.text = Storage.Instance.PlayerAccount.HardCurrency.ToString(); break;
                    // Any other currency keeps its current text and only logs a warning.
                    default: Debug.LogWarning("unhandled currency "); break;
                }
            }
        }

        // Use this for initialization
        public void Start()
        {

        }

        // Update is called once per frame
        public void Update()
        {
            if (_update)
            {
                UpdateText();
                _update = false;
            }

            UpdateGlow();
            UpdateLayer();
            UpdateSize();
        }

        private void UpdateSize()
        {
            if (_glowTimer <= 0.0f)
            {
                Text.transform.localScale = Vector3.one;
                return;
            }
            // Example: with CurrencyScaling 1 and 0.5 s of glow left, the scale is 1.5, and it
            // shrinks back to 1 as the glow ends.
            Vector3 finalSize = (Vector3.one + Vector3.one * _glowTimer * CurrencyScaling);
            Text.transform.localScale = finalSize;
        }

        private void UpdateLayer()
        {
            if (_layerTimer > 0.0f)
            {
                _layerTimer -= Time.deltaTime;
                if (_layerTimer <= 0.0f)
                {
                    _layerTimer = 0.0f;
                    // Drops to order 99 on this object's Canvas component once the show time has
                    // run out.
                    GetComponent<Canvas>().sortingLayerName = "UIOverlay";
                    GetComponent<Canvas>().sortingOrder = 99;
                }
            }
        }

        private void UpdateGlow()
        {
            if (_glowTimer <= 0.0f)
                return;

            _glowTimer -= Time.deltaTime;
            // Runs before UpdateSize in Update, so both use the decremented timer. With 0.25 s
            // left, the color is 75% of the way back to the original. Color.Lerp clamps t, so an
            // overshoot past zero lands exactly on the original color.
            Text.color = Color.Lerp(GlowColor, _originalColor, 1.0f - _glowTimer / GLOW_DURATION);
        }
    }
}
