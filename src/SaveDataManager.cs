using System.IO;
using UnityEngine;

public class SaveDataManager : MonoBehaviour
{
    public static SaveDataManager Instance;

    public SaveData saveData;

    string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, "save.json"); }
    }

    private void Awake()
    {
        Instance = this;

        saveData = File.Exists(SavePath) ? JsonUtility.FromJson<SaveData>(File.ReadAllText(SavePath)) : new SaveData();
        // The SaveData constructor turns the listener on, and only the Sound setter applies the
        // loaded setting to AudioListener.volume.
        saveData.Sound = saveData.Sound;
        saveData.ResetTemporaryData();
    }

    public void Save()
    {
        File.WriteAllText(SavePath, JsonUtility.ToJson(saveData));
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
            Save();
    }

    private void OnApplicationQuit()
    {
        Save();
    }

    // Restart reloads the scene, which destroys this manager.
    private void OnDestroy()
    {
        Save();
    }
}
