/*
 * Moves a cloud sprite between a start point outside the viewport and a target viewport point,
 * converting both to world space through Camera.main on every call. Appear sets both points; the
 * caller then drives UpdateAppear, UpdateIdle and UpdateDisappear with a 0 to 1 percentage.
 */
using UnityEngine;

namespace com.syvefen.fra.powerups.animation
{
    public class Cloud : MonoBehaviour
    {
        public Vector2 TargetViewportPosition;
        Vector3 _startPosition;

        SpriteRenderer _renderer;
        Animator animator;

        void Update()
        {

        }

        public void SetRendererAndAnimator(SpriteRenderer sr, Animator animator)
        {
            _renderer = sr;
            this.animator = animator;
        }

        public void Appear(Vector2 targetPosition)
        {
            TargetViewportPosition = targetPosition;
            // The start point is in absolute viewport coordinates: target x 0.5 gives (0, 1.5)
            // above the screen, x 1 gives (1.5, 0), and x 0 gives (-1.5, 0).
            float top = Mathf.Clamp01(targetPosition.x) - 0.5f;
            Vector2 dir = new Vector2(-top, -(0.5f - Mathf.Abs(top))).normalized;
            _startPosition = -dir * 1.5f;
            UpdateAppear(0.0f);
        }

        public void UpdateAppear(float percentage)
        {
            Vector2 pos = Camera.main.ViewportToWorldPoint(TargetViewportPosition);
            Vector2 startPos = Camera.main.ViewportToWorldPoint(_startPosition);
            transform.position = Vector3.Lerp(startPos, pos, percentage);
        }

        public void UpdateIdle()
        {
            Vector2 pos = Camera.main.ViewportToWorldPoint(TargetViewportPosition);
            transform.position = pos;
        }

        public void UpdateDisappear(float percentage)
        {
            Vector2 pos = Camera.main.ViewportToWorldPoint(TargetViewportPosition);
            Vector2 startPos = Camera.main.ViewportToWorldPoint(_startPosition);
            transform.position = Vector3.Lerp(pos, startPos, percentage);
        }

        public void SetRandomSortingLayerIndex()
        {
            // The integer Random.Range excludes its maximum, so the sorting order is 0 or 1.
            _renderer.sortingOrder = Mathf.FloorToInt(Random.Range(0, 2));
        }

        public void PlayCloudFlash()
        {
            animator.Play("lightningBolt");
        }
    }
}
