// Stand-in for LeanTween: value, move, moveLocalY, scale, rotateLocal and cancel, with setEase,
// setDelay and setLoopPingPong. A small working replacement: tweens really move their values over
// game time, one step each frame (Engine.Frame), with the named eases.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
	/// <summary>
	/// Only these ten of LeanTween's ease types exist here; code naming any other will not compile
	/// against this stub.
	/// </summary>
	linear, easeOutQuad, easeInQuint, easeOutQuint, easeOutSine, easeInOutSine, easeInBack, easeOutBack,
	easeOutBounce, easeSpring
}

public class LTDescr
{
	internal GameObject gameObject;
	internal float time, delay, passed;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal bool pingPong, started;
	internal Vector3 from, to;
	internal Func<Vector3> read;
	internal Action<Vector3> write;

	public LTDescr setEase(LeanTweenType type) { ease = type; return this; }
	public LTDescr setDelay(float seconds) { delay = seconds; return this; }
	public LTDescr setLoopPingPong() { pingPong = true; return this; }

	/// <summary>Advances by dt; false once finished.</summary>
	internal bool Step(float dt)
	{
		if (!gameObject) return false;
		if (delay > 0) { delay -= dt; if (delay > 0) return true; dt = -delay; delay = 0; }
		if (!started) { started = true; if (read != null) from = read(); }
		passed += dt;
		float ratio = time <= 0 ? 1f : Mathf.Clamp01(passed / time);
		float k = Ease(ease, ratio);
		write(from + (to - from) * k);
		if (ratio < 1f) return true;
		if (!pingPong) return false;
		var swap = from; from = to; to = swap;
		passed = 0;
		return true;
	}

	internal static float Ease(LeanTweenType type, float t)
	{
		const float s = 1.70158f;
		switch (type)
		{
			case LeanTweenType.easeOutQuad: return 1 - (1 - t) * (1 - t);
			case LeanTweenType.easeInQuint: return t * t * t * t * t;
			case LeanTweenType.easeOutQuint: return 1 - (float)Math.Pow(1 - t, 5);
			case LeanTweenType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
			case LeanTweenType.easeInOutSine: return (float)-(Math.Cos(Math.PI * t) - 1) / 2;
			case LeanTweenType.easeInBack: return t * t * ((s + 1) * t - s);
			case LeanTweenType.easeOutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
			case LeanTweenType.easeOutBounce:
				if (t < 1 / 2.75f) return 7.5625f * t * t;
				if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
			case LeanTweenType.easeSpring:
				return ((float)Math.Sin(t * Math.PI * (0.2f + 2.5f * t * t * t)) * (float)Math.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
			default: return t;
		}
	}
}

public static class LeanTween
{
	/// <summary>
	/// There is no limit on simultaneous tweens, whereas LeanTween caps them at the count set by
	/// LeanTween.init or its default.
	/// </summary>
	static List<LTDescr> tweens = new List<LTDescr>();

	internal static void Reset() { tweens.Clear(); }

	internal static void Update()
	{
		// Only Time.deltaTime drives tweens; there is no estimated or unscaled time option as
		// LeanTween offers.
		foreach (var tween in tweens.ToArray())
			if (tweens.Contains(tween) && !tween.Step(Time.deltaTime)) tweens.Remove(tween);
	}

	static LTDescr Add(GameObject go, float time, Vector3 to, Func<Vector3> read, Action<Vector3> write)
	{
		var tween = new LTDescr { gameObject = go, time = time, to = to, read = read, write = write };
		tweens.Add(tween);
		return tween;
	}

	public static LTDescr value(GameObject go, Action<float> callOnUpdate, float from, float to, float time)
	{
		var tween = Add(go, time, new Vector3(to, 0, 0), null, v => callOnUpdate(v.x));
		tween.from = new Vector3(from, 0, 0);
		return tween;
	}

	/// <summary>Moves the world position.</summary>
	public static LTDescr move(GameObject go, Vector3 to, float time)
	{
		return Add(go, time, to, () => go.transform.position, v => go.transform.position = v);
	}

	public static LTDescr moveLocalY(GameObject go, float to, float time)
	{
		return Add(go, time, new Vector3(0, to, 0), () => new Vector3(0, go.transform.localPosition.y, 0), v => {
			var p = go.transform.localPosition; p.y = v.y; go.transform.localPosition = p;
		});
	}

	public static LTDescr scale(GameObject go, Vector3 to, float time)
	{
		return Add(go, time, to, () => go.transform.localScale, v => go.transform.localScale = v);
	}

	/// <summary>Turns the local Euler angles from where they stand to the given ones.</summary>
	public static LTDescr rotateLocal(GameObject go, Vector3 to, float time)
	{
		return Add(go, time, to, () => go.transform.localEulerAngles, v => go.transform.localEulerAngles = v);
	}

	public static void cancel(GameObject go) { tweens.RemoveAll(t => t.gameObject == (object)go); }
}
