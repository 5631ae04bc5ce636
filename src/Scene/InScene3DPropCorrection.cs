/*
 * Repositions a prop in a perspective scene so it moves with an orthographically rendered
 * background, and in the editor can write its transform to a text file. Start records the base,
 * camera and background positions and finds the movement system. The first Update registers with
 * the background's MonoObservable. After that each Vector3 the background publishes runs
 * ObserverUpdate, which rebuilds the position from startPosition through CalculateCorrection.
 * OnDestroy unregisters.
 */
using UnityEngine;

/// <summary>
/// Corrects prop movement and uses information from editor camera position
/// It adds movement depending on angle an beseel strahlen saetze
/// This script updates only the movement and leaves scaleing to the 2D script.
/// </summary>
[ExecuteInEditMode]
public class InScene3DPropCorrection : MonoBehaviour, MonoObserver
{
    public GameObject cameraBelongingTo;
    public GameObject backgroundToFollow;

    public bool saveTransformData;

    public bool editorToIngamePosition;

	public float ortographicBackgroundCamSize = 60;

    private bool firstUpdate = true;

    /// <summary>
    /// This is the base the correction adds offsets to. ObserverUpdate shifts it while the entity
    /// walks, and SetBasePosition replaces it.
    /// </summary>
    public Vector3 startPosition;

    private Vector3 cameraStartPosition;
    private Vector3 followerStartPosition;

    private Vector3 propPositionOnDisable;

    /// <summary>
    /// This holds the position after the last correction applied while the entity was moving.
    /// </summary>
    private Vector3 positionOnLastObserverUpdate;

    private Vector3 lastPosition;
    private Vector3 lastRotation;
    private Vector3 lastScale;

    /// <summary>
    /// -1 means there is no EntityComponent, and ObserverUpdate then skips the movement system
    /// query.
    /// </summary>
    private int entityID = -1;
    private IMovementSystem movementSystem;

    /// <summary>
    /// Setting all three together keeps the next moving update from counting this jump as the
    /// entity's own movement.
    /// </summary>
    public void  SetBasePosition(Vector3 position)
    {
        transform.position       = position;
        startPosition            = position;
        positionOnLastObserverUpdate = position;
    }

    public Vector3 GetBasePosition ()
    {
        return startPosition;
    }

    protected virtual void Start()
    {
        startPosition   = transform.localPosition;
        lastPosition    = transform.localPosition;
        lastRotation    = transform.localRotation.eulerAngles;
        lastScale       = transform.localScale;
        positionOnLastObserverUpdate = transform.position;

        cameraStartPosition = cameraBelongingTo.transform.position;
        followerStartPosition = backgroundToFollow.transform.position;

        // Requires an object named GamePrefab with a MynosGame; otherwise the lookup throws a
        // NullReferenceException.
        movementSystem = GameObject.Find("GamePrefab").GetComponent<MynosGame>().SystemManager.GetSystemDerivedFrom<IMovementSystem>();

        EntityComponent entityComponent = gameObject.GetComponent<EntityComponent>();
        entityID = (entityComponent == null) ? -1 : entityComponent.EntityId;
    }

    protected void OnDestroy()
    {
        // unregister:
        // InScene3DPropCorrection -> observer
        // background -> observable
        if (backgroundToFollow != null)
        {
            MonoObservable observable = backgroundToFollow.GetComponent<MonoObservable>();
            if (observable != null)
            {
                observable.RemoveObserver(this);
            }
        }
    }

    protected virtual void Update()
    {
        // only execute one time
        if (firstUpdate)
        {
            // The flag is cleared before the null check, so a missing background is logged once
            // and registration is not retried.
            firstUpdate = false;
            if (backgroundToFollow == null)
            {
                Debug.LogError("No background to follow specified for prop: " + gameObject.name);
                return;
            }

            MonoObservable observable = backgroundToFollow.GetComponent<MonoObservable>();
            if (observable != null)
            {
                // register: InScene3DPropCorrection -> observer
                // background -> observable
                // this script will be updated when the background moves
                observable.AddObserver(this);
            }
            else
            {
                Debug.LogError("Trying to follow non-observable gameobject!");
            }
        }

        // save changed values
        if (saveTransformData && Application.isEditor)
        {
            // Compares with the values from the last save, so a file is written only on frames
            // where the transform changed.
            if (!lastPosition.Equals(transform.localPosition) ||
                !lastScale.Equals(transform.localScale) ||
                !lastRotation.Equals(transform.localRotation.eulerAngles))
            {
                string objectName = gameObject.name;
                SaveCurrentTransform(objectName);

                lastPosition = transform.localPosition;
                lastRotation = transform.localRotation.eulerAngles;
                lastScale = transform.localScale;
            }
        }
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
        propPositionOnDisable = transform.position;
    }

