/*
 * Pans this camera with a background like CameraFollowCharacter does, but measures the view size
 * at the scene point under the mouse, then passes the background's position on to its own
 * observers. Start stores the start position and registers with the background, and each
 * notification runs ObserverUpdate.
 */
using UnityEngine;

/// <summary>
/// It's just a camera applying the given effect from fixed cameras in MAIN_PC1.
/// </summary>
public class NavmeshClickCamera : MonoObservable, MonoObserver
{
    public MonoObservable backgroundToFollow;

    private Vector3 startPosition;

    void Start()
    {
        startPosition = transform.position;
        backgroundToFollow.AddObserver(this);
    }

    public void ObserverUpdate(MonoObservable sender, object data)
    {
        Vector3 followPosition = new Vector3();
        if (data is Vector3)
        {
            followPosition = (Vector3)data;
        }

        Vector3 clickMeasure = new Vector3();
        float closestDistance = float.MaxValue;
        // Casts three rays, at the mouse position and 5 pixels to either side, against all layers
        // up to 1000 units, and keeps the nearest hit. With no hit, clickMeasure stays the zero
        // vector, so the view is measured at the world origin.
        for (int i = -1; i < 2; i++)
        {
            Vector3 mousePos = Input.mousePosition;
            mousePos.x += i * 5;

            Ray tapray = camera.ScreenPointToRay(mousePos);

            Debug.DrawRay(tapray.origin, tapray.direction * 500);

            RaycastHit hit_info;
            Physics.Raycast(tapray, out hit_info, 1000, -1);

            Debug.DrawRay(hit_info.point, Vector3.forward, Color.red);

            if (hit_info.collider != null && hit_info.distance < closestDistance)
            {
                clickMeasure = hit_info.point;
                closestDistance = hit_info.distance;
            }
        }
        
        Vector3 distance = clickMeasure - transform.position;
        var dis = System.Math.Abs(distance.magnitude);
        var angle = Vector3.Angle(distance.normalized, transform.forward);
        var newAngle = 90-angle;
        var triangleAlpha = dis * Mathf.Sin(Mathf.Deg2Rad*newAngle);
        var overallHeight = 2*triangleAlpha * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        var overallWidth = overallHeight * camera.aspect;
        
        // As in CameraFollowCharacter, the aspect cancels: each background unit moves the camera
        // by 0.0083 times the view height at that depth.
        float multi          = 0.83f / 100.0f / camera.aspect; // it runs well enough with 16:9 too
        
        float camStartPositionX = startPosition.x;
        float characterX        = -backgroundToFollow.transform.position.x;
        float cameraMove        = characterX * overallWidth * multi;

        transform.position = new Vector3(camStartPositionX + cameraMove, startPosition.y, startPosition.z);

        // Forwards the background position unchanged, or the zero vector when data was not a
        // Vector3.
        NotifyObservers(followPosition);
    }
}
