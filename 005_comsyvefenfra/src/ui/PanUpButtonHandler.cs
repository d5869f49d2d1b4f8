/*
 * Drives a back control. While it exists, it sends the FINDINGGAME special to ScrollElement every
 * frame and resets it to 0 when destroyed. A click first sends a CANCEL pregame state to the party
 * server if in a party. GoBack then unloads ArenaEnter and this object's own scene, destroys any
 * GameServerModule and lets an OnboardingSceneModifier recheck its overlay.
 */
namespace com.syvefen.fra.ui
{
	using UnityEngine;
	using System;
	using com.syvefen.fra.network.gameserver;
	using com.syvefen.fra.network.partyserver;
	using com.syvefen.fra.scenes;
	using com.syvefen.fra.utils;

	public class PanUpButtonHandler : MonoBehaviour
	{
		public Animator anim;

		private void Start()
		{
			anim.Play("CloudsSearch", 0, -0.5f);
		}

		private void Update()
		{
			ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.FINDINGGAME, -999999f);
		}

		private void OnDestroy()
		{
			ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.FINDINGGAME, 0f);
		}

		public void OnClick()
		{
			if (PartyModule.Instance.InParty())
			{
				var msg = new PartyServerMessage
				{
					type = com.syvefen.fra.network.partyserver.MessageType.SET_PREGAME_STATE,
					setPregameStateMessage = new SetPregameStateMessage
					{
						pregameState = SetPregameStateMessage.PregameState.CANCEL
					}
				};

				PartyModule.Instance.Send(msg);
			}

			GoBack();
		}

		public void GoBack()
		{
			ChangeScene.UnloadScene(ChangeScene.LoadableScene.ArenaEnter);
			// The scene name must match a LoadableScene member, ignoring case, or Enum.Parse
			// throws.
			ChangeScene.LoadableScene currentScene = (ChangeScene.LoadableScene)Enum.Parse(typeof(ChangeScene.LoadableScene), gameObject.scene.name, true);
			ChangeScene.UnloadScene(currentScene);

			GameServerModule gsm = FindObjectOfType(typeof(GameServerModule)) as GameServerModule;
			if (gsm)
			{
				Destroy(gsm.gameObject);
			}

			OnboardingSceneModifier modifier = FindObjectOfType(typeof(OnboardingSceneModifier)) as OnboardingSceneModifier;
			if (modifier)
			{
				modifier.CheckIfShouldShowOverlay();
			}
		}
	}
}
