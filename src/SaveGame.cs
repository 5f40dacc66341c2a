// Writes and reads objects with BinaryFormatter in files under Application.persistentDataPath.
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class SaveGame
{
	/// <summary>
	/// File.Create replaces any existing file of that name under persistentDataPath.
	/// </summary>
	public static void SaveToFile(object data, string file)
	{
		using (FileStream stream = File.Create(Path.Combine(Application.persistentDataPath, file)))
		{
			new BinaryFormatter().Serialize(stream, data);
		}
	}
	
	/// <summary>
	/// A missing file, unreadable data or any other exception gives null instead of throwing.
	/// </summary>
	public static object LoadFromFile(string file)
	{
		try
		{
			using (FileStream stream = File.OpenRead(Path.Combine(Application.persistentDataPath, file)))
			{
				return new BinaryFormatter().Deserialize(stream);
			}
		}
		catch (System.Exception)
		{
			return null;
		}
	}
	
	public static bool Exists(string file)
	{
		return File.Exists(Path.Combine(Application.persistentDataPath, file));
	}
}
