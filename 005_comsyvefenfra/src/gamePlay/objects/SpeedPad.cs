namespace com.syvefen.fra.gamePlay.objects {
  using UnityEngine;

  /**
   * <summary>
   *   Game Object that boosts a player horizontally
   * </summary>
   */
  public class SpeedPad : Pad {

    /** Whether or not the direction of velocity follows the pad's rotation */
    public bool UsePadRotation = false;

    /** Whether or not to add the bonus or to set velocity directly */
    public bool SetAbsoluteSpeed = false;

    /** Horizontal speed change */
    public float SpeedBoost = 10.0f;

    #region unity

    public override void Awake() {
      base.Awake();
    }

    // Use this for initialization
    public override void Start() {
      base.Start();
    }

    // Update is called once per frame
    public override void Update () {
      base.Update();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Any object without a LevelMechanicControlObject gets no speed change, but the base pad
    /// handling below still runs for it.
    /// </summary>
    protected override void OnTouch(GameObject go, Rigidbody2D body, Vector2 normal) {
      // check if player
      Player p = go.GetComponent<Player>();

      // check if any controllable object
      var co = go.GetComponent<LevelMechanicControlObject>();

      if (co) {
        // apply to right vector up to allow movement on wall pads
        float boost = this.SpeedBoost;
        Vector2 velocityChange = Vector2.right * boost;

        // check if we should use the side of the pad
        if (this.UsePadRotation) {
          // The pad's local right axis replaces world right, so a pad rotated 90 degrees pushes
          // straight up with the full boost.
          velocityChange = this.transform.right * boost;
        }

        // check if we have a player script: use that way
        if (p) {
          Vector2 vel = p.Velocity;
          // set or add depending on the case
          if (this.SetAbsoluteSpeed) {
            // Absolute mode discards the current velocity, vertical part included, so a player
            // moving (3, -5) onto a pad boosting 10 leaves at (10, 0).
            vel = velocityChange;
          } else {
            vel += velocityChange;
          }
          // apply speed change to player obj
          p.Velocity = vel;
          p.OnEnterSpeedPad();
        } else {
          Vector2 vel = body.velocity;
          // set or add depending on the case
          if (this.SetAbsoluteSpeed) {
            vel = velocityChange;
          } else {
            vel += velocityChange;
          }
          // apply speed change to ball
          body.velocity = vel;
        }
      }

      base.OnTouch(go, body, normal);
    }

    #endregion
  }
}
