// DOTween replacement: the tweens, eases and callbacks that the scripts call, moved on by the
// engine stand-in's frame loop after the coroutines.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening {
	/// <summary>
	/// Only these three of DOTween's eases exist here.
	/// </summary>
	public enum Ease { Linear, OutExpo, InCirc }

	/// <summary>
	/// Starts after its delay, then moves its target from the value at that moment to the end value
	/// over its duration along its ease.
	/// </summary>
	public class Tweener {
		internal object target;
		float duration, delay, elapsed;
		/// <summary>
		/// With no SetEase call the ease stays Linear, the enum's first value, whereas DOTween
		/// itself defaults to OutQuad.
		/// </summary>
		Ease ease;
		Func<Action<float>> begin;
		Action<float> apply;
		Action onPlay, onComplete;

		internal Tweener (object target, float duration, Func<Action<float>> begin) {
			this.target = target;
			this.duration = duration;
			this.begin = begin;
		}

		public Tweener SetEase (Ease ease) { this.ease = ease; return this; }
		public Tweener SetDelay (float delay) { this.delay = delay; return this; }
		public Tweener OnPlay (Action action) { onPlay = action; return this; }
		public Tweener OnComplete (Action action) { onComplete = action; return this; }

		/// <summary>Moves the tween on by dt; true once it has ended.</summary>
		internal bool Step (float dt) {
			elapsed += dt;
			if (elapsed < delay)
				return false;
			if (apply == null) {
				apply = begin();
				onPlay?.Invoke();
			}
			float t = duration > 0 ? Math.Min(1, (elapsed - delay) / duration) : 1;
			apply(ease == Ease.OutExpo ? (t == 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t)) : ease == Ease.InCirc ? 1 - (float)Math.Sqrt(1 - t * t) : t);
			if (t < 1)
				return false;
			onComplete?.Invoke();
			return true;
		}
	}

	public static class DOTween {
		static readonly List<Tweener> tweens = new List<Tweener>();

		public static bool IsTweening (object target) { return tweens.Any(t => t.target == target); }

		internal static Tweener Add (object target, float duration, Func<Action<float>> begin) {
			Tweener tween = new Tweener(target, duration, begin);
			tweens.Add(tween);
			return tween;
		}
		internal static int Kill (object target) { return tweens.RemoveAll(t => t.target == target); }
		internal static void Clear () { tweens.Clear(); }

		internal static void Step () {
			foreach (Tweener tween in tweens.ToArray())
				if (tweens.Contains(tween) && ((UnityEngine.Object)tween.target == null || tween.Step(Time.deltaTime)))
					tweens.Remove(tween);
		}
	}

	public static class ShortcutExtensions {
		public static Tweener DOMove (this Transform target, Vector3 endValue, float duration) {
			return DOTween.Add(target, duration, () => {
				Vector3 from = target.position;
				return k => target.position = Vector3.Lerp(from, endValue, k);
			});
		}
		public static Tweener DORotate (this Transform target, Vector3 endValue, float duration) {
			return DOTween.Add(target, duration, () => {
				Vector3 from = target.eulerAngles;
				return k => target.eulerAngles = LerpAngles(from, endValue, k);
			});
		}
		public static Tweener DOLocalRotate (this Transform target, Vector3 endValue, float duration) {
			return DOTween.Add(target, duration, () => {
				Vector3 from = target.localEulerAngles;
				return k => target.localEulerAngles = LerpAngles(from, endValue, k);
			});
		}
		public static Tweener DOAnchorPos (this RectTransform target, Vector2 endValue, float duration) {
			return DOTween.Add(target, duration, () => {
				Vector2 from = target.anchoredPosition;
				return k => target.anchoredPosition = Vector3.Lerp(from, endValue, k);
			});
		}
		public static int DOKill (this Transform target) { return DOTween.Kill(target); }

		static Vector3 LerpAngles (Vector3 a, Vector3 b, float t) {
			return new Vector3(Mathf.LerpAngle(a.x, b.x, t), Mathf.LerpAngle(a.y, b.y, t), Mathf.LerpAngle(a.z, b.z, t));
		}
	}
}