    public void ObserverUpdate(MonoObservable sender, object data)
    {
        // While the entity moves, its movement since the last correction is added to
        // startPosition, so the correction, which rebuilds from the base, does not undo the walk.
        // For example, base x 5, last corrected x 6 and current x 6.5 give base 5.5.
        bool isMoving = entityID >= 0 && movementSystem.IsMoving(entityID);
        if (isMoving)
        {
            startPosition += transform.position - positionOnLastObserverUpdate;
        }

        if(data is Vector3)
        {
            Vector3 followPosition = (Vector3)data;

            if (enabled)
            {
                // update is still called when the prop is disbaled.
                // therefore we need to save the position when the prop gets disabled
                // and set it back when prop gets enabled again.
                transform.position = CalculateCorrection(followPosition);
            }
        }

        if (isMoving)
        {
            // This is stored after the correction, so the next delta measures only movement made
            // after it.
            positionOnLastObserverUpdate = transform.position;
        }
    }

    private Vector3 CalculateCorrection(Vector3 followPosition)
    {
        // Uses the same view-size computation as the camera scripts: depth along the camera's
        // forward axis times 2 tan(half FOV) gives the visible height at the prop's depth.
        Vector3 distance = transform.position - cameraBelongingTo.transform.position;
		var dis = System.Math.Abs(distance.magnitude);
		var angle = Vector3.Angle(distance.normalized, cameraBelongingTo.transform.forward);
		var newAngle = 90-angle;
		var triangleAlpha = dis * Mathf.Sin(Mathf.Deg2Rad*newAngle);
		var overallHeight = 2*triangleAlpha * Mathf.Tan(cameraBelongingTo.camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
		var overallWidth = overallHeight * cameraBelongingTo.camera.aspect;

        float rotAngle = transform.rotation.eulerAngles.x * Mathf.Deg2Rad;

        float camCurrentPosX = cameraBelongingTo.transform.position.x;
        float propPosXOnStudio = startPosition.x;

        float backgroundFollowerPositionX = followPosition.x;

        float nextX;
        if (editorToIngamePosition)
        {
            // The factor maps background units to units at the prop's depth, because the
            // orthographic camera shows size*2 high and that times aspect wide. Width 20, size 60
            // and aspect 16/9 give 0.094, so a shift of -10.7 moves the prop -1.0. This branch
            // uses the shift since the background's start; the other branch uses its absolute x.
            nextX = camCurrentPosX + propPosXOnStudio + (overallWidth / (ortographicBackgroundCamSize * 2.0f * cameraBelongingTo.camera.aspect)) * (backgroundFollowerPositionX - followerStartPosition.x);
        }
        else
        {
            nextX = camCurrentPosX + propPosXOnStudio + (overallWidth / (ortographicBackgroundCamSize * 2.0f * cameraBelongingTo.camera.aspect)) * backgroundFollowerPositionX;
        }

        float propPosYOnStudio = startPosition.y;
        float camCurrentPosY = cameraBelongingTo.transform.position.y;
        float camStartPosY = cameraStartPosition.y;

        float backgroundFollowerPositionY = followPosition.y;
        float backgroundFollowerStartPosY = followerStartPosition.y;

        // The vertical background shift is split by the prop's X rotation: at 0 degrees all goes
        // to Y, and at 90 all goes to Z, which below also reads followPosition.y. Both axes add
        // the camera's movement since Start.
        float nextY = propPosYOnStudio +
                      (camCurrentPosY - camStartPosY) +
                      Mathf.Cos(rotAngle) * (overallHeight / (ortographicBackgroundCamSize * 2.0f)) * (backgroundFollowerPositionY - backgroundFollowerStartPosY);

        float propPosZOnStudio = startPosition.z;
		float camCurrentPosZ = cameraBelongingTo.transform.position.z;
		float camStartPosZ = cameraStartPosition.z;
		
        float backgroundFollowerPositionZ = followPosition.y;
		float backgroundFollowerStartPosZ = followerStartPosition.y;

        float nextZ = propPosZOnStudio +
                      (camCurrentPosZ - camStartPosZ) +
                      Mathf.Sin(rotAngle) * (overallHeight / (ortographicBackgroundCamSize * 2.0f)) * (backgroundFollowerPositionZ - backgroundFollowerStartPosZ);

        Vector3 newPosition = new Vector3(nextX, nextY, nextZ);

        return newPosition;
    }

    /// <summary>
    /// Writes the local position, Euler rotation and scale, each heading followed by x, y and z on
    /// separate lines, to Transforms/&lt;name&gt;.txt under the data path, replacing any file of
    /// that name.
    /// </summary>
    void SaveCurrentTransform(string name)
    {
        string properties = string.Empty;

        properties += "Position\n";
        properties += transform.localPosition.x + "\n";
        properties += transform.localPosition.y + "\n";
        properties += transform.localPosition.z + "\n";
        properties += "Rotation\n";
        properties += transform.localRotation.eulerAngles.x + "\n";
        properties += transform.localRotation.eulerAngles.y + "\n";
        properties += transform.localRotation.eulerAngles.z + "\n";
        properties += "Scale\n";
        properties += transform.localScale.x + "\n";
        properties += transform.localScale.y + "\n";
        properties += transform.localScale.z + "\n";

        string path = Application.dataPath + "/Transforms";
        if (!System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }

        System.IO.FileStream stream = System.IO.File.Create(path + "/" + name + ".txt");
        System.IO.StreamWriter writer = new System.IO.StreamWriter(stream);
        writer.Write(properties);

        writer.Flush();
        writer.Close();
    }
}
