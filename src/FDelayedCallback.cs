/*
 * Holds an action and its delay; percentComplete reports the elapsed share. For example, a delay
 * of 2 with 0.5 remaining gives 0.75, clamped to 0–1.
 */
using UnityEngine;
using System;

public class FDelayedCallback
{
	public float delayTime;
	public float timeRemaining;

	public Action func;
	
	public FDelayedCallback(Action func, float delayTime)
	{
		this.func = func;
		this.delayTime = delayTime;
		timeRemaining = delayTime;
	}
	
	public float percentComplete
	{
		get
		{
			return Mathf.Clamp01(1 - timeRemaining / delayTime);
		}
	}
}
