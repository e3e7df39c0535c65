// Stand-in for DOTween: tweens that the engine stand-in's frame loop advances. A tween takes its
// start value when it starts, after its delay; a zero duration ends on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InOutCubic
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public class Tween
    {
        private readonly Func<Vector3> _getter;
        private readonly Action<Vector3> _setter;
        private readonly Vector3 _endValue;
        private readonly float _duration;
        private readonly Func<float, float> _punch;
        private Vector3 _from;
        private Vector3 _to;
        private float _elapsed;
        private float _delay;
        private int _loops = 1;
        private LoopType _loopType;
        /// <summary>
        /// A tween with no SetEase moves linearly here, since Linear is the enum's first value;
        /// DOTween's default ease is OutQuad.
        /// </summary>
        private Ease _ease;
        private bool _relative;
        private bool _started;
        private Action _onStart;
        private Action _onComplete;

        // A punch swings punch(t) of the way to endValue and ends where it started.
        internal Tween(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, Func<float, float> punch = null)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _duration = duration;
            _punch = punch;
            _relative = punch != null;
            DOTween.tweens.Add(this);
        }

        public Tween SetEase(Ease ease)
        {
            _ease = ease;
            return this;
        }

        public Tween SetDelay(float delay)
        {
            _delay = delay;
            return this;
        }

        /// <summary>
        /// -1 loops forever.
        /// </summary>
        public Tween SetLoops(int loops, LoopType loopType)
        {
            _loops = loops;
            _loopType = loopType;
            return this;
        }

        public Tween SetRelative()
        {
            _relative = true;
            return this;
        }

        public Tween OnStart(Action action)
        {
            _onStart = action;
            return this;
        }

        public Tween OnComplete(Action action)
        {
            _onComplete = action;
            return this;
        }

        // True once the tween has ended.
        internal bool Update(float deltaTime)
        {
            _elapsed += deltaTime;
            if (_elapsed < _delay)
            {
                return false;
            }
            if (!_started)
            {
                _started = true;
                _from = _getter();
                _to = _relative ? _from + _endValue : _endValue;
                _onStart?.Invoke();
            }
            var played = _elapsed - _delay;
            var loop = _duration > 0 ? (int)(played / _duration) : _loops;
            var ended = _loops >= 0 && loop >= _loops;
            if (ended)
            {
                loop = _loops - 1;
            }
            var t = ended ? 1 : played / _duration - loop;
            if (_loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                t = 1 - t;
            }
            _setter(_from + (_to - _from) * (_punch != null ? _punch(t) : Eased(t)));
            if (ended)
            {
                _onComplete?.Invoke();
            }
            return ended;
        }

        private float Eased(float t)
        {
            if (_ease != Ease.InOutCubic)
            {
                return t;
            }
            return t < 0.5f ? 4 * t * t * t : 1 - MathF.Pow(2 - 2 * t, 3) / 2;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return new Tween(() => new Vector3(getter(), 0, 0), value => setter(value.x), new Vector3(endValue, 0, 0), duration);
        }

        internal static void Update(float deltaTime)
        {
            foreach (var tween in tweens.ToList().Where(t => t.Update(deltaTime)))
            {
                tweens.Remove(tween);
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOFade(this CanvasGroup group, float endValue, float duration)
        {
            return DOTween.To(() => group.alpha, value => group.alpha = value, endValue, duration);
        }

        public static Tween DOMoveX(this Transform transform, float endValue, float duration)
        {
            return DOTween.To(() => transform.position.x, value => transform.position = new Vector3(value, transform.position.y, transform.position.z), endValue, duration);
        }

        public static Tween DOLocalMoveY(this Transform transform, float endValue, float duration)
        {
            return DOTween.To(() => transform.localPosition.y, value => transform.localPosition = new Vector3(transform.localPosition.x, value, transform.localPosition.z), endValue, duration);
        }

        public static Tween DOAnchorPosY(this RectTransform transform, float endValue, float duration)
        {
            return DOTween.To(() => transform.anchoredPosition.y, value => transform.anchoredPosition = new Vector2(transform.anchoredPosition.x, value), endValue, duration);
        }

        public static Tween DOSizeDelta(this RectTransform transform, Vector2 endValue, float duration)
        {
            return new Tween(() => transform.sizeDelta, value => transform.sizeDelta = value, endValue, duration);
        }

        public static Tween DOScale(this Transform transform, Vector3 endValue, float duration)
        {
            return new Tween(() => transform.localScale, value => transform.localScale = value, endValue, duration);
        }

        /// <summary>
        /// Shakes the rotation by punch, vibrato half-swings dying away; the swings back are scaled
        /// by elasticity.
        /// </summary>
        public static Tween DOPunchRotation(this Transform transform, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            return new Tween(() => transform.localEulerAngles, value => transform.localEulerAngles = value, punch, duration, t =>
            {
                var swing = MathF.Sin(t * vibrato * MathF.PI) * (1 - t);
                return swing < 0 ? swing * elasticity : swing;
            });
        }
    }
}
