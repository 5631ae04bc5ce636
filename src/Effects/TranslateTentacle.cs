/*
 * Moves the object along a path through the world positions of the _keys Transforms and turns it
 * to face its direction of travel. Start builds the curves, in seconds, from the start position to
 * the last key unless _doneEditing is set. Each Update refreshes one curve key from a Transform's
 * current position, then evaluates the curves. _keys needs at least one entry.
 */
using UnityEngine;

public class TranslateTentacle : MonoBehaviour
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

	public Transform[] _keys;
	public float[] _keyTime;
	public bool _doneEditing = false;
	
	void Start () 
	{	
		_basePosition = transform.position;
		_time = _timeOffset;
		
		// Each curve runs from the current position at time 0 to the last key at _duration, and
		// the other keys are inserted at their _keyTime times. Resizing _keyTime to match _keys
		// fills any added entries with 0.
		if (!_doneEditing)
		{
		
			Vector3 lastKey = _keys[_keys.Length-1].position;
			
			_translationCurveX = AnimationCurve.EaseInOut(0,transform.position.x, _duration,lastKey.x);
			_translationCurveY = AnimationCurve.EaseInOut(0,transform.position.y, _duration,lastKey.y);
			_translationCurveZ = AnimationCurve.EaseInOut(0,transform.position.z, _duration,lastKey.z);
			
			if (_keys.Length != _keyTime.Length)
			{
				System.Array.Resize(ref _keyTime, _keys.Length);
			}
			for (int i = 0; i < _keys.Length-1; i++)
			{
				if (_translateX)
				{
					_translationCurveX.AddKey(new Keyframe(_keyTime[i], _keys[i].position.x));
				}
				if (_translateY)
				{
					_translationCurveY.AddKey(new Keyframe(_keyTime[i], _keys[i].position.y));
				}
				if (_translateZ)
				{
					_translationCurveZ.AddKey(new Keyframe(_keyTime[i], _keys[i].position.z));
				}
			}
		}
	}
	
	void Update ()
	{	
		_time += Time.deltaTime;
		// Here _time counts seconds, not a fraction, to match the curves' 0.._duration span.
		if (_time >= _duration)
		{
			if (!_loop)
			{
				_time = _duration;
				enabled = false;
			}
			else
			{
				_time -=_duration;
				if (_keepOffset)
				{
					Vector3 offset = EvaluateCurves(_duration) - EvaluateCurves(0);
					_basePosition += offset;
				}
			}
		}
		
		// The index is the key count minus 2, read from the first enabled axis. With 3 _keys, the
		// curve holds 4 keys, so the index is 2 and MoveKey sets curve key 3, the end, to
		// _keys[2]'s current position at _keyTime[2].
		int currentTentacleKey = (_translateX ? _translationCurveX : _translateY ? _translationCurveY : _translationCurveZ).keys.Length-2;

		if (_translateX)
		{
			_translationCurveX.MoveKey(currentTentacleKey+1, new Keyframe(_keyTime[currentTentacleKey], _keys[currentTentacleKey].position.x));
		}
		if (_translateY)
		{
			_translationCurveY.MoveKey(currentTentacleKey+1, new Keyframe(_keyTime[currentTentacleKey], _keys[currentTentacleKey].position.y));
		}
		if (_translateZ)
		{
			_translationCurveZ.MoveKey(currentTentacleKey+1, new Keyframe(_keyTime[currentTentacleKey], _keys[currentTentacleKey].position.z));
		}
		
		// Subtracting the value at time 0 makes the motion relative to _basePosition, which begins
		// as the start position.
		Vector3 result = _basePosition + EvaluateCurves(_time) - EvaluateCurves(0);

		// The facing is taken from the old position toward the new one, so it has to be set before
		// the move.
		transform.localRotation = Quaternion.LookRotation(result-transform.position);
		transform.position = result;
	}
	
	Vector3 EvaluateCurves(float t)
	{
		float x = _translateX ? _translationCurveX.Evaluate(t) : 0.0f;
		float y = _translateY ? _translationCurveY.Evaluate(t) : 0.0f;
		float z = _translateZ ? _translationCurveZ.Evaluate(t) : 0.0f;
		return new Vector3(x, y, z) * _translationMultiplyer;
	}
}
