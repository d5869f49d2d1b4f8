/*
 * Keeps the attached object alive across scene loads by marking it in Awake.
 */
namespace com.syvefen.fra.globals {
  using UnityEngine;

  public class DoNotDestroy : MonoBehaviour {
    void Awake() {
      DontDestroyOnLoad(this.gameObject);
    }
  }
}
