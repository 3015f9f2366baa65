// Stand-in for DOTween's shortcut extension methods (DG.Tweening; the asset is not available here):
// DOMove/DOMoveY/DOLocalMoveX/DOScale/DOScaleX/DOLocalJump/DORotate/DOLocalRotate on Transform, DOFade
// on SpriteRenderer, DOAnchorPos/DOAnchorPosY/DOSizeDelta on RectTransform, DOFillAmount on UI Image.
// Each makes a Tweener that reads the current value when it starts, then sets the member every frame.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float p) => p >= 1 ? b : a + (b - a) * p;
        static Vector3 Lerp(Vector3 a, Vector3 b, float p) => new Vector3(Lerp(a.x, b.x, p), Lerp(a.y, b.y, p), Lerp(a.z, b.z, p));
        static Vector2 Lerp(Vector2 a, Vector2 b, float p) => new Vector2(Lerp(a.x, b.x, p), Lerp(a.y, b.y, p));

        // A tween of one float member: get reads it, set writes it.
        static Tweener FloatTween(UnityEngine.Object target, Func<float> get, Action<float> set, float endValue, float duration) =>
            new Tweener(target, duration, rel =>
            {
                float a = get(), b = rel ? a + endValue : endValue;
                return p => set(Lerp(a, b, p));
            });

        static Tweener Vector3Tween(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration) =>
            new Tweener(target, duration, rel =>
            {
                Vector3 a = get(), b = rel ? a + endValue : endValue;
                return p => set(Lerp(a, b, p));
            });

        static Tweener Vector2Tween(UnityEngine.Object target, Func<Vector2> get, Action<Vector2> set, Vector2 endValue, float duration) =>
            new Tweener(target, duration, rel =>
            {
                Vector2 a = get(), b = rel ? a + endValue : endValue;
                return p => set(Lerp(a, b, p));
            });

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
            Vector3Tween(t, () => t.position, v => t.position = v, endValue, duration);

        public static Tweener DOMoveY(this Transform t, float endValue, float duration) =>
            FloatTween(t, () => t.position.y, y => { var v = t.position; v.y = y; t.position = v; }, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration) =>
            FloatTween(t, () => t.localPosition.x, x => { var v = t.localPosition; v.x = x; t.localPosition = v; }, endValue, duration);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            Vector3Tween(t, () => t.localScale, v => t.localScale = v, endValue, duration);

        public static Tweener DOScaleX(this Transform t, float endValue, float duration) =>
            FloatTween(t, () => t.localScale.x, x => { var v = t.localScale; v.x = x; t.localScale = v; }, endValue, duration);

        // Moves localPosition to endValue with numJumps vertical bumps of height jumpPower.
        public static Tweener DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration) =>
            new Tweener(t, duration, rel =>
            {
                // DOTween's DOLocalJump returns a Sequence of separate move and jump tweens, while
                // this stub builds one Tweener whose height follows the absolute value of a sine,
                // giving n arches over the duration.
                Vector3 a = t.localPosition, b = rel ? a + endValue : endValue;
                int n = Math.Max(1, numJumps);
                return p =>
                {
                    var v = Lerp(a, b, p);
                    if (p < 1) v.y += jumpPower * (float)Math.Abs(Math.Sin(Math.PI * n * p));
                    t.localPosition = v;
                };
            });

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(t, false, endValue, duration, mode);

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(t, true, endValue, duration, mode);

        // Fast: turns to the given angles by the shorter way round each axis (relative: by the given angles).
        // WorldAxisAdd: adds the given angles over the duration.
        static Tweener Rotate(Transform t, bool local, Vector3 endValue, float duration, RotateMode mode) =>
            new Tweener(t, duration, rel =>
            {
                Vector3 a = local ? t.localEulerAngles : t.eulerAngles;
                // Every mode other than WorldAxisAdd runs as Fast here, while DOTween gives
                // FastBeyond360 and LocalAxisAdd paths of their own.
                bool add = rel || mode == RotateMode.WorldAxisAdd;
                Vector3 d = add ? endValue : new Vector3(Turn(a.x, endValue.x), Turn(a.y, endValue.y), Turn(a.z, endValue.z));
                return p =>
                {
                    Vector3 e = p >= 1 && !add ? endValue : a + d * p;
                    if (local) t.localEulerAngles = e; else t.eulerAngles = e;
                };
            });

        static float Turn(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f; else if (d < -180f) d += 360f;
            return d;
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            FloatTween(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration) =>
            Vector2Tween(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration) =>
            FloatTween(t, () => t.anchoredPosition.y, y => { var v = t.anchoredPosition; v.y = y; t.anchoredPosition = v; }, endValue, duration);

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration) =>
            Vector2Tween(t, () => t.sizeDelta, v => t.sizeDelta = v, endValue, duration);

        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            FloatTween(target, () => target.fillAmount, f => target.fillAmount = f, Math.Clamp(endValue, 0f, 1f), duration);
    }
}
