/*
 * Scrolls a tiled background sideways at a constant speed, wrapping after one tile width,
 * optionally offset by the horizontal correction of a BackgroundMove. In play mode Start clones
 * the object into child tiles on each side. FixedUpdate moves the parent, and the children follow.
 */
using UnityEngine;

/// <summary>
/// Background movement script for infinite loops, for example: sea, forest, desert
/// </summary>
[ExecuteInEditMode]
public class BackgroundMoveInfinite : BackgroundCorrection
{
    public BackgroundMove backgroundToSynchronizeWith;

    public float speed = 10.0f;

    public int copieOnEachSide = 1;

    private float basePosition;
    private float movedDistance = 0;

    protected override void Start ()
    {
        base.Start ();

        basePosition = transform.position.x;

        if (Application.isPlaying)
        {
            GameObject copy = (Instantiate(gameObject) as GameObject);
            // The script is removed from the template at once, so tiles cloned from it do not run
            // it and spawn tiles of their own.
            DestroyImmediate(copy.GetComponent<BackgroundMoveInfinite>());

            for (int i = -copieOnEachSide; i <= copieOnEachSide; i++)
            {
                if (i != 0)
                {
                    GameObject newCopy = (Instantiate(copy) as GameObject);
                    newCopy.name = "Copy of " + gameObject.name;
                    newCopy.transform.parent = transform;
                    // Tiles are 10 local units apart. At the resolutionX/100 X scale that
                    // BackgroundCorrection sets, that is resolutionX/10 world units, the same as
                    // stepSize in FixedUpdate.
                    newCopy.transform.localPosition = new Vector3 (10*i,0,0);
                    newCopy.transform.localRotation = Quaternion.identity;
                    newCopy.transform.localScale = Vector3.one;
                }
            }

            Destroy(copy);
        }
    }


    protected override void Update ()
    {
        base.Update ();
	}

    public void FixedUpdate()
    {
        movedDistance += speed * Time.fixedDeltaTime;

        float nextPosition = basePosition;

        if (backgroundToSynchronizeWith != null)
        {
            nextPosition += backgroundToSynchronizeWith.CurrentCorrection.x;
        }

        transform.position = new Vector3 (nextPosition + movedDistance,
                                          transform.position.y,
                                          transform.position.z);

        // Wrapping by one tile width, e.g. 192 for resolutionX 1920, leaves the row of copies
        // covering the same positions after the jump.
        float stepSize = resolutionX*0.1f;
        if (movedDistance >= stepSize)
        {
            movedDistance -= stepSize;
        }
        else if (movedDistance <= -stepSize)
        {
            movedDistance += stepSize;
        }
    }
}
