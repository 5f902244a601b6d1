/*
 * Starts the game application once, then ticks it every frame once it exists.
 */
using UnityEngine;

public class Main : MonoBehaviour {
    void Start () {
        Game.App.Init();
    }
	
    void Update () {
        if (Game.App != null)
            Game.App.OnIdle();
    }
}
