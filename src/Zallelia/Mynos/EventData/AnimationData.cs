namespace Zallelia.Mynos.EventData
{
	using System;

	using Zallelia.Mynos.Attributes;

	/// <summary>
	/// One data class serves three animation action types.
	/// </summary>
	[Serializable]
	[ActionDataType(MynosActionType.CrossFadeAnimation)]
	[ActionDataType(MynosActionType.PlayAnimationQueued)]
	[ActionDataType(MynosActionType.PlayAnimation)]
	public class AnimationData : IEntityData
	{
		#region Public Methods and Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AnimationData"/> class.
		/// </summary>
		public AnimationData()
		{
			// Defaults are speed 1, a 0.3 fade, no waiting and no idle afterwards; Loop is left
			// false.
			AnimationName = string.Empty;
			Speed = 1f;
			FadeLength = 0.3f;
			WaitToFinish = false;
			Duration = 0f;
			IdleAfterAnimation = false;
		}
		
		/// <summary>
		/// Gets or sets the entity ID.
		/// </summary>
		/// <value>The entity ID.</value>
		public int EntityId
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the name of the animation.
		/// </summary>
		/// <value>The name of the animation.</value>
		public string AnimationName
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Zallelia.Mynos.EventData.AnimationData"/> loops.
		/// </summary>
		/// <value><c>true</c> if loop; otherwise, <c>false</c>.</value>
		public bool Loop
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the speed.
		/// </summary>
		/// <value>The speed.</value>
		public float Speed
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the length of the fade.
		/// </summary>
		/// <value>The length of the fade.</value>
		public float FadeLength
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Zallelia.Mynos.EventData.AnimationData"/> waits for finish.
		/// </summary>
		/// <value><c>true</c> if wait for finish; otherwise, <c>false</c>.</value>
		public bool WaitToFinish
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the duration.
		/// </summary>
		/// <value>The duration.</value>
		public float Duration
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Zallelia.Mynos.EventData.AnimationData"/> goes to idle after animation.
		/// </summary>
		/// <value><c>true</c> if idle after animation; otherwise, <c>false</c>.</value>
		public bool IdleAfterAnimation
		{
			get;
			set;
		}

		/// <summary>
		/// Overload of function that returns a string representation of this class in a form <c>Entity id: 15, animation: name, loop: false, speed: 1, fade length: 0.3, wait to finish: false, duration: 0, idle after animation: false</c>.
		/// </summary>
		public override string ToString()
		{
			// Example with defaults, EntityId 15 and AnimationName "walk": "Entity id: 15,
			// animation: walk, loop: False, speed: 1, fade length: 0.3, Wait to finish: False,
			// Duration: 0, Idle after animation: False". The floats follow the current culture, so
			// 0.3 may appear as 0,3.
			return string.Format("Entity id: {0}, animation: {1}, loop: {2}, speed: {3}, fade length: {4}, " +
				"Wait to finish: {5}, Duration: {6}, Idle after animation: {7}",
			                     EntityId, AnimationName, Loop, Speed, FadeLength, WaitToFinish, Duration, IdleAfterAnimation);
		}

		#endregion
	}
}
