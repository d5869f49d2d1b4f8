// The start: what Unity does for the client and no more. It builds the objects of the first scenes that
// the code looks up (Globals with its persistent components, the loading screen), fills the serialized
// fields a scene would fill, and runs the frame loop, feeding each line of standard input to the touch
// console. From there the client's own code registers, connects, reads its config and opens the main menu.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using com.syvefen.core.network.socket;
using com.syvefen.fra.ads;
using com.syvefen.fra.analytics;
using com.syvefen.fra.audio;
using com.syvefen.fra.globals;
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

        /// <summary>The first scenes' objects, as the scene files would hold them.</summary>
        public static void Boot(string entryPointHost)
        {
            // No scene files exist: the console shows which scene the client asks for.
            SceneManager.sceneLoaded += (scene, mode) => Debug.Log("Scene loaded: " + scene.name + " (" + mode + ")");
            SceneManager.BuildIndexes["loadingassets"] = 0;
            SceneManager.BuildIndexes["mainmenu"] = 1;
            SceneManager.LoadScene("loadingassets");
            SceneManager.LoadScene("main", LoadSceneMode.Additive);
            UnityHost.RunFrame();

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
            globals.SetActive(true);
            // SceneController names its own object, so it sits on one of its own.
            new GameObject().AddComponent<SceneController>();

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
            loadingAssets.DeathAnimationController = new GameObject("DeathAnimationController");
            // The sprite table asset; its art is a blank placeholder.
            loadingAssets.SpriteMapper = ScriptableObject.CreateInstance<SpriteMapper>();
            loadingAssets.SpriteMapper.PlayerIcons = new List<Sprite> { Resources.Load<Sprite>("Images/ui/playerinfo/playericons/1") };
            scene.SetActive(true);
        }

        static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
