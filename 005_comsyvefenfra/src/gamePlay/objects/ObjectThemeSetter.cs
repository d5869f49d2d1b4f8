/*
 * Runs in edit mode as well as play mode. It finds the MapTheme-tagged object in the same scene
 * and applies its theme to the listed Spine attachments and sprites. UpdateAssets runs when the
 * component is enabled and after inspector edits. It calls FindTheme first and stops if no theme
 * is known. It then builds names from the lowercased theme, or from a per-entry override, to pick
 * a Spine attachment or to load sprites from Resources.
 */
using System;
using com.syvefen.core.log;
using com.syvefen.fra.map;
using Spine.Unity
;using UnityEngine;

namespace com.syvefen.fra.gamePlay.objects
{
    [ExecuteInEditMode]
    public class ObjectThemeSetter : MonoBehaviour
    {
        // Spine
        [System.Serializable]
        public struct SpineObjects
        {
            public SkeletonAnimation SkeletonAnimation;
            /// <summary>
            /// The attachment set on Slot is AttachmentPrefix plus the lowercased theme or
            /// ThemeOverride. For example, prefix "rock_" with override "Snow" gives "rock_snow".
            /// </summary>
            public string Slot;
            public string AttachmentPrefix;
            public string ThemeOverride;
        }

        // Sprite
        [System.Serializable]
        public struct SpriteObjects
        {
            public SpriteRenderer SpriteRenderer;
            /// <summary>
            /// The Resources path is PrePath plus the lowercased theme or override plus PostPath,
            /// and SpriteName picks the sprite from that path.
            /// </summary>
            public string PrePath;
            public string PostPath;
            public string SpriteName;
            public string ThemeOverride;
        }

        public SpineObjects[] SkeletonAnimations;
        public SpriteObjects[] SpriteRenderers;

        /// <summary>
        /// FindTheme overwrites this only when it finds a match, so an earlier theme stays if a
        /// later search finds nothing.
        /// </summary>
        private Theme theme = Theme.None;

        void OnEnable()
        {
            UpdateAssets();
        }

        void OnValidate()
        {
            // Reacts only to inspector edits, and only while the object is active in the
            // hierarchy.
            if (GUI.changed && gameObject.activeInHierarchy)
            {
                UpdateAssets();
            }
        }

        void FindTheme()
        {
            GameObject[] go = GameObject.FindGameObjectsWithTag("MapTheme");
            for (int index = 0; index < go.Length; index++)
            {
                var mapTheme = go[index].GetComponent<MapTheme>();
                // Only MapTheme objects in this object's own scene count. When there are several,
                // the last one found wins.
                if (mapTheme.gameObject.scene == gameObject.scene)
                {
                    theme = mapTheme.theme;
                }
            }

            if (theme == Theme.None)
            {
                Loggers.System.Error(
                    "Could not find theme for object {0} in scene |{1}|. Object not placed in a scene with a MapTheme Object or MapTheme Object is missing MapTheme tag.",
                    gameObject.ToString(),
                    gameObject.scene.name
                );
            }
        }

        public void UpdateAssets()
        {
            FindTheme();

            if (theme == Theme.None)
            {
                return;
            }

            for (int index = 0; index < SkeletonAnimations.Length; index++)
            {
                SpineObjects skeboj = SkeletonAnimations[index];
                // skeboj is a copy of the struct, so this replacement affects only the local value
                // used below.
                if (skeboj.AttachmentPrefix == null)
                {
                    skeboj.AttachmentPrefix = string.Empty;
                }
                // Any exception while setting the attachment is logged as a warning, so the
                // remaining entries still update.
                try
                {
                    string slotFind = theme.ToString();
                    if (!string.IsNullOrEmpty(skeboj.ThemeOverride))
                    {
                        slotFind = skeboj.ThemeOverride;
                    }
                    skeboj.SkeletonAnimation.Skeleton.SetAttachment(skeboj.Slot, skeboj.AttachmentPrefix + slotFind.ToLower());
                }
                catch (Exception)
                {
                    Debug.LogWarning("Could not change theme for " + skeboj.SkeletonAnimation + " in scene " + gameObject.scene.name);
                }
            }

            for (int index = 0; index < SpriteRenderers.Length; index++)
            {
                SpriteObjects inst = SpriteRenderers[index];
                string slotFind = theme.ToString();
                if (!string.IsNullOrEmpty(inst.ThemeOverride))
                {
                    slotFind = inst.ThemeOverride;
                }
                // Loads every sprite at the path and assigns the one whose name matches. Nothing
                // changes when no name matches or the renderer is unset.
                Sprite[] sprites = Resources.LoadAll<Sprite>(inst.PrePath + slotFind.ToLower() + inst.PostPath);
                for (int i = 0; i < sprites.Length; i++)
                {
                    if (sprites[i].name == inst.SpriteName && inst.SpriteRenderer != null)
                    {
                        inst.SpriteRenderer.sprite = sprites[i];
                    }
                }
            }
        }
    }
}
