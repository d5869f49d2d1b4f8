/*
 * Pushes objects inside a trigger box along this object's up axis, and tells objects that have
 * swimming enabled when they enter or leave. OnTriggerStay2D adds Force scaled by the object's
 * EffectMultiplier. Once an object's ActedOnThisUpdate flag is set, other areas skip it, so
 * overlapping areas don't add their force twice.
 */
namespace com.syvefen.fra.gamePlay.objects {
  using UnityEngine;
  using com.syvefen.core.log;

  public class SwimmingArea : MonoBehaviour {

    public float Force;

    [Header("Change as needed")]
    public Vector2 Size;

    public BoxCollider2D _hitBox;

    private void Awake() {
        if (!this._hitBox) {
            this._hitBox = GetComponent<BoxCollider2D>();
        }
    }

    private void OnValidate() {
    }

    /// <summary>
    /// Resizes the collider to Size and raises its offset by half the height, so the bottom edge of
    /// the box sits at the pivot. For example, Size (4,2) gives an offset of (0,1).
    /// </summary>
    private void OnDrawGizmos() {
      this._hitBox.size = Size;
      this._hitBox.offset = new Vector2(0.0f, this._hitBox.size.y / 2.0f);
    }

    private void OnTriggerEnter2D(Collider2D c) {
      var lmco = c.gameObject.GetComponent<LevelMechanicControlObject>();
      if (lmco && lmco.Swimming.Enabled) {
        lmco.EnterWaterArea();
        Loggers.Game.Info("Incremented in swimming: {0} - collider {1}", lmco.Swimming.InArea, c.name);
      }
    }

    private void OnTriggerExit2D(Collider2D c) {
      var lmco = c.gameObject.GetComponent<LevelMechanicControlObject>();
      if (lmco && lmco.Swimming.Enabled) {
        lmco.ExitWaterArea();
        Loggers.Game.Info("Decremented in swimming: {0}  - collider {1}", lmco.Swimming.InArea, c.name);
      }
    }

    private void OnTriggerStay2D(Collider2D c) {
      var body = c.attachedRigidbody;
      var lmco = c.gameObject.GetComponent<LevelMechanicControlObject>();
      if (body && lmco && lmco.Swimming.Enabled) {
        // don't apply more than once
        if (lmco.Swimming.ActedOnThisUpdate) {
          return;
        }
        lmco.Swimming.ActedOnThisUpdate = true;

        float force = this.Force * lmco.Swimming.EffectMultiplier;
        body.AddForce(this.transform.up * force, ForceMode2D.Force);
      }
    }
  }
}
