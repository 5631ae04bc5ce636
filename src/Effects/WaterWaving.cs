/*
 * Bobs an object up and down by summing several sine waves and, when the component is disabled,
 * keeps running until the object has glided back to its start position. OnDisable and Update share
 * the disabling flag. The first disable re-enables the component and switches Update into return
 * mode. The second disable, raised by Update itself, clears the flag.
 */
using UnityEngine;

/// <summary>
/// Waterwaving effect for the boat object
/// </summary>
public class WaterWaving : MonoBehaviour
{
    public GameObject wavingObject;

    public float _Direction_Angle = 4.7f;

    public float _Wave_Amplitude = 0.2f;
    public float _Wave_Speed = 0.5f;
    public float _Wave_Frequency = 1f;

    /// <summary>
    /// For each wave, x and y form a direction rotated by _Direction_Angle, z scales both the
    /// frequency and the time speed, and w scales the amplitude.
    /// </summary>
    public Vector4[] WaveData = {
        new Vector4(0f  , 1.0f, 1.0f, 0.2f),
        new Vector4(1f  , 0.0f, 0.5f, 0.7f),
        new Vector4(0.5f, 0.5f, 0.7f, 0.3f),
        new Vector4(1f  , 0.8f, 1.3f, 0.4f),
        new Vector4(0.1f, 0.7f, 0.4f, 0.1f)
    };

    private Vector3 startPosition;

    private bool disabling = false;

    /// <summary>
    /// Re-enabling cancels the disable. Update later sets enabled to false once the object is
    /// within 0.01 of the start, which runs this again and resets the flag.
    /// </summary>
    void OnDisable()
    {
        if(!disabling)
        {
            disabling = true;
            enabled = true;
        }
        else
        {
            disabling = false;
        }
    }

    void Start()
    {
        startPosition = wavingObject.transform.position;
    }

    void Update()
    {
        if (!disabling)
        {
            float height = 0;

            float sinDir = Mathf.Sin(_Direction_Angle);
            float cosDir = Mathf.Cos(_Direction_Angle);
            for (int i = 0; i < WaveData.Length; i++)
            {
                Vector2 direction = new Vector2(cosDir*WaveData[i].x-sinDir*WaveData[i].y, sinDir*WaveData[i].x+cosDir*WaveData[i].y);
                float frequency = WaveData[i].z * _Wave_Frequency;
                float amplitude = _Wave_Amplitude * WaveData[i].w;

                // The summed height is subtracted from the start Y, so a positive sum lowers the
                // object.
                float appliedHeight = amplitude*calcWaveHeight(
                    direction,
                    new Vector2(wavingObject.transform.position.x, wavingObject.transform.position.y),
                    frequency,
                    WaveData[i].z,
                    _Wave_Speed
                );

                height += appliedHeight;
            }

            wavingObject.transform.position = startPosition - new Vector3(0,height,0);
        }
        else
        {
            Vector3 returnVelocity = (wavingObject.transform.position - startPosition);
            if (returnVelocity.magnitude < 0.01f)
            {
                enabled = false;
            }
            else
            {
                // The step is min(frame time, remaining distance) times _Wave_Amplitude, e.g. 0.02
                // s and amplitude 0.2 move 0.004 per frame.
                wavingObject.transform.position -= returnVelocity.normalized * Mathf.Min(Time.deltaTime, returnVelocity.magnitude) * _Wave_Amplitude;
            }
        }
    }

    /// <summary>
    /// alpha is the dot product of two unit vectors, used directly as radians, and l is sin(alpha)
    /// times the distance from the origin. The phase advances by wavetime*3*timeMulti per second,
    /// e.g. z 1.0 and speed 0.5 give 1.5.
    /// </summary>
    private float calcWaveHeight(Vector2 direction, Vector2 inputPosition, float frequency, float wavetime, float timeMulti)
    {
        float alpha = Vector2.Dot(direction.normalized, inputPosition.normalized);
        float l = Mathf.Sin(alpha) * inputPosition.magnitude;

        return Mathf.Sin(l*frequency+wavetime*Time.time*3*timeMulti);
    }
}
