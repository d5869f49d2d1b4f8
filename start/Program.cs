// The start: what Unity does for the client and no more. It builds the objects the code looks up (Globals
// with its persistent components at boot; the loading screen and the config update screen each time their
// scene loads), fills the serialized fields a scene would fill, and runs the frame loop, feeding each line of
// standard input to the touch console. From there the client's own code registers, connects, reads (or
// downloads) its config and opens the main menu.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using com.syvefen.core.network.socket;
using com.syvefen.fra.ads;
using com.syvefen.fra.analytics;
using com.syvefen.fra.audio;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.globals;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.scenes;
using com.syvefen.fra.touchconsole;
using com.syvefen.fra.utils;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Logger = com.syvefen.core.log.Logger;

namespace Start
{
    public static class Program
    {
        const int FramesPerSecond = 30;

        public static int Main(string[] args)
        {
            // Setting: the entry-point host the client is pointed at (the stand-in servers' host).
            string host = args.Length > 0 ? args[0] : "127.0.0.1";
            Boot(host);

            var lines = new ConcurrentQueue<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Enqueue(line);
                }
            });
            reader.IsBackground = true;
            reader.Start();

            while (!UnityHost.QuitRequested)
            {
                UnityHost.RunFrame();
                string command;
                while (lines.TryDequeue(out command))
                {
                    if (command.Trim().Length > 0)
                    {
                        CommandHandlers.ExecuteCommand(command);
                    }
                }
                Thread.Sleep(1000 / FramesPerSecond);
            }
            return 0;
        }

        /// <summary>The first scenes' objects, as the scene files would hold them; the first frame loads them and BuildScene builds their screens.</summary>
        public static void Boot(string entryPointHost)
        {
            // No scene files exist: the console shows which scene the client asks for.
            SceneManager.sceneLoaded += (scene, mode) => Debug.Log("Scene loaded: " + scene.name + " (" + mode + ")");
            SceneManager.sceneLoaded += BuildScene;
            SceneManager.BuildIndexes["loadingassets"] = 0;
            SceneManager.BuildIndexes["mainmenu"] = 1;
            SceneManager.LoadScene("loadingassets");
            SceneManager.LoadScene("main", LoadSceneMode.Additive);

            var globals = new GameObject("Globals");
            globals.SetActive(false);
            globals.AddComponent<DoNotDestroy>();
            globals.AddComponent<DirtyHTTPSocket>();
            var socialServerModule = globals.AddComponent<SocialServerModule>();
            SetField(socialServerModule, "_overrideEntryPointAddress", true);
            SetField(socialServerModule, "_overriddenAddress", entryPointHost);
            globals.AddComponent<LoggingController>().loggers = new List<Logger>();
            globals.AddComponent<StaticCommandLoader>();
            globals.AddComponent<PartyModule>();
            globals.AddComponent<FyberHandler>();
            globals.AddComponent<AppsFlyerHandler>();
            globals.AddComponent<MusicHandler>().audioSource = globals.AddComponent<AudioSource>();
            globals.AddComponent<MobileKeyboardController>();
            globals.AddComponent<AndroidBackButton>();
            globals.AddComponent<CoolMoments>();
            globals.SetActive(true);
            // SceneController names its own object, so it sits on one of its own.
            new GameObject().AddComponent<SceneController>();
        }

        /// <summary>The screens whose scenes the client loads again (log out, the restart after a config download).</summary>
        public static void BuildScene(Scene loaded, LoadSceneMode mode)
        {
            if (loaded.name == "configupdate")
            {
                var update = new GameObject("ConfigUpdate");
                update.SetActive(false);
                var configUpdate = update.AddComponent<ConfigUpdate>();
                configUpdate.Canvas = new GameObject("Canvas", typeof(Canvas), typeof(GraphicRaycaster)).GetComponent<Canvas>();
                configUpdate.ProgressBarImage = new GameObject("ProgressBar", typeof(Image)).GetComponent<Image>();
                configUpdate.ProgressText = new GameObject("ProgressText", typeof(Text)).GetComponent<Text>();
                configUpdate.StatusText = new GameObject("StatusText", typeof(Text)).GetComponent<Text>();
                // The config files come from the stand-in servers' HTTPS port, where the client posts its secure requests.
                SetField(configUpdate, "_configUrl", SocialServer.Instance.TargetPOSTAddress);
                update.SetActive(true);
            }
            if (loaded.name != "loadingassets")
            {
                return;
            }
            var canvas = new GameObject("Canvas", typeof(Canvas), typeof(GraphicRaycaster));
            var anchor = new GameObject("Anchor");
            anchor.transform.SetParent(canvas.transform);
            var background = new GameObject("LoadingBarBackground");
            background.transform.SetParent(anchor.transform);
            var bar = new GameObject("LoadingBar", typeof(Image));
            bar.transform.SetParent(background.transform);
            var text = new GameObject("LoadingText", typeof(Text));
            text.transform.SetParent(background.transform);

            var scene = new GameObject("LoadingAssets");
            scene.SetActive(false);
            var loadingAssets = scene.AddComponent<LoadingAssets>();
            loadingAssets.Canvas = canvas.GetComponent<Canvas>();
            loadingAssets.VersionText = new GameObject("VersionText", typeof(Text)).GetComponent<Text>();
            loadingAssets.LoadingText = text.GetComponent<Text>();
            loadingAssets.DeathAnimationController = DeathAnimations();
            // The sprite table asset; its art is a blank placeholder.
            loadingAssets.SpriteMapper = ScriptableObject.CreateInstance<SpriteMapper>();
            loadingAssets.SpriteMapper.PlayerIcons = new List<Sprite> { Resources.Load<Sprite>("Images/ui/playerinfo/playericons/1") };
            scene.SetActive(true);
        }

        /// <summary>
        /// The loading screen's death animation prefab: the copy LoadingAssets makes wakes as the one instance and outlives
        /// the scene loads up to the race. No gib, blood or elimination prefabs exist, so its pools stay empty.
        /// </summary>
        public static GameObject DeathAnimations()
        {
            var deathAnimations = Resources.Load<DeathAnimationController>("DeathAnimationController");
            deathAnimations.SpinePoolSizeShared = deathAnimations.SpriteDeathPoolSize = deathAnimations.SmallDeathPoolSize = 0;
            deathAnimations.SpriteBloodParticlePoolSize = deathAnimations.AnimatorAnimationPoolSize = deathAnimations.BloodSplatPoolSize = 0;
            deathAnimations.ArenaEliminationPrefabs = new GameObject[0];
            deathAnimations._sharedTextures = new Sprite[0];
            if (!deathAnimations.GetComponent<DoNotDestroy>())
            {
                deathAnimations.gameObject.AddComponent<DoNotDestroy>();
            }
            return deathAnimations.gameObject;
        }

        static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
