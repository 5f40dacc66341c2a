/*
 * Single-instance startup component: the first Awake registers itself, and any later copy destroys
 * its own GameObject. Awake applies the frame cap, the optional debug overlay and low background
 * loading priority. Unless dontLoadGame is set, it then starts GameData and loads the named
 * resources. Start handles social sign-in and achievement preloading. Pausing saves outside the
 * editor. Quitting notifies GameData and restores the time scale.
 */
using System;
using UnityEngine;

public class Bootstrapper : MonoBehaviour
{
    private static Bootstrapper instance;

    public string[] scriptableObjects;
    public bool preloadSounds;
    public bool viewDebugInformation;
    public int fpsCap;

    public bool useSocialPlatform;

    public enum AndroidPlatform { Amazon, Google };
    public static AndroidPlatform currentAndroidPlatform = AndroidPlatform.Google;

    public bool dontLoadGame = false;

    private void Awake()
    {
        if(Bootstrapper.instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        Application.targetFrameRate = fpsCap;

        if(viewDebugInformation)
        {
            GameObject g = new GameObject("Debug");
            g.AddComponent<DebugView>();
        }

        Application.backgroundLoadingPriority = ThreadPriority.Low;

        Bootstrapper.instance = this;
        if(!dontLoadGame)
        {
            GameData.instance.StartGame();
            foreach (string scriptableObject in scriptableObjects)
            {
                // The loaded object is discarded; the call only brings each named asset into
                // memory ahead of use.
                Resources.Load(scriptableObject);
            }
        }
    }

    public string[] materialsWithNullTextures;
    public string[] normalTextures;
    public string[] compressedTextures;

    public static AndroidPlatform GetCurrentAndroidPlatform()
    {
        return currentAndroidPlatform;
    }

    public void ReceivedWarning(string warning)
    {
        // Only the exact string "Memory" triggers unloading of unreferenced assets and a forced
        // collection; any other warning is ignored.
        if(warning == "Memory")
        {
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }

    private void Start()
    {
        if(useSocialPlatform)
        {
            SocialWrapper.Authenticate();
        }

        Achievements.Preload();

    }

    void OnApplicationPause(bool paused)
    {
        if(paused && !Application.isEditor)
        {
            GameData.instance.Save();
        }

        // Runs on every pause and every resume, not only when paused is true.
        UnityEngine.Object[] o = GameObject.FindObjectsOfType(typeof(SkinnedMeshRenderer));
        foreach (SkinnedMeshRenderer r in o)
        {
            // Each Mesh getter returns a copy and each setter writes it back, so this rewrites the
            // vertices, colors and UVs of every skinned mesh in the scene.
            r.sharedMesh.vertices = r.sharedMesh.vertices;
            r.sharedMesh.colors = r.sharedMesh.colors;
            r.sharedMesh.colors32 = r.sharedMesh.colors32;
            r.sharedMesh.uv = r.sharedMesh.uv;
        }
    }

    void OnApplicationQuit()
    {
        GameData.instance.OnApplicationQuit();
        // Resets the time scale to normal on quit.
        Time.timeScale = 1.0f;
    }

}
