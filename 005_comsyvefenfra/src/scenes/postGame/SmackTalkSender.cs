/*
 * A button for one smack-talk choice. At Start it writes the choice's label and finds the scene's
 * post-game controller. When pressed, it sends the choice through that controller and then unloads
 * the scene it lives in. Its static helpers tell text ids from emotes and give each text id's
 * label.
 */
using System;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.utils;
using UnityEngine;
using Random = System.Random;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes.postGame
{
    [ExecuteInEditMode]
    public class SmackTalkSender : MonoBehaviour
    {
        public SmacktalkIds SmackTalkID;
        public Text Text;
        private PostGameBase _base;

        /// <summary>
        /// Ids whose integer value is below 4 count as text. The bubble shows these as a label
        /// instead of a Spine emote.
        /// </summary>
        public static bool IsTextSmacktalk(SmacktalkIds id)
        {
            if ((int)id < 4)
            {
                return true;
            }

            return false;
        }

        public static string GetTextString(SmacktalkIds id)
        {
            switch (id)
            {
                case SmacktalkIds.AddMe:
                    return "ADD ME.. IF YOU DARE!";
                case SmacktalkIds.WellPlayed:
                    return "WELL PLAYED";
                case SmacktalkIds.GG:
                    return "GOOD GAME";
                case SmacktalkIds.Wow:
                    return "WOW!";
                default:
                    // Emote ids and any unlisted id get an empty label.
                    return String.Empty;
            }
        }

        void Start()
        {
            if (Text != null)
            {
                Text.text = GetTextString(SmackTalkID);
            }

            // Because of ExecuteInEditMode, Start also runs in the editor, so the label updates
            // there. _base may then be null, and sending then only unloads the scene.
            _base = FindObjectOfType<PostGameBase>();
        }

        public void SendSmackTalkMessage()
        {
            if (_base != null)
            {
                _base.SendSmacktalk(SmackTalkID);
            }

            // The scene's name must match a LoadableScene member, ignoring case, or Enum.Parse
            // throws and the scene is not unloaded.
            var res = (ChangeScene.LoadableScene) Enum.Parse(typeof(ChangeScene.LoadableScene), gameObject.scene.name, true);
            ChangeScene.UnloadScene(res);
        }
    }
}
