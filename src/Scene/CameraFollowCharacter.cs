/*
 * Pans a perspective camera with a followed background, scaled by the size of the view at the
 * character's depth. Start stores the camera position and registers with the background. Each
 * notification runs DoCorrection, which sets the position from the start position each time.
 */
using UnityEngine;

/// <summary>
/// Camera correction depending on the character's position
/// </summary>
public class CameraFollowCharacter : MonoBehaviour, MonoObserver
{
    public MonoObservable backgroundToFollow;

    public GameObject mainCharacterToFocus;

    private Vector3 startPosition;

    public bool isActive = true;

    void Start()
    {
        startPosition = transform.position;
        if(backgroundToFollow != null)
            backgroundToFollow.AddObserver(this);
        camera.depthTextureMode = DepthTextureMode.DepthNormals;
    }

    public void ObserverUpdate(MonoObservable sender, object data)
    {
        DoCorrection();
    }

    private void DoCorrection()
    {
        if (isActive)
        {
            Vector3 distance = mainCharacterToFocus.transform.position - transform.position;
            float dis = System.Math.Abs(distance.magnitude);
            float angle = Vector3.Angle(distance.normalized, transform.forward);
            float newAngle = 90 - angle;
            // dis times sin(90 - angle) is the character's depth along the camera's forward axis,
            // and overallHeight is the view height at that depth.
            float triangleAlpha = dis * Mathf.Sin(Mathf.Deg2Rad*newAngle);
            float overallHeight = 2 * triangleAlpha * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float overallWidth = overallHeight * camera.aspect;
            
            // Aspect cancels: overallWidth*multi equals overallHeight*0.0083. Depth 10 at 60
            // degrees FOV gives height 11.55, so each background unit moves the camera about
            // 0.096.
            float multi          = 0.83f / 100.0f / camera.aspect; // it runs well enough with 16:9 too
            
            float camStartPositionX = startPosition.x;
            float characterX        = -backgroundToFollow.transform.position.x;

            float cameraMoveX = characterX * overallWidth * multi;
            float cameraMoveY = backgroundToFollow.transform.position.y * overallWidth * multi;

            transform.position = new Vector3(camStartPositionX + cameraMoveX, startPosition.y, startPosition.z);
            // Translate defaults to local space, so the vertical move follows the camera's own up
            // axis.
            transform.Translate(0,cameraMoveY,0);
        }
    }
}
