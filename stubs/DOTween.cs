// Stand-in for DOTween (DG.Tweening): linear tweens that the stand-in engine steps each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
	/// <summary>
	/// Waits its delay, takes its start value, then moves to its end value over its duration and
	/// calls OnComplete.
	/// </summary>
	public class Tweener {
		internal static readonly List<Tweener> running = new List<Tweener>();
		readonly float duration;
		readonly Func<Action<float>> begin;
		Action<float> apply;
		Action onComplete;
		float delay, elapsed;
		bool independentUpdate;

		internal Tweener(float duration, Func<Action<float>> begin) {
			this.duration = duration;
			this.begin = begin;
			running.Add(this);
		}

		public Tweener SetDelay(float delay) { this.delay = delay; return this; }
		public Tweener SetUpdate(bool isIndependentUpdate) { independentUpdate = isIndependentUpdate; return this; }
		public Tweener OnComplete(Action action) { onComplete = action; return this; }
		/// <summary>
		/// richTextEnabled is ignored here; DOTween uses it to keep rich text tags whole while
		/// typing.
		/// </summary>
		public Tweener SetOptions(bool richTextEnabled) => this;

		/// <summary>Returns true once complete.</summary>
		internal bool Step(float deltaTime, float unscaledDeltaTime) {
			float delta = independentUpdate ? unscaledDeltaTime : deltaTime;
			if (delay > 0) {
				delay -= delta;
				if (delay > 0) return false;
				delta = -delay;
			}
			apply = apply ?? begin();
			elapsed += delta;
			// Progress grows in a straight line, where DOTween eases with OutQuad unless told
			// otherwise; a zero duration jumps to the end on its first step.
			float progress = duration > 0 ? Math.Min(elapsed / duration, 1) : 1;
			apply(progress);
			if (progress < 1) return false;
			onComplete?.Invoke();
			return true;
		}
	}

	public static class DOTween {
		/// <summary>Types the text out.</summary>
		public static Tweener To(Func<string> getter, Action<string> setter, string endValue, float duration) =>
			new Tweener(duration, () => p => setter(endValue.Substring(0, (int)(endValue.Length * p))));

		public static void ManualUpdate(float deltaTime, float unscaledDeltaTime) {
			foreach (var tween in Tweener.running.ToList()) {
				if (tween.Step(deltaTime, unscaledDeltaTime))
					Tweener.running.Remove(tween);
			}
		}

		public static void KillAll() => Tweener.running.Clear();

		internal static float Lerp(float from, float to, float p) => from + (to - from) * p;
		internal static Vector3 Lerp(Vector3 from, Vector3 to, float p) => from + (to - from) * p;
	}

	public static class ShortcutExtensions {
		public static Tweener DOFade(this Image target, float endValue, float duration) => new Tweener(duration, () => {
			var from = target.color;
			return p => target.color = new Color(from.r, from.g, from.b, DOTween.Lerp(from.a, endValue, p));
		});

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) => new Tweener(duration, () => {
			float from = target.alpha;
			return p => target.alpha = DOTween.Lerp(from, endValue, p);
		});

		public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) => new Tweener(duration, () => {
			var from = target.color;
			return p => target.color = new Color(DOTween.Lerp(from.r, endValue.r, p), DOTween.Lerp(from.g, endValue.g, p),
				DOTween.Lerp(from.b, endValue.b, p), DOTween.Lerp(from.a, endValue.a, p));
		});

		public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping) => new Tweener(duration, () => {
			float from = target.value;
			return p => target.value = snapping ? (float)Math.Round(DOTween.Lerp(from, endValue, p)) : DOTween.Lerp(from, endValue, p);
		});

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) => new Tweener(duration, () => {
			var from = target.localScale;
			return p => target.localScale = DOTween.Lerp(from, endValue, p);
		});

		public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(Vector3.one * endValue, duration);

		/// <summary>Turns the short way round to the end angle about z.</summary>
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) => new Tweener(duration, () => {
			float from = target.localEulerAngles.z;
			float turn = Mathf.Repeat(endValue.z - from + 180, 360) - 180;
			return p => target.localEulerAngles = new Vector3(0, 0, from + turn * p);
		});

		/// <summary>Shakes the local position within strength, fading out, and puts it back at the end.</summary>
		public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness) => new Tweener(duration, () => {
			var from = target.localPosition;
			return p => target.localPosition = from + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * (strength * (1 - p));
		});
	}
}
