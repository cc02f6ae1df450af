/*
 * Clears the colour and depth buffers to opaque black in OnPreRender, which Unity calls on scripts
 * attached to a camera before it renders.
 */
using UnityEngine;

public class clear : MonoBehaviour
{
    // Use this for initialization
    void Start() {
    }

    void OnPreRender() {
        Color col = new Color(0f, 0f, 0f, 1f);
        GL.Clear(true, true, col, 1f);
    }

    // Update is called once per frame
    void Update() {
    }

    void OnApplicationQuit() {
    }

    void OnApplicationPause(bool pause) {
    }
}
