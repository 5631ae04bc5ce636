namespace Zallelia.Mynos.EventData
{
	using System;

	using Zallelia.Mynos.Attributes;

	/// <summary>
	/// Adds a body mask and an animation layer to the fields inherited from AnimationData.
	/// </summary>
	[Serializable]
	[ActionDataType(MynosActionType.ShowGesture)]
	public class GestureData : AnimationData
	{
		#region Public Types

		public enum GestureMask
		{
			FullBody,
			UpperBody,
			Head,
			RightArm,
			LeftArm,
		}

		#endregion

		#region Fields

		private GestureMask selectedMask;

		#endregion

		#region Public Methods and Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Zallelia.Mynos.EventData.GestureData"/> class.
		/// </summary>
		public GestureData()
		{
			// Defaults to the full body on animation layer 99.
			SelectedMask = GestureMask.FullBody;
			AnimationLayer = 99;
		}
		
		/// <summary>
		/// Gets or sets the selected mask.
		/// </summary>
		/// <value>The selected mask.</value>
		public GestureMask SelectedMask
		{
			get
			{
				return selectedMask;
			}
			set
			{
				selectedMask = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the animation layer.
		/// </summary>
		/// <value>The animation layer.</value>
		public int AnimationLayer
		{
			get;
			set;
		}

		/// <summary>
		/// Overload of function that returns a string representation of this class in a form <c>Entity id: 15, animation: name, loop: false, speed: 1, fade length: 0.3, wait to finish: false, duration: 0, selected mask: FullBody, animation layer: 99</c>.
		/// </summary>
		public override string ToString()
		{
			// Unlike the base ToString, this one leaves out IdleAfterAnimation.
			return string.Format("Entity id: {0}, animation: {1}, loop: {2}, speed: {3}, fade length: {4}, " +
				"Wait to finish: {5}, Duration: {6}, Selected Mask {7}, Animation Layer {8}",
				EntityId, AnimationName, Loop, Speed, FadeLength, WaitToFinish, Duration, SelectedMask.ToString(), AnimationLayer);
		}

		#endregion
	}
}
