/*
 * On start, sets the static DataManager.ignoreAnimationEvents to true in the scene named Omake and
 * to false in every other scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StopAnimationEvent : MonoBehaviour
{
    void Start()
    {  
        //　おまけの時はtrueに
        if (SceneManager.GetActiveScene().name == "Omake")
        {
            DataManager.ignoreAnimationEvents = true;
        }
        else
        {
            DataManager.ignoreAnimationEvents = false;
        }
    }
}
