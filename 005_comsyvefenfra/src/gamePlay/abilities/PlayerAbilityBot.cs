/*
 * Base for bot abilities: Awake randomizes the jump timer between 0.1 and 2 seconds.
 */
using UnityEngine;
using System;
using com.syvefen.fra.scenes;
using com.syvefen.fra.model;
using com.syvefen.fra.gamePlay.ai;
using com.syvefen.fra.utils;
using com.syvefen.fra.gamePlay.objects;

namespace com.syvefen.fra.gamePlay.abilities {
    public class PlayerAbilityBot : PlayerAbility
    {		
		protected float _jumpTimer = 1.0f;

		protected override void Awake() {
			_jumpTimer = UnityEngine.Random.Range(.1f, 2.0f);
		}

		protected override void Start() {
			
		}

		protected virtual void UpdateAI() {
		}

		protected override void Update() {
			// Runs only UpdateAI, without base.Update, so buff tracking is skipped.
			UpdateAI();
		}

    }
}
