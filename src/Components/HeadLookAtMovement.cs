using UnityEngine;

public class HeadLookAtMovement : MonoBehaviour {
    //componenet of the animated character to determine when to look
    public Animation animationComponentOfEntityWithHeadAttached;

    // head to turn
    public Transform head;

    // object to follow
    public Transform objectToLookAt;

    //to allow bending the head on a horizontal line
    public Transform character;
    private Vector3 rotationOffset;
    private Vector3 startRotationLocal;
    private Vector3 lastRotation;

    private bool characterInSight = false;

    /// <summary>
    /// Hysteresis: once in sight, the target stays in sight up to maxDistance * 1.15 (100 gives
    /// 115). This stops the head from flickering at the edge.
    /// </summary>
    private const float percentageTolerance = 1.15f;

    // stop turning if distance to object is greater than this value
    public float maxDistance = 100.0f;

    // max move turn Angle
    public float maxYAngleMovement = 120;
    // max stop turn Angle
    public float maxYAngleLooking = 220;

    //only turn, if this animation plays, empty means no restriction
    public string onlyTurnIfThisAnimationIsActive = "idle";

    // rotation speed
    public float rotationSpeed = 200.0f;

    //offset correction for the head rotation
    public Vector3 rotationCorrectionOffset = new Vector3(0, 0, 0);

    //decides up to which angle, the head will move back to origin and stop long alignment of the head joint to face the character after the times of looking at the object
    public float toleranceAngleForBackMovement = 2.0f;

    //uses the automatic forward vector
    public bool useAutoHeadForward = true;

    private bool markedForDisable = false;
    private bool currentlyDisabling = false;

    private bool onStandardMovement = true;

	// Use this for initialization
	void Start () {
        // The head's offset from the character is re-applied after LookAt, so the head's rest pose
        // is kept.
        rotationOffset = head.rotation.eulerAngles - character.rotation.eulerAngles;
        startRotationLocal = head.localRotation.eulerAngles;
        lastRotation = head.rotation.eulerAngles;
	}

    void OnEnable() {
        // If OnDisable forced the component back on, the captured pose is kept. Otherwise it is
        // captured again from the current pose.
        if (!currentlyDisabling) {
        rotationOffset = head.rotation.eulerAngles - character.rotation.eulerAngles;
        startRotationLocal = head.localRotation.eulerAngles;
        lastRotation = head.rotation.eulerAngles;
            markedForDisable = false;
        } else {
            currentlyDisabling = false;
        }
    }

    void OnDisable() {
        // A disable while the head is turned away is deferred. The component re-enables itself,
        // turns the head back, then disables itself in LateUpdate.
        if (!onStandardMovement) {
            currentlyDisabling = true;
            markedForDisable = true;
            enabled = true;
        }
    }
	
	// Update is called once per frame
	void LateUpdate () {

        // This is the pose the animation gave this frame. The head snaps back to it once it has
        // returned within tolerance.
        Vector3 currentRotation = head.rotation.eulerAngles;
        Vector3 currentLocalRotation = head.localRotation.eulerAngles;
        // An empty animation name removes the restriction.
        if (!markedForDisable && 
            (animationComponentOfEntityWithHeadAttached.IsPlaying(onlyTurnIfThisAnimationIsActive) || onlyTurnIfThisAnimationIsActive == string.Empty)) {
            if (!characterInSight && Vector3.Distance(head.position, objectToLookAt.position) <= maxDistance || //only check Character is in sight-distance, if the character isn't already in sight
                characterInSight && Vector3.Distance(head.position, objectToLookAt.position) <= maxDistance * percentageTolerance) {//if character is in sight, increase looking distance by tolerance
                
                Vector3 rotationBeforeLookAt = head.rotation.eulerAngles;
                head.LookAt(objectToLookAt.position);
                
                
                //get angle in Y Axis between character and head normal vector
                float angleY = Vector2.Angle(new Vector2(character.forward.x, character.forward.z), new Vector2(head.forward.x, head.forward.z));

                //add head offset to calculate proper lookAt angle
                
                if (useAutoHeadForward) {
                    head.Rotate(rotationOffset + rotationCorrectionOffset);
                } else {
                    head.Rotate(rotationCorrectionOffset);
                }
                

                // The limits are full cones and are halved here: 120 allows 60 degrees to either
                // side.
                if (angleY <= maxYAngleMovement / 2.0f) {
                    characterInSight = true;
                    onStandardMovement = false;
                } else if (characterInSight && angleY <= maxYAngleLooking / 2.0f) {
                    head.rotation = Quaternion.Euler(lastRotation);
                } else {
                    head.rotation = Quaternion.Euler(rotationBeforeLookAt);
                    characterInSight = false;
                }
            } else {
                // disable looking on character once a point is reached far away from the character
                characterInSight = false;
            }
        } else {
            characterInSight = false;
        }

        // Normalizing makes 350 - 10 become -20 rather than 340, so the head turns the short way.
        Vector3 difference = head.rotation.eulerAngles - lastRotation;
        difference = NormalizeAngle(difference);
        
        
        
        Vector3 direction = difference.normalized;
        // Each axis turns at most rotationSpeed * deltaTime per frame. At 200 degrees per second
        // and 60 fps, that is about 3.3 degrees.
        difference.x = Mathf.Clamp(Mathf.Abs(difference.x * direction.x), 0, rotationSpeed * Time.deltaTime) * Mathf.Sign(difference.x);
        difference.y = Mathf.Clamp(Mathf.Abs(difference.y * direction.y), 0, rotationSpeed * Time.deltaTime) * Mathf.Sign(difference.y);
        difference.z = Mathf.Clamp(Mathf.Abs(difference.z * direction.z), 0, rotationSpeed * Time.deltaTime) * Mathf.Sign(difference.z);
        
        Vector3 newRotation = lastRotation + difference;
        head.rotation = Quaternion.Euler(newRotation);

        if (onStandardMovement || (!characterInSight &&
            Mathf.Abs(Quaternion.Angle(head.localRotation, Quaternion.Euler(currentLocalRotation))) <= toleranceAngleForBackMovement) ||
            markedForDisable && Mathf.Abs(Quaternion.Angle(head.localRotation, Quaternion.Euler(currentLocalRotation))) <= toleranceAngleForBackMovement) {
            //if the character is out of sight, already turned head in lookAt position and then back to front facing character with Tolerance angleOffset
            onStandardMovement = true;
            // Back at the animation pose, which ends any deferred disable.
            head.rotation = Quaternion.Euler(currentRotation);
            if (markedForDisable) {
                markedForDisable = false;
                currentlyDisabling = false;
                enabled = false;
            }
        }

        // Next frame's limited turn starts from this rotation.
        lastRotation = head.rotation.eulerAngles;
	}

    //normalizes angle between pm 180 degrees
    private Vector3 NormalizeAngle(Vector3 toNormalize) {
        // The while loops also fold values several turns out, e.g. 900 becomes 180.
        for (int i = 0; i < 3; i++) {
            while (toNormalize[i] > 180.0f) {
                toNormalize[i] = toNormalize[i] - 360.0f;
            }
            while (toNormalize[i] < -180.0f) {
                toNormalize[i] = toNormalize[i] + 360.0f;
            }
        }
        return toNormalize;
    }
}
