/*
 * In Awake, instantiates each listed GameObject, keeps the source's name instead of Unity's
 * "(Clone)" suffix and keeps it across scene loads; Start then loads the scene at build index 1.
 */
using System.Collections.Generic;
using QualaTorUnitySDK.GlobalObjects;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Initialize : MonoBehaviour
{
    public List<Object> initializeObjects;
    public List<GameObject> initializeGameObjects;

    void Awake()
    {
        Spawn(initializeGameObjects);
    }

    void Start ()
	{
        SceneManager.LoadScene(1);
	}

    void Spawn(List<GameObject> gameObjects)
    {
        for(int i = 0; i < gameObjects.Count; i++)
        {
            GameObject spawned = Instantiate(gameObjects[i]);
            spawned.name = gameObjects[i].name;
            DontDestroyOnLoad(spawned);
        }
    }
}
