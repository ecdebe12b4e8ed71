// Stand-in for HOTween (Holoville.HOTween), its plugins and its path add-on (Path.HOPath), which
// can't be had here: a small tween engine for what src/ asks of it, stepped by the engine's frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween
{
	public enum EaseType { Linear, EaseInQuart, EaseOutQuart, EaseInCirc, EaseInOutCirc, EaseOutBack }

	public enum LoopType { Yoyo }

	public class TweenParms
	{
		internal readonly List<Tuple<string, object, bool>> props = new List<Tuple<string, object, bool>>();
		internal EaseType ease;
		internal int loops = 1;
		internal bool yoyo;
		internal float delay;
		internal Action onComplete;

		/// <summary>The end value is a Vector3, a Quaternion or a plugin; a relative one is added to the start.</summary>
		public TweenParms Prop(string propertyName, object endValue, bool isRelative = false)
		{
			props.Add(Tuple.Create(propertyName, endValue, isRelative));
			return this;
		}

		public TweenParms Ease(EaseType easeType)
		{
			ease = easeType;
			return this;
		}

		/// <summary>-1 loops forever; a Yoyo loop goes, the next comes back.</summary>
		public TweenParms Loops(int count, LoopType loopType)
		{
			loops = count;
			yoyo = loopType == LoopType.Yoyo;
			return this;
		}

		public TweenParms Delay(float seconds)
		{
			delay = seconds;
			return this;
		}

		public TweenParms OnComplete(Action callback)
		{
			onComplete = callback;
			return this;
		}

		public TweenParms OnComplete(GameObject target, string methodName)
		{
			return OnComplete(() => target.SendMessage(methodName));
		}
	}

	public static class HOTween
	{
		class Tween
		{
			internal object target;
			internal float duration, time;
			internal TweenParms parms;
			internal List<Action<float>> setters;
		}

		static readonly List<Tween> tweens = new List<Tween>();

		public static void Init(bool permanentInstance, bool renameInstance, bool allowOverwrite)
		{
		}

		public static void To(object target, float duration, TweenParms parms)
		{
			tweens.Add(new Tween { target = target, duration = duration, parms = parms });
		}

		public static void Kill(object target)
		{
			tweens.RemoveAll(t => t.target == target);
		}

		public static bool IsTweening(object target)
		{
			return tweens.Any(t => t.target == target);
		}

		/// <summary>Tweens are given no id by the scripts; one with an id would be a scene's, and
		/// no scene file is built here, so there is nothing to play.</summary>
		public static void Play(string id)
		{
		}

		/// <summary>Advances every tween by the engine's scaled frame time; a tween whose target's
		/// object was unloaded with its scene ends without completing.</summary>
		public static void Step(float deltaTime)
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (t.target is Component && ((Component)t.target).gameObject.destroyed)
					tweens.Remove(t);
				if (!tweens.Contains(t) || (t.time += deltaTime) < t.parms.delay)
					continue;
				if (t.setters == null)
					t.setters = t.parms.props.Select(p => Setter(t.target, p.Item1, p.Item2, p.Item3)).ToList();
				float played = (t.time - t.parms.delay) / t.duration;
				bool done = t.parms.loops >= 0 && played >= t.parms.loops;
				int loop = done ? t.parms.loops - 1 : (int)played;
				float f = done ? 1 : played - loop;
				if (t.parms.yoyo && loop % 2 == 1)
					f = 1 - f;
				float eased = Ease(t.parms.ease, f);
				t.setters.ForEach(s => s(eased));
				if (done && tweens.Remove(t) && t.parms.onComplete != null)
					t.parms.onComplete();
			}
		}

		static float Ease(EaseType ease, float f)
		{
			const float back = 1.70158f;
			switch (ease)
			{
			case EaseType.EaseInQuart: return f * f * f * f;
			case EaseType.EaseOutQuart: return 1 - (1 - f) * (1 - f) * (1 - f) * (1 - f);
			case EaseType.EaseInCirc: return 1 - (float)Math.Sqrt(1 - f * f);
			case EaseType.EaseInOutCirc: return f < 0.5f ? (1 - (float)Math.Sqrt(1 - 4 * f * f)) / 2 : (1 + (float)Math.Sqrt(1 - (2 - 2 * f) * (2 - 2 * f))) / 2;
			case EaseType.EaseOutBack: return 1 + (back + 1) * (f - 1) * (f - 1) * (f - 1) + back * (f - 1) * (f - 1);
			default: return f;
			}
		}

		/// <summary>Reads the property's start now and returns what sets it at an eased fraction.
		/// A rotation is tweened through its Euler angles.</summary>
		static Action<float> Setter(object target, string name, object end, bool relative)
		{
			PropertyInfo property = target.GetType().GetProperty(name);
			bool rotation = property.PropertyType == typeof(Quaternion);
			object now = property.GetValue(target);
			Vector3 from = rotation ? ((Quaternion)now).eulerAngles : (Vector3)now;
			Action<Vector3> set = v => property.SetValue(target, rotation ? (object)Quaternion.Euler(v.x, v.y, v.z) : v);
			if (end is PlugVector3Path)
				return f => set(((PlugVector3Path)end).At(f));
			Vector3 to = end is PlugVector3Y ? new Vector3(0, ((PlugVector3Y)end).y, 0) : end is Quaternion ? ((Quaternion)end).eulerAngles : (Vector3)end;
			if (relative)
				to = from + to;
			else if (end is PlugVector3Y)
				to = new Vector3(from.x, to.y, from.z);
			return f => set(from + (to - from) * f);
		}
	}
}

namespace Holoville.HOTween.Plugins
{
	/// <summary>Tweens only the y of a Vector3.</summary>
	public class PlugVector3Y
	{
		internal readonly float y;

		public PlugVector3Y(float y)
		{
			this.y = y;
		}
	}

	/// <summary>Moves through the path's points in turn, at an even speed.</summary>
	public class PlugVector3Path
	{
		readonly Vector3[] points;

		internal PlugVector3Path(Vector3[] points)
		{
			this.points = (Vector3[])points.Clone();
		}

		/// <summary>The path lies in the x-y plane either way here; kept for the callers.</summary>
		public PlugVector3Path Is2D(bool is2D)
		{
			return this;
		}

		internal Vector3 At(float f)
		{
			float left = f * Enumerable.Range(1, points.Length - 1).Sum(i => (points[i] - points[i - 1]).magnitude);
			for (int i = 1; i < points.Length; i++)
			{
				float length = (points[i] - points[i - 1]).magnitude;
				if (left <= length && length > 0)
					return points[i - 1] + (points[i] - points[i - 1]) * (left / length);
				left -= length;
			}
			return points[points.Length - 1];
		}
	}
}

namespace Path
{
	public class HOPath
	{
		public Vector3[] Points;

		public PlugVector3Path MakePlugVector3Path()
		{
			return new PlugVector3Path(Points);
		}
	}
}
