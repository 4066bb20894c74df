using UnityEngine;

/// <summary>
/// Button that changes its color when hovered or pressed, and shows a separate color while disabled.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button")]
public class UIButton : UIButtonColor
{
	public Color disabledColor = Color.grey;

	protected override void OnEnable ()
	{
		// A disabled button snaps straight to disabledColor instead of fading in.
		if (isEnabled)
		{
			base.OnEnable();
		}
		else
		{
			UpdateColor(false, true);
		}
	}

	/// <summary>
	/// Hover and press are ignored while disabled, so their colors never replace disabledColor.
	/// </summary>
	protected override void OnHover (bool isOver) { if (isEnabled) base.OnHover(isOver); }
	protected override void OnPress (bool isPressed) { if (isEnabled) base.OnPress(isPressed); }

	/// <summary>
	/// Whether the button is currently enabled. Set to 'false' to disable it.
	/// </summary>

	public bool isEnabled
	{
		get
		{
			Collider col = collider;
			// With no collider the button always counts as disabled, and the setter does nothing.
			return col && col.enabled;
		}
		set
		{
			Collider col = collider;
			if (!col) return;

			// The color changes only on a real state change, so setting the same value again does
			// not restart the fade.
			if (col.enabled != value)
			{
				col.enabled = value;
				UpdateColor(value, false);
			}
		}
	}

	/// <summary>
	/// Enable or disable the button, updating its appearance.
	/// </summary>

	public void UpdateColor (bool shouldBeEnabled, bool immediate)
	{
		// May be called before Start, so the default color is set up here first.
		if (!mInitDone) Init();

		if (tweenTarget)
		{
			Color c = shouldBeEnabled ? defaultColor : disabledColor;
			TweenColor tc = TweenColor.Begin(tweenTarget, 0.15f, c);
			// With immediate, the final color is applied at once and the 0.15 s fade is stopped.
			if (immediate) { tc.color = c; tc.enabled = false; }
		}
	}
}
