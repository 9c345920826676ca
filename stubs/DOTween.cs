// Stand-in for DOTween (DG.Tweening), which no registry serves: only DORotate and SetEase(Linear).
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear }

    public class Tween
    {
        internal float elapsed;
    }

    public class Tweener : Tween { }

    public static class ShortcutExtensions
    {
        /// <summary>Turns the rotation to the given Euler angles over that many seconds, frame by frame.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Tweener tween = new Tweener();
            Vector3 start = target.rotation.eulerAngles;
            Host.frameHooks.Add(() =>
            {
                tween.elapsed += Time.deltaTime;
                target.rotation = Quaternion.Euler(Vector3.Lerp(start, endValue, tween.elapsed / duration));
                return tween.elapsed < duration;
            });
            return tween;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween { return tween; }
    }
}
