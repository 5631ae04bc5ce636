/*
 * Hands this object's camera to the snoop key and input systems for drawing and hotspot raycasts.
 * Start looks the systems up on GamePrefab. Update calls Start again each frame until all three
 * are found, then reassigns the camera whenever a system holds a different one.
 */
using UnityEngine;

/// <summary>
/// Game system updater: Updates Mynos Framework specific visuals
/// when a new camera is set.
/// </summary>
public class GameSystemUpdater : MonoBehaviour
{
    private MynosGame game;
    private SnoopKeySystem snoopKeySystem;
    private InputSystem inputSystem;

    void Start()
    {
        GameObject gobj = GameObject.Find("GamePrefab");
        if (gobj != null)
        {
            game            = GameObject.Find("GamePrefab").GetComponent<MynosGame>();
            snoopKeySystem  = game.GetComponent<SnoopKeySystem>();
            inputSystem     = game.GetComponent<InputSystem>();
        }
    }

	void Update ()
    {
        // In the frame a retry succeeds nothing is assigned; assignment starts the next frame.
        if (game == null || snoopKeySystem == null || inputSystem == null)
        {
            Start();
        }
        else
        {
            if (snoopKeySystem.SnoopKeyDrawCamera != this.camera)
            {
                snoopKeySystem.SnoopKeyDrawCamera = this.camera;
            }
            if (inputSystem.HotSpotRayCastCamera != this.camera)
            {
                inputSystem.HotSpotRayCastCamera = this.camera;
            }
        }
	}
}
