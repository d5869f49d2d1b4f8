/*
 * Scene base class that keeps the listed buttons non-interactable for DisabledButtonsTime seconds
 * after the scene wakes, then re-enables them from Update once the countdown runs out. Awake also
 * passes the negated delay to ScrollElement's UPBUTTONS special trigger.
 */
using System.Collections.Generic;
using com.syvefen.core.log;
using com.syvefen.fra.ads;
using com.syvefen.fra.analytics;
using com.syvefen.fra.model;
using com.syvefen.core.network.json;
using com.syvefen.fra.network.message;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;
using NotificationManager = com.syvefen.fra.utils.NotificationManager;
using Product = com.syvefen.fra.config.Product;
using Random = UnityEngine.Random;
using Response = com.syvefen.core.network.json.Response;
using Button = UnityEngine.UI.Button;

namespace com.syvefen.fra.scenes
{
    public class UpBase : BaseScene
    {
        private float _timer = 0;
        public List<Button> DisabledButtons = new List<Button>();
        public float DisabledButtonsTime = 1f;

        protected override void Awake() {
            ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.UPBUTTONS, - DisabledButtonsTime);
            EnableButtons(false);
            _timer = DisabledButtonsTime;
            base.Awake();
        }
        
        private void EnableButtons(bool active) {
            for (int i = 0; i < DisabledButtons.Count; i++) {
                DisabledButtons[i].interactable = active;
            }
        }
        
        protected override void Start()
        {
            base.Start();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Public and virtual so derived scenes can extend it; an override must call this one or
        /// the buttons stay disabled.
        /// </summary>
        public virtual void Update() {
            if (_timer > 0) {
                _timer -= Time.deltaTime;
                // Buttons are re-enabled only on the frame the timer crosses zero. After that,
                // _timer stays at or below zero and Update does nothing.
                if (_timer <= 0) {
                    EnableButtons(true);
                }
            }
        }
    }
}
