/*
 * In the editor only, lets the game run while unfocused as long as this component lives, then
 * turns that off when it is destroyed.
 */
using UnityEngine;

public class PreventBackgroundPause : MonoBehaviour
{
    void Start()
    {
        if (Application.isEditor) Application.runInBackground = true;
    }

    void OnDestroy()
    {
        if (Application.isEditor) Application.runInBackground = false;
    }

}
