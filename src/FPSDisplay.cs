using System;
using UnityEngine;

public class FPSDisplay : MonoBehaviour {
    private float accum = 0.0f; // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    private float timeleft; // Left time for current interval
    private string format;

	public float updateInterval = 0.5f;

	private Rect displayRect = new Rect(10, 10, 200, 30);

	private void Start()
	{
		timeleft = updateInterval;  
	}

	private void Update()
	{
		if(Debug.isDebugBuild)
		{
			timeleft -= Time.deltaTime;
			// Adds this frame's rate scaled by time scale, so a 0.02 s frame at scale 1 adds 50;
			// the value shown is the mean of these.
			accum += Time.timeScale/Time.deltaTime;
			++frames;

			// Interval ended - update GUI text and start new interval
			if( timeleft <= 0.0 )
			{
				// display two fractional digits (f2 format)
				float fps = accum/frames;
				format = System.String.Format("{0:F2} FPS",fps);
				timeleft = updateInterval;
				accum = 0.0f;
				frames = 0;
			}
		}
	}

	private void OnGUI()
	{
		GUI.Label(displayRect, format);
	}
}
