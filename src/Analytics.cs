/*
 * Static analytics entry points whose bodies are empty, so every call here does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class Analytics {
	
    public static void Start() {
        
    }
	
	public static void LogEvent(string eventName, bool isTimed, Dictionary<string, string> parameters = null) {
	}
	
	public static void EndTimedEvent(string eventName) {
        
    }
}
