// Replacement for the NGUI tween classes the game calls (UITweener, the base of the game's
// TweenAnchorPosition and TweenPosition, and TweenScale): outside code, written from its callers.
// While enabled, a tweener advances with the frames: after `delay` it samples its factor from 0 to 1
// over `duration` (eased by `method`), then disables itself and calls onFinished.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public delegate void OnFinished();

	public float duration = 1f;
	public float delay = 0f;
	public Method method = Method.Linear;
	public OnFinished onFinished;

	float elapsed;
	bool forward = true;

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed < delay)
			return;
		float factor = duration <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / duration);
		bool finished = factor >= 1f;
		Sample(forward ? factor : 1f - factor, finished);
		if (finished)
		{
			enabled = false;
			if (onFinished != null)
				onFinished();
		}
	}

	/// <summary>Applies the tween at the given linear factor (0 = from, 1 = to), eased by method.</summary>
	public void Sample(float factor, bool isFinished)
	{
		factor = Mathf.Clamp01(factor);
		switch (method)
		{
		case Method.EaseIn: factor = factor * factor; break;
		case Method.EaseOut: factor = 1f - (1f - factor) * (1f - factor); break;
		case Method.EaseInOut: factor = factor < 0.5f ? 2f * factor * factor : 1f - 2f * (1f - factor) * (1f - factor); break;
		}
		OnUpdate(factor, isFinished);
	}

	/// <summary>Starts the tween again from its beginning the next time it runs.</summary>
	public void Reset()
	{
		elapsed = 0f;
	}

	/// <summary>Runs the tween towards `to` (forward) or back towards `from`.</summary>
	public void Play(bool forward)
	{
		this.forward = forward;
		enabled = true;
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Starts a fresh tween of type T on the object, adding the component if it has none.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
			comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.delay = 0f;
		comp.onFinished = null;
		comp.forward = true;
		comp.Reset();
		comp.enabled = true;
		return comp;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}
}
