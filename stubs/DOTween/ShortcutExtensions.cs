// Stands in for the DOTween tweening library: a small replacement that really tweens, frame by
// frame, in the stand-in engine's player loop. These are the shortcut extensions on components.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in DOTween.tweens.ToArray())
            {
                if (t.isActive && t.parent == null && ReferenceEquals(t.target, target))
                {
                    t.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Tweens made from these shortcuts take the component as their target, which is what
        /// DOKill matches them by.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.position, v => target.position = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localPosition, v => target.localPosition = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration).SetTarget(target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration).SetTarget(target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Tweener tweener = new Tweener(target, duration);
            if (mode == RotateMode.LocalAxisAdd)
            {
                Quaternion start = Quaternion.identity;
                tweener.startup = () => start = target.localRotation;
                tweener.apply = f => target.localRotation = start * Quaternion.Euler(endValue * f);
            }
            else
            {
                Vector3 from = Vector3.zero;
                Vector3 by = Vector3.zero;
                tweener.startup = () =>
                {
                    from = target.localEulerAngles;
                    by = tweener.isRelative ? endValue : new Vector3(
                        Mathf.DeltaAngle(from.x, endValue.x),
                        Mathf.DeltaAngle(from.y, endValue.y),
                        Mathf.DeltaAngle(from.z, endValue.z));
                };
                tweener.apply = f => target.localEulerAngles = from + by * f;
            }
            return tweener;
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Punch(target, () => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity);
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Punch(target, () => target.localEulerAngles, v => target.localEulerAngles = v, punch, duration, vibrato, elasticity);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = Vector3.zero;
            Vector3[] points = null;
            Tweener tweener = new Tweener(target, duration);
            tweener.startup = () =>
            {
                start = target.localPosition;
                int count = Math.Max(2, (int)Math.Round(duration * vibrato));
                points = new Vector3[count + 1];
                float angle = UnityEngine.Random.Range(0f, 360f);
                for (int i = 1; i < count; i++)
                {
                    // Each offset swings roughly opposite to the last one, turned by up to `randomness` degrees.
                    angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
                    float radians = angle * MathF.PI / 180f;
                    float size = strength * (fadeOut ? 1f - (float)i / count : 1f);
                    points[i] = new Vector3(MathF.Cos(radians), MathF.Sin(radians)) * size;
                }
            };
            tweener.apply = f =>
            {
                float p = Math.Clamp(f, 0f, 1f) * (points.Length - 1);
                int i = Math.Min((int)p, points.Length - 2);
                Vector3 v = start + Vector3.LerpUnclamped(points[i], points[i + 1], p - i);
                if (snapping)
                {
                    v = new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z));
                }
                target.localPosition = v;
            };
            return tweener;
        }

        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            return Jump(target, () => target.localPosition, v => target.localPosition = v, endValue, jumpPower, numJumps, duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return DOTween.To(() => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration).SetTarget(target);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return DOTween.To(() => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration).SetTarget(target);
        }

        public static Tweener DOPunchAnchorPos(this RectTransform target, Vector2 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Punch(target, () => target.anchoredPosition, v => target.anchoredPosition = v, punch, duration, vibrato, elasticity);
        }

        public static Sequence DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration)
        {
            return Jump(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, jumpPower, numJumps, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return DOTween.To(() => target.fillAmount, v => target.fillAmount = v, endValue, duration).SetTarget(target);
        }

        private static Tweener Punch(Component target, Func<Vector3> get, Action<Vector3> set, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            Vector3 start = Vector3.zero;
            Tweener tweener = new Tweener(target, duration);
            tweener.startup = () => start = get();
            tweener.apply = f =>
            {
                float s = MathF.Sin(MathF.PI * vibrato * f);
                if (s < 0)
                {
                    s *= elasticity;
                }
                set(start + punch * ((1f - f) * s));
            };
            return tweener;
        }

        private static Sequence Jump(Component target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 start = Vector3.zero;
            Tweener tweener = new Tweener(target, duration);
            tweener.ease = Ease.Linear;
            tweener.startup = () => start = get();
            tweener.apply = f =>
            {
                Vector3 v = Vector3.LerpUnclamped(start, endValue, f);
                // Each jump here rises and falls on a sine arc over one linear tween. DOTween
                // builds each jump from eased rise and fall tweens inside the sequence.
                v.y += jumpPower * MathF.Abs(MathF.Sin(MathF.PI * numJumps * f));
                set(v);
            };
            Sequence sequence = DOTween.Sequence();
            sequence.target = target;
            return sequence.Append(tweener);
        }
    }
}
