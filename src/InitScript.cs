/*
 * Sets 60 fps and keeps a single persistent copy of each initObjects prefab. Each copy keeps the
 * prefab's name, so later scene loads find it and skip it.
 */
using UnityEngine;

public class InitScript : MonoBehaviour {

    public GameObject[] initObjects;

    void Awake() {
        Application.targetFrameRate = 60;

        foreach( GameObject obj in initObjects ) {
            GameObject other = GameObject.Find(obj.name);
            if( other == null ) {
                GameObject newObj =  (GameObject)Instantiate(obj);
                newObj.name = obj.name;
                DontDestroyOnLoad(newObj);
            }
        }
    }
}
