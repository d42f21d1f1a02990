/*
 * Tweens a UI element's anchored position from from to to, using the blend factor that the
 * UITweener base class passes to OnUpdate.
 */
using UnityEngine;


[AddComponentMenu("NGUI/Tween/Tween Anchor Position")]
public class TweenAnchorPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	
	UnityEngine.RectTransform mTrans;
	
	public UnityEngine.RectTransform cachedTransform { get { if (mTrans == null) mTrans = GetComponent<UnityEngine.RectTransform>(); return mTrans; } }

	public Vector3 position
    {
        get
        {
            return cachedTransform.anchoredPosition3D;
        }
        set
        {
	        cachedTransform.anchoredPosition3D = value;
        }
    }

	protected override void OnUpdate (float factor, bool isFinished)
	{
		// Linear blend: factor 0 gives from, 1 gives to, and 0.5 the midpoint.
		cachedTransform.anchoredPosition3D  = (from * (1f - factor) + to * factor);
	}
	
	/// <summary>
	/// Starts the tween through UITweener.Begin, then sets the endpoints and the delay.
	/// </summary>
	static public TweenAnchorPosition Begin (GameObject go, float duration, Vector3 start, Vector3 end, float delay)
	{
		TweenAnchorPosition comp = UITweener.Begin<TweenAnchorPosition>(go, duration);
		comp.from = start;
		comp.to = end;
		comp.delay = delay;
		return comp;
	}
}
