// Part of a plain stand-in for the Unity engine: AnimationEvent, a call that a clip makes at a time of its own (set on
// the clip with AnimationClip.AddEvent, as the clip's asset would hold it). When a playing clip passes the event's time,
// the Animation sends functionName, with stringParameter, to every script of its GameObject.
namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public float time { get; set; }

        // Does playing from one time to another pass this event (a looping clip's times taken within one cycle)?
        internal bool PassedBetween(float from, float to, float length, bool loop)
        {
            if (loop && length > 0) { from %= length; to %= length; }
            return from <= to ? from <= time && time < to : time >= from || time < to;
        }
    }
}
