/*
 * Sets where objects start in a level. The most recently awakened instance publishes itself and
 * its own position through static fields. GetStartLocation hands out positions from Locations, or
 * this object's own position when that list is empty. On wake, every child sprite is hidden except
 * the one named startline.
 */
namespace com.syvefen.fra.gamePlay.objects {
  using UnityEngine;
  using System.Collections.Generic;

  [ExecuteInEditMode]
  public class StartLocation : MonoBehaviour {

    public static StartLocation Instance = null;
    public static Vector3 Position = new Vector3();

    public List<Transform> Locations = new List<Transform>();

    private int _index;

    public void Awake() {
      Position = transform.position;

      Instance = this;
      this._index = 0;
      this.EnableSprites(false);
    }

    void OnDestroy()
    {
      Instance = null;
    }

    // Use this for initialization
    public void Start () {
    }

    /// <summary>
    /// With the default -1, each call returns the next entry and advances the counter, so with 3
    /// locations successive calls give entries 0, 1, 2, 0. Any other index wraps by modulo: 4 with
    /// 3 entries gives entry 1, and the counter is left alone.
    /// </summary>
    public Vector3 GetStartLocation(int i = -1) {
      if (this.Locations.Count == 0)
      {
        return this.transform.position;
      }
      Vector3 ret = Vector3.zero;
      if (i == -1)
      {
        ret = this.Locations[this._index % Locations.Count].position;
        this._index++;
        return ret;
      }
      ret = this.Locations[i % Locations.Count].position;
      return ret;
    }

    private void EnableSprites(bool b) {
      var sprites = this.GetComponentsInChildren<SpriteRenderer>();
      for (int i = 0; i < sprites.Length; i++)
      {
        if (sprites[i].gameObject.name == "startline")
        {
          // skip the actual start line
          continue;
        }
        sprites[i].enabled = b;
      }
    }

    // Update is called once per frame
    public void Update () {
    }

    void UpdateEditor() {
      float distance = 100.0f;

      Debug.DrawLine(transform.position + Vector3.up * distance, transform.position - Vector3.up * distance, Color.white);
      for (int i = 0; i < this.Locations.Count; i++)
      {
        if (transform != null)
        {
          Debug.DrawLine(transform.position, Locations[i].position, Color.white);
        }
      }
    }
  }
}
