/*
 * Shifts a background opposite to a followed character for a parallax effect and republishes its
 * own new position. Start registers with the character's MonoObservable. Each Vector3 the
 * character publishes runs Move, which stores CurrentCorrection for other scripts and notifies
 * this object's observers. OnDestroy unregisters.
 */
using UnityEngine;

/// <summary>
/// Movement of a background corresponding to movement of character
/// </summary>
[ExecuteInEditMode]
public class BackgroundMove : BackgroundCorrection, MonoObserver
{
    public GameObject characterToFollow;

    public bool keepBorder = true;

    private Vector2 currentCorrection;
    public Vector2 CurrentCorrection { get { return currentCorrection; } }


    protected override void Start()
    {
        base.Start ();

        MonoObservable observable = characterToFollow.GetComponent<MonoObservable>();
        if (observable != null)
        {
            observable.AddObserver(this);
        }
        else
        {
            Debug.LogError("Trying to follow non-observable gameobject! " + gameObject.name);
        }
    }
	
	protected override void Update ()
    {
        base.Update ();
	}



    public void ObserverUpdate(MonoObservable sender, object data)
    {
        if (data is Vector3)
        {
            Vector3 lastPosition = (Vector3)data;
			Move(lastPosition);
        }
    }

    private void Move(Vector3 characterPosition)
    {
        float aspectRatio = 16.0f/9.0f;

        // Only image width beyond 1200 high at 16:9 (about 2133.3) can scroll. resolutionX 2560
        // gives xRange 21.3 and xMulti 1.07, so a character at x 10 moves the background to -10.7.
        // At 1920 the range is clamped to 0 and nothing moves.
        float xRange = (resolutionX-standardHeight*aspectRatio) * 0.05f;
		xRange = Mathf.Max (0,xRange);
        float xMulti = xRange * 0.05f;

        float nextX = -(characterPosition.x * xMulti);

        if (keepBorder)
        {
            nextX       = Mathf.Clamp(nextX, -xRange, xRange);
        }

        // The same applies to height beyond 1200, e.g. 1400 gives yRange 10 and yMulti 0.5.
        float yRange = (resolutionY-standardHeight) * 0.05f;
		yRange = Mathf.Max (0,yRange);
        float yMulti = yRange * 0.05f;

        float nextY = -(characterPosition.y * yMulti);

        if (keepBorder)
        {
            nextY       = Mathf.Clamp(nextY, -yRange, yRange);
        }

		transform.position = new Vector3 (nextX, nextY, transform.position.z);

        currentCorrection = new Vector2(nextX, nextY);

        NotifyObservers(new Vector3(nextX, nextY, transform.position.z));
    }

    public void OnDestroy()
    {
        if (characterToFollow != null && characterToFollow.GetComponent<MonoObservable>() != null)
        {
            characterToFollow.GetComponent<MonoObservable>().RemoveObserver(this);
        }
    }
}
