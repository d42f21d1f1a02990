/*
 * Forwards analytics events from game code to the FlurryAnalytics singleton and echoes each one to
 * the Unity console first. Three pairs of methods share one pattern. The list overload checks that
 * keys and values line up, falls back to the plain overload when both are empty, and otherwise
 * zips them into a dictionary. Every call does nothing when FlurryAnalytics.Instance() returns
 * null.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;

public class FlurryAnalyticsSender : MonoBehaviour
{
	/// <summary>
	/// Stays null until this component's Start runs, so callers must not use it earlier.
	/// </summary>
	public static FlurryAnalyticsSender instance = null;

	// Use this for initialization
	void Start () 
	{
		// If several of these components start, the last one to run Start is kept.
		instance = this;
	}

	public void LogEvent(string eventId)
	{
		if(FlurryAnalytics.Instance() != null)
		{
			UnityEngine.Debug.Log("Flurry Analytics Log Event: (" + eventId + ")");
			FlurryAnalytics.Instance().LogEvent(eventId);
		}
	}

	public void LogEvent(string eventId, List<string> keys, List<string> values)
	{
		if(FlurryAnalytics.Instance() != null)
		{
			// Both lists must be non-null. A count mismatch only logs a warning and sends nothing.
			if(keys.Count == values.Count)
			{
				// The counts are equal here, so both lists are empty together and the plain
				// overload is used.
				if(keys.Count == 0 || values.Count == 0)
					LogEvent(eventId);
				else
				{
					Dictionary<string, string> parameters = new Dictionary<string, string>();
					// Keys pair with values by index. A repeated key makes Dictionary.Add throw
					// before anything is logged or sent.
					for(int i = 0; i < keys.Count; i++)
					{
						parameters.Add(keys[i], values[i]);
					}

					string debugText = "Flurry Analytics Log Event: (" + eventId + ")[";
					// For keys a,b and values 1,2 the text ends "(id)[{a,1}{b,2}]".
					for(int i = 0; i < keys.Count; i++)
					{
						debugText = debugText + "{" + keys[i] + "," + values[i] + "}";
					}
					debugText = debugText + "]";
					UnityEngine.Debug.Log(debugText);

					FlurryAnalytics.Instance().LogEvent(eventId, parameters, false);
				}
			}
			else UnityEngine.Debug.LogWarning("LogEvent key parameter and value count not maching");
		}
	}

	public void LogTimedEvent(string eventId)
	{
		if(FlurryAnalytics.Instance() != null)
		{
			UnityEngine.Debug.Log("Flurry Analytics Log Timed Event: (" + eventId + ")");
			FlurryAnalytics.Instance().LogTimedEvent(eventId);
		}
	}	

	public void LogTimedEvent(string eventId, List<string> keys, List<string> values)
	{
		if(FlurryAnalytics.Instance() != null)
		{
			// Same checks and pairing as the LogEvent list overload, with the dictionary going to
			// LogTimedEvent.
			if(keys.Count == values.Count)
			{
				if(keys.Count == 0 || values.Count == 0)
					LogTimedEvent(eventId);
				else
				{
					Dictionary<string, string> parameters = new Dictionary<string, string>();
					for(int i = 0; i < keys.Count; i++)
					{
						parameters.Add(keys[i], values[i]);
					}

					string debugText = "Flurry Analytics Log Timed Event: (" + eventId + ")[";
					for(int i = 0; i < keys.Count; i++)
					{
						debugText = debugText + "{" + keys[i] + "," + values[i] + "}";
					}
					debugText = debugText + "]";
					UnityEngine.Debug.Log(debugText);

					FlurryAnalytics.Instance().LogTimedEvent(eventId, parameters);
				}
			}
			else UnityEngine.Debug.LogWarning("LogEvent key parameter and value count not maching");
		}
	}

	public void EndTimedEvent(string eventId)
	{
		if(FlurryAnalytics.Instance() != null)
		{
			UnityEngine.Debug.Log("Flurry Analytics Log Timed Event End: (" + eventId + ")");
			FlurryAnalytics.Instance().EndTimedEvent(eventId);
		}
	}	

	public void EndTimedEvent(string eventId, List<string> keys, List<string> values)
	{
		if(FlurryAnalytics.Instance() != null)
		{
			// Same checks and pairing again, with the dictionary going to EndTimedEvent.
			if(keys.Count == values.Count)
			{
				if(keys.Count == 0 || values.Count == 0)
					EndTimedEvent(eventId);
				else
				{
					Dictionary<string, string> parameters = new Dictionary<string, string>();
					for(int i = 0; i < keys.Count; i++)
					{
						parameters.Add(keys[i], values[i]);
					}

					string debugText = "Flurry Analytics Log Timed Event End: (" + eventId + ")[";
					for(int i = 0; i < keys.Count; i++)
					{
						debugText = debugText + "{" + keys[i] + "," + values[i] + "}";
					}
					debugText = debugText + "]";
					UnityEngine.Debug.Log(debugText);

					FlurryAnalytics.Instance().EndTimedEvent(eventId, parameters);
				}
			}
			else UnityEngine.Debug.LogWarning("LogEvent key parameter and value count not maching");
		}
	}
}
