// Stand-in for the GoKit tween library: Go, Tween, TweenChain, TweenConfig, float and shake properties.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum EaseType { Linear, SineInOut }

public enum ShakeType { Position }

// Runs the added tweens each frame in scaled time, from a hidden object it creates on first use.
public class Go : MonoBehaviour
{
	static Go instance;
	readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();

	public static Tween to(object target, float duration, TweenConfig config)
	{
		Tween tween = new Tween(target, duration, config);
		addTween(tween);
		return tween;
	}

	public static void addTween(AbstractGoTween tween)
	{
		if (!instance)
		{
			GameObject go = new GameObject("GoKit");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<Go>();
		}
		if (!instance.tweens.Contains(tween)) instance.tweens.Add(tween);
	}

	void Update()
	{
		for (int i = tweens.Count - 1; i >= 0; i--)
		{
			AbstractGoTween tween = tweens[i];
			if (!tween.isPlaying || !tween.step(Time.deltaTime)) continue;
			tween.isPlaying = false;
			if (tween.autoRemoveOnComplete) tweens.RemoveAt(i);
		}
	}
}

public abstract class AbstractGoTween
{
	public bool autoRemoveOnComplete = true;
	internal float duration;
	internal bool isPlaying = true;

	// Advances by dt seconds; true once the end is reached.
	internal abstract bool step(float dt);
	internal abstract void rewind();

	public void goToAndPlay(float time)
	{
		rewind();
		isPlaying = true;
		step(time);
		Go.addTween(this);
	}
}

public class Tween : AbstractGoTween
{
	public EaseType easeType = EaseType.Linear;
	float elapsed;
	readonly object target;
	readonly List<TweenProperty> properties;
	bool started;

	public Tween(object target, float duration, TweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		properties = config.properties;
	}

	internal override void rewind()
	{
		elapsed = 0f;
		started = false;
	}

	internal override bool step(float dt)
	{
		if (!started)
		{
			started = true;
			foreach (TweenProperty p in properties) p.prepare(target);
		}
		elapsed = Mathf.Min(elapsed + dt, duration);
		float t = duration > 0f ? elapsed / duration : 1f;
		if (easeType == EaseType.SineInOut) t = -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
		foreach (TweenProperty p in properties) p.apply(target, t);
		return elapsed >= duration;
	}

	// Time beyond this tween's end, handed on to the next tween of a chain.
	internal float overflow(float dt) { return elapsed + dt - duration; }
}

// Plays its tweens one after another.
public class TweenChain : AbstractGoTween
{
	readonly List<Tween> tweens = new List<Tween>();
	int current;

	public TweenChain append(Tween tween)
	{
		tweens.Add(tween);
		duration += tween.duration;
		return this;
	}

	internal override void rewind()
	{
		current = 0;
		foreach (Tween t in tweens) t.rewind();
	}

	internal override bool step(float dt)
	{
		while (current < tweens.Count)
		{
			Tween t = tweens[current];
			float rest = t.overflow(dt);
			if (!t.step(dt)) return false;
			current++;
			dt = rest;
		}
		return true;
	}
}

public class TweenConfig
{
	internal readonly List<TweenProperty> properties = new List<TweenProperty>();

	public TweenConfig floatProp(string propertyName, float endValue, bool isRelative)
	{
		return addTweenProperty(new FloatTweenProperty(propertyName, endValue, isRelative));
	}

	public TweenConfig addTweenProperty(TweenProperty property)
	{
		properties.Add(property);
		return this;
	}
}

public abstract class TweenProperty
{
	// prepare reads the start at the tween's start; apply sets the value for eased time t (0..1).
	internal abstract void prepare(object target);
	internal abstract void apply(object target, float t);
}

// Animates a float property or field of the target, found by name.
class FloatTweenProperty : TweenProperty
{
	readonly string name;
	readonly float endValue;
	readonly bool isRelative;
	float start, end;

	public FloatTweenProperty(string propertyName, float endValue, bool isRelative)
	{
		name = propertyName;
		this.endValue = endValue;
		this.isRelative = isRelative;
	}

	const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	internal override void prepare(object target)
	{
		PropertyInfo p = target.GetType().GetProperty(name, Flags);
		start = p != null ? (float)p.GetValue(target, null) : (float)target.GetType().GetField(name, Flags).GetValue(target);
		end = isRelative ? start + endValue : endValue;
	}

	internal override void apply(object target, float t)
	{
		float value = start + (end - start) * t;
		PropertyInfo p = target.GetType().GetProperty(name, Flags);
		if (p != null) p.SetValue(target, value, null);
		else target.GetType().GetField(name, Flags).SetValue(target, value);
	}
}

// Random offsets of the target Transform's position that shrink to none by the end.
public class ShakeTweenProperty : TweenProperty
{
	readonly Vector3 magnitude;
	readonly bool useLocalProperties;
	Vector3 start;

	public ShakeTweenProperty(Vector3 shakeMagnitude, ShakeType shakeType, int frameMod, bool useLocalProperties)
	{
		magnitude = shakeMagnitude;
		this.useLocalProperties = useLocalProperties;
	}

	internal override void prepare(object target)
	{
		Transform tr = (Transform)target;
		start = useLocalProperties ? tr.localPosition : tr.position;
	}

	internal override void apply(object target, float t)
	{
		Vector3 offset = Vector3.Scale(Random.insideUnitSphere, magnitude) * (1f - t);
		Transform tr = (Transform)target;
		if (useLocalProperties) tr.localPosition = start + offset;
		else tr.position = start + offset;
	}
}
