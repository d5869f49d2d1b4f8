/*
 * Pops the map-name label in by scaling it from 0 to 1 over half a second, shaped by
 * AnimationCurve. Start fills the text from MapName.Name and calls StartMoveIn, which starts the
 * animation only when the text is not empty. Update then counts the time down and applies the
 * scale each frame until it snaps to the target.
 */
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
    public class MapNameController : MonoBehaviour
    {
        private const float TimeToMoveIn = 0.5f;
        
        public AnimationCurve AnimationCurve;
        
        public Text Text;
        public bool MoveInStarted;

        private float _moveInTime;

        private const float StartScale = 0;
        private static readonly float TargetScale = 1;

        private void Start()
        {
            Text.text = MapName.Name;
            
            StartMoveIn();
        }

        private void Update()
        {
            if (MoveInStarted)
            {
                _moveInTime -= Time.deltaTime;

                if (_moveInTime > 0)
                {
                    // factor rises from 0 to 1 as time passes. For example, 0.2 s left gives 1 -
                    // 0.2/0.5 = 0.6, which the curve remaps before the two scales are blended.
                    float factor = 1 - _moveInTime / TimeToMoveIn;
                    float animationFactor = AnimationCurve.Evaluate(factor);
                    
                    transform.localScale = Vector3.one * (StartScale * (1-animationFactor) + TargetScale * (animationFactor));
                }
                else
                {
                    MoveInStarted = false;
                    transform.localScale = Vector3.one * TargetScale;
                }
            }
        }

        public void StartMoveIn()
        {
            if (!string.IsNullOrEmpty(Text.text))
            {
                MoveInStarted = true;

                _moveInTime = TimeToMoveIn;
                transform.localScale = Vector3.one * StartScale;
            }
        }
    }
}
