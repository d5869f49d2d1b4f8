/*
 * Shows a level title on entering a scene. Start copies the static LevelNameText into the
 * LevelName label once, so the text must be set before this component starts, and later changes
 * don't appear.
 */
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
    public class InGameLevelName : MonoBehaviour
    {
        public string MapName = string.Empty;
        public Text LevelName;
        public static string LevelNameText = string.Empty;

        public void Awake()
        {

        }

        public void Start()
        {
            if (LevelName)
            {
                LevelName.text = LevelNameText;
            }
        }

        public void Update()
        {

        }
    }
}
