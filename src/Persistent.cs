/*
 * Carries selected stats of an entity across visits to a scene. GameData.LevelEnded collects
 * GetSaveData under the object's name. On a fresh entry to the scene, Awake reads those stats back
 * from GameData's per-scene table.
 */
using UnityEngine;

public class Persistent : MonoBehaviour
{
    public string[] savedVariables;
    private Entity myEntity;

    void Awake()
    {
        myEntity = GetComponent<Entity>();
        // Skipped when loading a saved slot, because the slot snapshot restores the entity
        // instead.
        if (!GameData.loadGame)
        {
            Load(GameData.instance.GetLevelDataFor(name));
        }
    }

    public SerializableDictionary<string, string> GetSaveData()
    {
        SerializableDictionary<string, string> rslt = new SerializableDictionary<string, string>();
        if (savedVariables != null)
        {
            foreach (string saveKey in savedVariables)
            {
                // Stats the entity lacks are left out rather than saved as empty values.
                if (myEntity.HasStat(saveKey))
                {
                    rslt[saveKey] = myEntity.GetStat(saveKey);
                }
            }
        }
        return rslt;
    }

    public void Load(SerializableDictionary<string, string> data)
    {
        if (data == null)
        {
            return;
        }

        if (savedVariables != null)
        {
            foreach (string saveKey in savedVariables)
            {
                // A listed key the entity lacked when the level was saved keeps its current value.
                if (data.ContainsKey(saveKey))
                {
                    myEntity.SetStat(saveKey, data[saveKey]);
                }
            }
        }
    }
}
