/*
 * Holds a settable elapsed-time value that ResetTimer returns to zero.
 */
using UnityEngine;

public class GameTimer
{
	float time;
		
	public GameTimer ()
	{
	}
	
	public float Time
	{
		get { return time;}
		set { time = value;}
	}
	
	void Start()
	{
		ResetTimer();
	}
	
	public void ResetTimer()
	{
		time = 0;
	}
}
