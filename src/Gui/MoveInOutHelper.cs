/*
 * Slides this object's local position between its usual position and fadePosition over
 * secondsToMove seconds. FadeIn moves from fadePosition to the usual position, and FadeOut moves
 * the other way. Update advances a progress value from 0 to 1 and sets IsFadedIn or IsFadedOut
 * when it reaches 1. Both flags stay false while a move is running or after Stop.
 */
using UnityEngine;

public class MoveInOutHelper: MonoBehaviour {
	public float secondsToMove = 1;
	
	
	public Vector3 fadePosition;
	public bool startsAtFadePosition = false;
	public bool staticStartPosition = false;
	
	private Vector3 usualPosition;
	
	bool isFadingIn;
	bool isFadingOut;
	bool isFadedIn;
    bool isFadedOut;
    float timePassed;
    
    public bool IsFadedIn
    {
    	get
    	{
    		return isFadedIn;
    	}
    }
    public bool IsFadedOut
    {
    	get
    	{
    		return isFadedOut;
    	}
    }
	
	// Use this for initialization
	protected void Start () {
		
		usualPosition = transform.localPosition;

		isFadedOut = !startsAtFadePosition;
		isFadedIn = startsAtFadePosition;
		if(startsAtFadePosition)
			transform.localPosition = fadePosition;
	}
	
	// Update is called once per frame
	protected void Update () {
		if(isFadingIn)
        {
			// Progress grows by the frame's share of secondsToMove; with 1 second at 0.02 seconds
			// per frame, it reaches 1 after 50 frames. Lerp clamps, so an overshoot lands exactly
			// on the target.
			timePassed += Time.deltaTime / secondsToMove;
			
			Vector3 pos = Vector3.Lerp(fadePosition, usualPosition, timePassed);
			transform.localPosition = pos;
			if(timePassed >= 1)
			{
				isFadingIn = false;
                isFadedIn = true;
			}
		}else if(isFadingOut)
        {
			timePassed += Time.deltaTime / secondsToMove;
			
			Vector3 pos = Vector3.Lerp(usualPosition, fadePosition, timePassed);
			transform.localPosition = pos;
			if(timePassed >= 1)
			{
				isFadingOut = false;
				isFadedOut = true;
			}
		}
	}
	
	public void FadeIn()
	{
		// If a move is interrupted, the object jumps to fadePosition so the fade-in starts from
		// its proper origin.
		if(IsMoving())
		{
			transform.localPosition = fadePosition;
		}
		
		isFadingIn = true;
		isFadingOut = false;
		timePassed = 0;
		
		isFadedOut = false;
		isFadedIn = false;
	}
	public void FadeOut()
	{
		// If a move is interrupted, the object snaps to usualPosition. Otherwise, unless
		// staticStartPosition is set, the current position becomes the usual position that a later
		// FadeIn returns to.
		if(IsMoving())
		{
			transform.localPosition = usualPosition;
		}
		else if(!staticStartPosition)
		{
			usualPosition = transform.localPosition;
		}
		
		isFadingOut = true;
		isFadingIn = false;
		timePassed = 0;
		
		isFadedOut = false;
		isFadedIn = false;
	}
	
	public bool IsMoving()
	{
		return isFadingIn || isFadingOut;
	}
	/// <summary>
	/// Freezes the object where it is and leaves both faded flags unchanged.
	/// </summary>
	public void Stop()
	{
		isFadingIn = false;
		isFadingOut = false;
	}
}
