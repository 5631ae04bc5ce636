using UnityEngine;

public class ParticleForceField : MonoBehaviour
{
    public Transform _fieldLocation;
    public float _dragStrength = 0.05f;
    public float _turbulenceStrength = 0.1f;
    public float _vortexStrength = 1.0f;
    public float _gravityStrength = 5.0f;
    public bool _vortexStrengthIsUniform;
    public bool _gravityIsUniform;

    // private fields
    private ParticleSystem _particleSystem;
    private ParticleSystem.Particle[] _particleBuffer;
    
    void Awake()
    {
		// The built-in particleSystem shortcut gives null without the component, which Start then
		// reports.
		_particleSystem = particleSystem;
    }
    
    void Start()
    {
        // This ensures that we have the components we need and thereafter
        // can avoid tedious null checks.
		if(_particleSystem == null)
		{
			Debug.LogError("ParticleForceField applied to gameObject without a ParticleSystem component. The forcefield is therefore disabled.", gameObject);
			enabled = false;
		}
		
        // Validate parameters.
        if (_fieldLocation == null)
        {
            Debug.LogError("ParticleForceField has no fiel location set. The forcefield is therefore disabled.", gameObject);
			enabled = false;
        }
    }

    void LateUpdate()
    {
        if (! _particleSystem)
            return;

        // Allocate particle buffer.
		int maxParticleCount = _particleSystem.particleCount;
        // The buffer only grows and is reused, so no array is allocated while the count stays the
        // same or falls.
        if (_particleBuffer == null || _particleBuffer.Length < maxParticleCount)
            _particleBuffer = new ParticleSystem.Particle[maxParticleCount];

        // Cache properties.
        float dt = Time.deltaTime;
        Vector3 emitterPosition = _fieldLocation.position;
        Vector3 emitterAxis = _fieldLocation.up;
        // Drag is the share of velocity kept per second; Pow(drag, dt) makes this independent of
        // frame rate. Example: strength 0.05 keeps 0.95; at dt 0.02 each frame multiplies by about
        // 0.99897, and 50 frames give 0.95.
        float drag = 1.0f - Mathf.Clamp(_dragStrength, 0, 1);

        // Retrieve current particles.
        _particleSystem.GetParticles(_particleBuffer);

        // Update velocities.
        for (int i = 0; i < maxParticleCount; i++)
        {
            Vector3 velocity = _particleBuffer[i].velocity;
            
            // Compute forces pushing this particle around.
            Vector3 particleToEmitter = emitterPosition - _particleBuffer[i].position;

            // Vortex strength is not uniform (the force is generally stronger when the particle is closer to the emitter).
            Vector3 vortexForceResult = Vector3.Cross(particleToEmitter, emitterAxis);
            // When the flag is false, the cross product is normalized and the push has the same
            // size at any distance; when true, its size grows with the distance from the axis.
            if (!_vortexStrengthIsUniform)
                vortexForceResult.Normalize();

            velocity += _vortexStrength * dt * vortexForceResult;

            // Gravity strength is generally NOT uniform (the force is generally stronger when the particle is closer to the emitter).
            float gravityStrengthResult = _gravityStrength;
            if (!_gravityIsUniform)
                gravityStrengthResult /= Mathf.Max(particleToEmitter.magnitude, 0.1f);
            velocity += gravityStrengthResult * dt * particleToEmitter.normalized;

            // Apply turbulence.
            if (_turbulenceStrength > 0.01f)
            {
                velocity += _turbulenceStrength * Random.insideUnitSphere;
            }

            // Apply drag (per second).
            velocity *= Mathf.Pow(drag, dt);

            _particleBuffer[i].velocity = velocity;
        }

        // Passing the count makes unused buffer slots beyond it be ignored.
        _particleSystem.SetParticles(_particleBuffer, maxParticleCount);
    }
}
