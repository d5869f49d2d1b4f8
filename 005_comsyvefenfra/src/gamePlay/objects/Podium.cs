/*
 * Works out where players stand on the podium and passes chest commands on to the PostGameChest.
 * In Start, Arena and TwoVersusTwo modes spawn their podium prefab under this object, record each
 * of its children's positions, and hide this object's own sprite and collider. Other modes use
 * this object's own children, skipping the chest. GetPodiumPosition returns one of these places by
 * index.
 */
using System.Collections.Generic;
using com.syvefen.fra.model;
using Spine.Unity;
using UnityEngine;
using com.syvefen.fra;

namespace com.syvefen.fra.gamePlay.objects
{
    public class Podium : MonoBehaviour
    {
        public PostGameChest Chest;
        public GameObject ArenaPodium;
        public GameObject TwoVsTwoPodium;

        public void Activate()
        {
            if (Chest)
            {
                Chest.Activate();
            }
        }

        public void OpenChest()
        {
            if (Chest)
            {
                Chest.Open();
            }
        }

        /// <summary>
        /// World positions captured once in Start. They don't follow the podium if it moves later.
        /// </summary>
        private List<Vector3> _places = new List<Vector3>();

        private bool IsChest(Transform t)
        {
            if (Chest && t == Chest.transform)
            {
                return true;
            }
            return false;
        }

        public void Start()
        {
            if (GameController.GameMode == GameMode.Arena )
            {
                if (ArenaPodium)
                {
                    // The prefab field is replaced by the spawned copy, which is parented here and
                    // moved to this position. Each child of the copy becomes one place, in child
                    // order.
                    ArenaPodium = Instantiate(ArenaPodium);
                    ArenaPodium.transform.SetParent(transform, true);

                    ArenaPodium.transform.position = transform.position;
                    var tf = ArenaPodium.transform;
                    for (int index = 0; index < tf.childCount; index++)
                    {
                        Transform points = tf.GetChild(index);
                        _places.Add(points.position);
                    }
                    (gameObject.GetComponent<SpriteRenderer>()).enabled = false;
                    (gameObject.GetComponent<PolygonCollider2D>()).enabled = false;
                }
            }
            else if (GameController.GameMode == GameMode.TwoVersusTwo)
            {
                if (TwoVsTwoPodium)
                {
                    TwoVsTwoPodium = Instantiate(TwoVsTwoPodium);
                    TwoVsTwoPodium.name = "2v2Podium";
                    TwoVsTwoPodium.transform.SetParent(transform, true);

                    TwoVsTwoPodium.transform.position = transform.position;
                    var tf = TwoVsTwoPodium.transform;
                    for (int index = 0; index < tf.childCount; index++)
                    {
                        Transform points = tf.GetChild(index);
                        _places.Add(points.position);
                    }
                    (gameObject.GetComponent<SpriteRenderer>()).enabled = false;
                    (gameObject.GetComponent<PolygonCollider2D>()).enabled = false;
                }
            }
            else
            {
                // In other modes, this object's own children are the places, excluding the chest.
                var tf = transform;
                for (int index = 0; index < tf.childCount; index++)
                {
                    Transform points = tf.GetChild(index);
                    if (!IsChest(points))
                    {
                        _places.Add(points.position);
                    }
                }
            }

        }

        public Vector3 GetPodiumPosition(int position)
        {
            // Out-of-range indices clamp to the first or last place; for example, 5 with three
            // places gives the third. With no places, the index becomes -1 and the list access
            // throws.
            return _places[Mathf.Clamp(position,0, _places.Count - 1)];
        }
    }
}
