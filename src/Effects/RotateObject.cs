/*
 * Rotates the object away from its starting local rotation by angles read from three curves over
 * normalized time, then either stops or loops at the end. Each enabled axis adds its curve value
 * times _rotationMultiplyer in degrees.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour {
	
	public float _duration = 1.0f;
	public float _timeOffset = 0.0f;
	public float _rotationMultiplyer = 360.0f;
	
	public AnimationCurve _rotationCurveX = AnimationCurve.EaseInOut(0,0, 1,1);
	public AnimationCurve _rotationCurveY = AnimationCurve.EaseInOut(0,0, 1,1);
	public AnimationCurve _rotationCurveZ = AnimationCurve.EaseInOut(0,0, 1,1);
	
	public bool _loop = false;
	public bool _keepOffset = false;
	
	public bool _rotateX = false;
	public bool _rotateY = false;
	public bool _rotateZ = false;

	float _time = 0.0f;
	Quaternion _baseOrientation = Quaternion.identity;
	
		
	void Start () 
	{
		_baseOrientation = transform.localRotation;
		// _time is a 0..1 fraction, so an offset of 0.5 with a duration of 1 starts the rotation
		// halfway through.
		_time = _timeOffset / _duration;
	}
	
	void Update () 
	{
		Transform cachedTransform = transform; // Accessing 'transform' is expensive, that's why we cache it.
		_time += Time.deltaTime / _duration;
		if (_time >=1)
		{
			if (!_loop)
			{
				_time = 1;
				enabled = false;
			}
			else
			{
				_time -=1;
				// With _keepOffset, the end-minus-start rotation is folded into the base, so each
				// loop keeps turning. With the default curves and 360, that adds one full turn per
				// loop.
				if (_keepOffset)
				{
					Vector3 offset = EvaluateCurves(1) - EvaluateCurves(0);
					cachedTransform.localRotation = _baseOrientation;
					cachedTransform.Rotate(offset);
					_baseOrientation = transform.localRotation;
				}
			}
		}
		Vector3 result = EvaluateCurves(_time);
		// The rotation is reset to the base before Rotate, so turns do not pile up from frame to
		// frame.
		cachedTransform.localRotation = _baseOrientation;
		cachedTransform.Rotate(result);
	}
	
	Vector3 EvaluateCurves(float t)
	{
		float x = _rotateX ? _rotationCurveX.Evaluate(t) : 0.0f;
		float y = _rotateY ? _rotationCurveY.Evaluate(t) : 0.0f;
		float z = _rotateZ ? _rotationCurveZ.Evaluate(t) : 0.0f;
		return new Vector3(x, y, z) * _rotationMultiplyer;
	}
}
