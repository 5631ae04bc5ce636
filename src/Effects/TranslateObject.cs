/*
 * Moves the object away from its starting local position by offsets read from three curves over
 * normalized time, stopping or looping at the end.
 */
using UnityEngine;

public class TranslateObject : MonoBehaviour
{

	public float _duration = 1.0f;
	public float _timeOffset = 0.0f;
	public float _translationMultiplyer = 1.0f;
	
	public AnimationCurve _translationCurveX = AnimationCurve.EaseInOut(0,0, 1,1);
	public AnimationCurve _translationCurveY = AnimationCurve.EaseInOut(0,0, 1,1);
	public AnimationCurve _translationCurveZ = AnimationCurve.EaseInOut(0,0, 1,1);
	
	public bool _loop = false;
	public bool _keepOffset = false;
	
	public bool _translateX = false;
	public bool _translateY = false;
	public bool _translateZ = false;

	float _time = 0.0f;
	Vector3 _basePosition = Vector3.zero;
	
	void Start () 
	{
		_basePosition = transform.localPosition;
		// Dividing by _duration turns the offset into a 0..1 fraction, so _duration must be
		// nonzero.
		_time = _timeOffset / _duration;
	}
	
	void Update () 
	{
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
				// Each loop adds the end-minus-start offset to the base, so the object keeps
				// travelling. A 0-to-1 curve with a multiplier of 2 moves it 2 units further each
				// cycle.
				if (_keepOffset)
				{
					Vector3 offset = EvaluateCurves(1) - EvaluateCurves(0);
					_basePosition += offset;
				}
			}
		}
		// When not looping, the last frame clamps _time to 1, so the object lands exactly at the
		// curve's end.
		Vector3 result = _basePosition + EvaluateCurves(_time);
		transform.localPosition = result;
	}
	
	Vector3 EvaluateCurves(float t)
	{
		float x = _translateX ? _translationCurveX.Evaluate(t) : 0.0f;
		float y = _translateY ? _translationCurveY.Evaluate(t) : 0.0f;
		float z = _translateZ ? _translationCurveZ.Evaluate(t) : 0.0f;
		return new Vector3(x, y, z) * _translationMultiplyer;
	}
}
