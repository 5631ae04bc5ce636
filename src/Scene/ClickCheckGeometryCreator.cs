using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cameras can be anywhere and the navmesh is fullHD image plane so you cannot click outside the navmesh
/// Therefore we need to place navmesh cubes where the user clicks.
/// Use Ray from Camera position through clicked position on screen to perform collision detection of this geometry.
/// </summary>
public class ClickCheckGeometryCreator : MonoBehaviour
{
    public int boxCount = 100;
    public int boxWidth = 5;

    private List<GameObject> checkBoxes;

	/// <summary>
	/// Runs on every level load and builds a fresh box set under a new parent each time.
	/// </summary>
	private void OnLevelWasLoaded ()
    {
        GameObject gobj = GameObject.Find("NavMesh");
        if (gobj != null)
        {
            // Everything click rays should hit shares the "Click" layer.
            gobj.layer = LayerMask.NameToLayer("Click");
            foreach (Transform t in gobj.transform)
            {
                t.gameObject.layer = LayerMask.NameToLayer("Click");
            }
        }

        GameObject gDepthPlane = GameObject.Find("Depth Check Plane");
        if (gDepthPlane != null)
        {
            // As a trigger, the plane lets boxes pass through instead of stopping them via
            // OnCollisionEnter.
            gDepthPlane.collider.isTrigger = true;
        }

        checkBoxes = new List<GameObject>();

        GameObject parent = new GameObject();
        parent.name = "ClickBoxes";
        parent.transform.position = Vector3.zero;

        // With boxCount 100 and boxWidth 5, i runs from -100 to 95. That gives 40 boxes covering x
        // from -102.5 to 97.5.
        for (int i = -boxCount; i < boxCount; i += boxWidth)
        {
            GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
            go.name = "ClickDetectionBox_" + i;

            go.transform.parent = parent.transform;
            go.layer = LayerMask.NameToLayer("Click");
            go.AddComponent<ClickCheckGeometryUpdater>();

            //hide box (results in no click found for invisible area (color alpha = 0))
            go.renderer.enabled = false;

            //set pos and scale
            go.transform.position = new Vector3((float)i, 0, 100.0f + 100.0f);
            go.transform.rotation = Quaternion.identity;
            // The 0.01 gap keeps neighbours from touching. Contact would stop them in
            // ClickCheckGeometryUpdater.
            go.transform.localScale = new Vector3(boxWidth - 0.01f, 200, 100);

            //add physics: rigidbody and attraction for "falling"
            //freeze all symmetry axis to avoid world rotation
            Rigidbody rg = go.AddComponent<Rigidbody>();
            rg.useGravity = false;
            // Only Z stays free, so a box can only slide toward lower z.
            rg.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY |
                             RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY |
                             RigidbodyConstraints.FreezeRotationZ;
            // The push is applied once. With no gravity it coasts until it hits something or drops
            // below z 20.
            rg.AddForce(new Vector3(0,0,-10000));

            checkBoxes.Add(go);
        }
	}
}
