/*
 * Shows the current map title, held in static state, on an optional UI Text and on an optional
 * TextMesh placed at the main camera's position. LoadMap parses the scene name as a numeric id,
 * looks it up in the map configuration and sets Name, which raises the shared _moveWithCamera
 * flag. Update consumes that flag once per frame, counts down the timer and calls UpdateText.
 * UpdateText writes the title and recomputes the flag, so the text keeps following the camera
 * until the game has started and the timer has run out.
 */
using UnityEngine.UI;
using com.syvefen.fra.audio;
using com.syvefen.fra.gamePlay;
using UnityEngine;

namespace com.syvefen.fra.utils
{
    public class MapName : MonoBehaviour
    {
        public static bool _moveWithCamera;
        public static com.syvefen.fra.config.MapConfiguration.MapData Data;
        public Text CanvasMap;
        public TextMesh MapTextMesh;

        private float _moveWithCameraTimer = 1.0f;
        public Vector3 MapTextMeshOffset = Vector3.zero;

        public static string _name = "MAP NOT EXPORTED";
        /// <summary>
        /// The setter raises the static flag, so every MapName instance refreshes its text on its
        /// next Update.
        /// </summary>
        public static string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                _moveWithCamera = true;
            }
        }

        /// <summary>
        /// A non-numeric scene only logs, and an id missing from maps is ignored; in both cases
        /// Name keeps its previous value. For example, scene "3" with an entry for 3 sets Name to
        /// that entry's title.
        /// </summary>
        public static void LoadMap(string scene)
        {
            int id;
            if (int.TryParse(scene, out id))
            {
                var config = com.syvefen.fra.config.Config.Instance.MapConfig;
                com.syvefen.fra.config.MapConfiguration.MapData data;
                if (config.maps.TryGetValue(id, out data))
                {
                    Name = data.title;
                }
            }
            else
            {
                Debug.Log("could not int parse scene name as int: " + scene);
            }
        }

        public static void LoadArena(string scene)
        {
            LoadMap(scene);
        }

        public static void LoadModule(string scene)
        {
        }

        public void Awake()
        {
        }

        void OnDestroy()
        {
        }

        public void Start()
        {
            UpdateText();
        }

        void UpdateText()
        {
            if (CanvasMap)
            {
                CanvasMap.text = Name;
                CoolMoments.Get().PodiumMapName = Name;
            }

            // A finished player returns before the flag is recomputed, so the flag stays false
            // after Update cleared it and the text stops following the camera.
            if (GameController.MainPlayer != null && GameController.MainPlayer.IsFinished)
            {
                return;
            }

            // The flag stays true while there is no main player, the game has not started, or the
            // timer is still positive, so UpdateText repeats every frame until all three
            // conditions no longer hold.
            _moveWithCamera = !GameController.MainPlayer || !GameController.MainPlayer.GameStarted || _moveWithCameraTimer > 0;
            if (MapTextMesh && Camera.main)
            {
                var cameraPos = Camera.main.transform.position;
                cameraPos += MapTextMeshOffset;
                // z is forced to 1 whatever the offset's z is.
                cameraPos.z = 1;
                MapTextMesh.transform.position = cameraPos;
                MapTextMesh.text = Name;
            }
        }

        public void Update()
        {
            if (_moveWithCamera)
            {
                // The timer only decreases on frames where the flag is set.
                _moveWithCameraTimer -= Time.deltaTime;
                _moveWithCamera = false;
                UpdateText();
            }
        }
    }
}
