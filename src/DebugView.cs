/*
 * On-screen debug overlay that Bootstrapper adds when viewDebugInformation is on. Update counts
 * frames and computes an average FPS over each fpsUpdateFrequency window. OnGUI draws a box with
 * the FPS and every key set through the static Add and Set, plus a button that hides it and one
 * that shows it again. The static calls write to the most recently awakened instance and do
 * nothing before one exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugView : MonoBehaviour
{
    private float elapsedTime;
    private int frames;
    //We can't get frame rates in < 1 second
    public float fpsUpdateFrequency = 1.0f;
    public Vector2 position = new Vector2(10.0f, 10.0f);
    private float fps;
    private bool hidden;
    private Dictionary<string, string> debugData;


    private static DebugView _instance;

    private void Awake()
    {
        _instance = this;
        // Places the 200-pixel-wide box 10 pixels from the right screen edge.
        position = new Vector2(Screen.width - 210, 10);
    }

    public static void Add(string key, int value)
    {
        if(_instance == null)
        {
            return;
        }
        if(_instance.debugData == null)
        {
            _instance.debugData = new Dictionary<string, string>();
        }
        if(_instance.debugData.ContainsKey(key))
        {
            // Add treats the stored text as an integer and accumulates: Add("hits", 2) twice
            // stores "4". If the key was Set to non-numeric text, int.Parse throws.
            int current = int.Parse(_instance.debugData[key]);
            current += value;
            Set(key, current.ToString());
        }
        else
        {
            Set(key, value.ToString());
        }

    }

    public static void Set(string key, string value)
    {
        if (_instance == null)
        {
            return;
        }
        if (_instance.debugData == null)
        {
            _instance.debugData = new Dictionary<string, string>();
        }
        if (_instance.debugData.ContainsKey(key))
        {
            _instance.debugData[key] = value;
        }
        else
        {
            _instance.debugData.Add(key, value);
        }
    }

  

    void Update()
    {
        elapsedTime += Time.deltaTime;
        frames++;
        if(elapsedTime > fpsUpdateFrequency)
        {
            // Average over the window: 61 frames in 1.01 s gives 60.40. The counters then restart
            // for the next window.
            fps = frames / elapsedTime;
            frames = 0;
            elapsedTime = 0.0f;
        }
    }
    void OnGUI()
    {
        if (!hidden)
        {
            int lines = 0;
            if (debugData != null)
            {
                lines = debugData.Count;
            }
            // One 23-pixel row for the FPS line plus one for each entry.
            int height = 23 + (lines * 23);
            int width = 200;
            GUI.Box(new Rect(position.x, position.y, width, height), string.Empty);
            GUI.Label(new Rect(position.x + 3, position.y + 3, 100, 20), "FPS: " + fps.ToString("00.00"));
            if (GUI.Button(new Rect(position.x + width - 28, position.y + 3, 25, 20), "X"))
            {
                hidden = true;
            }

            if (debugData != null)
            {
                int i = 0;
                // Rows follow the dictionary's enumeration order, which is not sorted by key.
                foreach (string key in debugData.Keys)
                {
                    GUI.Label(new Rect(position.x + 3, position.y + 20 + (i * 23), width, 20), key + ": " + debugData[key]);
                    i++;
                }
            }
        }
        else
        {
            // While hidden, only this small button at the box's corner is drawn.
            if(GUI.Button(new Rect(position.x, position.y, 20, 20), "O"))
            {
                hidden = false;
            }
        }
    }
}
