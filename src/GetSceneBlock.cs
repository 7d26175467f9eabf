/*
 * Publishes the last enabled instance and its scene block transforms statically, and clears it on
 * disable.
 */
using UnityEngine;

public class GetSceneBlock : MonoBehaviour {

     public static GetSceneBlock Instance;

     public Transform[] sceneBlockTranArray;
    void OnEnable()
    {
        Instance = this;
    }
    void OnDisable()
    {
        Instance = null;
    }
	
	
}
