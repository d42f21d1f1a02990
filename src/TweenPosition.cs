/*
 * Tweens a Transform's world position; each Begin overload configures an instance obtained from
 * UITweener.Begin.
 */
using UnityEngine;


[AddComponentMenu("NGUI/Tween/Position")]
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	
	Transform mTrans;
	
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	public Vector3 position
	{
		get
		{
			return cachedTransform.position;
		}
		set
		{
			cachedTransform.position = value;
		}
	}

	protected override void OnUpdate (float factor, bool isFinished)
	{
		// Sets the world-space position, so the endpoints are world coordinates whatever the
		// parent is.
		cachedTransform.position = (from * (1f - factor) + to * factor);
	}
	
	/// <summary>
	/// pos is the destination and from is the start. A duration of zero or less samples the end
	/// state at once and disables the component, so the object jumps straight to pos.
	/// </summary>
	static public TweenPosition Begin(GameObject go, float duration, Vector3 pos, Vector3 from)
	{
		TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
		comp.from = from;
		comp.to = pos;

		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
	/// <summary>
	/// Also sets the finish callback and the interpolation method.
	/// </summary>
	static public TweenPosition Begin (GameObject go, float duration, Vector3 pos, Vector3 from, OnFinished del, Method method)
	{
		TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
		comp.from = from;
		comp.to = pos;
		comp.onFinished = del;
		comp.method = method;

		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
	/// <summary>
	/// Same as the previous overload, with a start delay added.
	/// </summary>
	static public TweenPosition Begin (GameObject go, float delay, float duration, Vector3 pos, Vector3 from, OnFinished del, Method method)
	{
		TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
		comp.delay = delay;
		comp.from = from;
		comp.to = pos;
		comp.onFinished = del;
		comp.method = method;

		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
