/*
 * Plays layered currency-reward sounds through one lazily created hidden host object whose sound
 * state lives in static fields. LoadSoundResources fills the three static prefabs, and Load then
 * instantiates them into audio sources on first use. JuiceInit raises SoundLevel once per reward
 * animation, PlaySound(true) starts the loop layer matching that level, and PlaySound(false)
 * lowers the level. The end sound and the stopping of all loops happen only when the level reaches
 * zero. The static _allowedToPlayStart flag stops the win sound from replaying while coin or gem
 * animations are still running.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using com.syvefen.fra.ui;
using com.syvefen.fra.config;

namespace com.syvefen.fra.ui
{
    public class CurrencyJuiceSounds : MonoBehaviour
    {
        static GameObject JuiceLoopSound;
        static GameObject JuiceEndSound;
        static GameObject YouWinSound;
        AudioSource StartSound;
        AudioSource EndSound;
        List<AudioSource> SoundsLevels = new List<AudioSource>();

        static CurrencyJuiceSounds _instance;
        public int SoundLevel;

        /// <summary>
        /// Static, so it survives instance replacement; Awake, OnDestroy and a level dropping to
        /// zero set it back to true.
        /// </summary>
        static bool _allowedToPlayStart = true;

        public static void LoadSoundResources()
        {
            if (YouWinSound == null)
            {
                YouWinSound = Resources.Load("Prefab/UI/MainMenu/YouWin") as GameObject;
            }

            if (JuiceLoopSound == null)
            {
                JuiceLoopSound = Resources.Load("Prefab/UI/MainMenu/JuiceLoop") as GameObject;
            }

            if (JuiceEndSound == null)
            {
                JuiceEndSound = Resources.Load("Prefab/UI/MainMenu/JuiceEnd") as GameObject;
            }
        }

        void Awake()
        {
            _allowedToPlayStart = true;
        }
        void OnDestroy()
        {
            _allowedToPlayStart = true;
        }

        /// <summary>
        /// Does nothing if the sound is already playing or is disabled; with the argument true,
        /// later start calls are blocked until the level returns to zero.
        /// </summary>
        public static void PlayYouWinSound(bool willHaveCoinsOrGems = false)
        {
            if(!_allowedToPlayStart)
                return;

			Load();
            if (_instance && _instance.StartSound)
            {
                if(_instance.StartSound.isPlaying)
                    return;

                if(!_instance.StartSound.enabled)
                    return;

                _instance.StartSound.Play();
                if(willHaveCoinsOrGems)
                    _allowedToPlayStart = false;
            }
        }

        /// <summary>
        /// Each call adds one layer, so a second concurrent animation gets SoundLevel 2 and later
        /// plays SoundsLevels[1].
        /// </summary>
        public static void JuiceInit(Product.ECurrency type)
        {
            Load();

            if (_instance)
            {
                _instance.SoundLevel+=1;
            }

            if ( type == Product.ECurrency.COINS || type == Product.ECurrency.GEMS)
            {
                 PlayYouWinSound();
                 _allowedToPlayStart = false;
            }
        }

        /// <summary>
        /// Expects LoadSoundResources to have run first, since the prefabs it instantiates are read
        /// from the static fields.
        /// </summary>
        static void Load()
        {
            if (_instance == null)
            {
                _instance = (new GameObject()).AddComponent<CurrencyJuiceSounds>();
                _instance.name = "CurrencyJuiceSounds";
            }

            if (_instance)
            { 
                // checkItems ends false only when the list is empty, so the loop prefab is
                // instantiated while no levels are held, and every AudioSource on it becomes one
                // level.
                bool checkItems = false;
                for (int i = 0; i < _instance.SoundsLevels.Count; i++)
                {
                    if (_instance.SoundsLevels != null)
                    {
                        checkItems = true;
                    }
                    else
                    {
                        checkItems = false;
                        break;
                    }
                }
                
                if (!checkItems)
                {
                    _instance.SoundsLevels.Clear();

                    var levels = GameObject.Instantiate(JuiceLoopSound).GetComponents<AudioSource>(); 
                    _instance.SoundsLevels.AddRange(levels);
                }

                if (!_instance.EndSound)
                {
                    _instance.EndSound = GameObject.Instantiate(JuiceEndSound).GetComponent<AudioSource>();
                }
                
                if (!_instance.StartSound)
                {
                    _instance.StartSound = GameObject.Instantiate(YouWinSound).GetComponent<AudioSource>();
                }
            }
        }

        /// <summary>
        /// With b true the level is not changed here and must already have been raised by
        /// JuiceInit; with b false it drops by one.
        /// </summary>
        public static void PlaySound(bool b, bool onDestroy = false)
        {
            if (!_instance)
                return;

            if(!b)
                _instance.SoundLevel += b ? 1 : -1;
            
            if (_instance.SoundLevel < 0)
            {
                _instance.SoundLevel = 0;
                Debug.LogWarning("CurrencyJuiceSounds : SoundLevel incrrectly decremented");
                return;
            }

            // Levels are 1-based: SoundLevel 1 selects SoundsLevels[0]. At level 0 the index is
            // -1, but only the stop branch below runs then.
            int index = _instance.SoundLevel - 1;
            if (index >= _instance.SoundsLevels.Count)
            {
                Debug.LogWarning("CurrencyJuiceSounds : not enough sound levels " + index +" "+_instance.SoundsLevels.Count);
                return;
            }
                
            if (b)
            {
                if (_instance.SoundsLevels[index] && _instance.SoundsLevels[index].enabled)
                {
                    _instance.SoundsLevels[index].Play();
                }
            }
            else
            {
                // Only the last caller to finish stops every loop layer, plays the end sound and
                // re-enables the start sound.
                if (_instance.SoundLevel == 0)
                {
                    _allowedToPlayStart = true;

                    for (int i = 0; i < _instance.SoundsLevels.Count; i++)
                    {
                        if (_instance.SoundsLevels[i])
                        {
                            _instance.SoundsLevels[i].Stop();
                        }
                    }

                    if (_instance.EndSound && _instance.EndSound.enabled)
                    {
                        _instance.EndSound.Play();
                    }
                }
            }
        }
    }
}
