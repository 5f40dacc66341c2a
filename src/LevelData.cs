// One level's saved objects: object name to its saved variables.
using System;

[Serializable]
public class LevelData
{
	public SerializableDictionary<string, SerializableDictionary<string, string>> data;
}
