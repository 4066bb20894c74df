// Stand-in for the NGUI user interface library: widgets, tweens, button colours, popup list, localization.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
}

public class UITexture : UIWidget
{
	public Material material = new Material();
	public Texture mainTexture { get { return material.mainTexture; } set { material.mainTexture = value; } }
}

public class UICamera : MonoBehaviour
{
}

public static class NGUITools
{
	public static bool GetActive(GameObject go) { return go && go.activeInHierarchy; }

	// Switching on activates the object, and its children the same way in turn only when none of them is active itself;
	// switching off deactivates the object alone, its children keep their own state.
	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
		if (!state) return;
		var t = go.transform;
		for (int i = 0; i < t.childCount; i++)
			if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < t.childCount; i++)
			SetActive(t.GetChild(i).gameObject, true);
	}
}

// Plays from 0 to 1 (forward) or back from 1 to 0 over duration seconds of real time.
public abstract class UITweener : MonoBehaviour
{
	public delegate void OnFinished(UITweener tween);

	public float duration = 1f;
	public OnFinished onFinished;
	public GameObject eventReceiver;
	public string callWhenFinished;

	float mFactor;
	float mDirection = 1f;
	float mLast;
	bool mStarted;

	protected abstract void OnUpdate(float factor);

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		mStarted = false;
		enabled = true;
	}

	public void Reset()
	{
		mStarted = false;
		mFactor = mDirection > 0f ? 0f : 1f;
		OnUpdate(mFactor);
	}

	protected void OnEnable() { mStarted = false; }

	protected void Update()
	{
		float now = Time.realtimeSinceStartup;
		if (!mStarted) { mStarted = true; mLast = now; }
		float delta = now - mLast;
		mLast = now;
		mFactor = Mathf.Clamp01(mFactor + (duration > 0f ? delta / duration : 1f) * mDirection);
		OnUpdate(mFactor);
		if (mDirection > 0f ? mFactor < 1f : mFactor > 0f) return;
		enabled = false;
		if (onFinished != null) onFinished(this);
		if (eventReceiver && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	/// <summary>
	/// Only a UIWidget on the same object is read and set in this stub, whereas NGUI's TweenColor
	/// also tweens a renderer's material colour or a light when there is no widget.
	/// </summary>
	public Color color
	{
		get { UIWidget w = GetComponent<UIWidget>(); return w ? w.color : Color.white; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w) w.color = value; }
	}

	protected override void OnUpdate(float factor) { color = Color.Lerp(from, to, factor); }

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tc = go.GetComponent<TweenColor>();
		if (!tc) tc = go.AddComponent<TweenColor>();
		tc.from = tc.color;
		tc.to = color;
		tc.duration = duration;
		tc.Play(true);
		tc.Reset();
		return tc;
	}
}

public class UIButtonColor : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color hover = Color.white;
	public Color pressed = Color.grey;
	public float duration = 0.2f;
	public Color defaultColor;

	protected bool mInitDone;

	protected void Start() { if (!mInitDone) Init(); }

	protected void Init()
	{
		mInitDone = true;
		if (!tweenTarget) tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		defaultColor = w ? w.color : Color.white;
	}

	protected virtual void OnEnable()
	{
		if (mInitDone) TweenColor.Begin(tweenTarget, duration, defaultColor);
	}

	protected virtual void OnHover(bool isOver)
	{
		if (!mInitDone) Init();
		TweenColor.Begin(tweenTarget, duration, isOver ? hover : defaultColor);
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!mInitDone) Init();
		TweenColor.Begin(tweenTarget, duration, isPressed ? pressed : defaultColor);
	}
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	string mSelection;

	public string selection
	{
		get { return mSelection; }
		set
		{
			mSelection = value;
			if (eventReceiver && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class Localization : MonoBehaviour
{
	public static Localization instance;
	public TextAsset[] languages;
	/// <summary>
	/// This is a plain field in this stub, so setting it loads no language, unlike NGUI's
	/// Localization, where setting currentLanguage loads the matching text asset.
	/// </summary>
	public string currentLanguage;

	void Awake() { instance = this; }
}
