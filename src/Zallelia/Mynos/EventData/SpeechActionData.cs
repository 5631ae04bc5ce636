namespace Zallelia.Mynos.EventData
{
	using System;
	
	using Zallelia.Mynos.Math;
	using Zallelia.Mynos.Attributes;
	
	[Serializable]
	[ActionDataType(MynosActionType.SpeakText)]
	[ActionDataType(MynosActionType.SpeakTextLipSynced)]
	public class SpeechActionData : IEntityData
	{
		#region Public Methods and Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SpeechActionData"/> class.
		/// </summary>
		public SpeechActionData()
		{
			GuiSkin = "DefaultGuiSkin";
			TextMsg = string.Empty;
			SoundName = string.Empty;
			WaitBeforeNextAction = true;
			Delay = 0.1f;
			Intensity = 1f;
			
			AnimationName = string.Empty;
			LoopAnimation = false;
			
			Volume = 1f;
			IdleAfterSpeech = true;
			ShowAtEntityPosition = false;
		}
		
		/// <summary>
		/// Gets or sets the entity identifier.
		/// </summary>
		/// <value>The entity identifier.</value>
		public int EntityId
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the text identifier.
		/// </summary>
		/// <value>The text identifier.</value>
		public int TextId
		{
			get;
			set;
		}
		
		public int TextEntityId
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
		/// Gets or sets the name of the GUI skin.
		/// </summary>
		/// <value>The name of the GUI skin.</value>
		public string GuiSkin
		{
			get;
			set;
		}
		
		/// <summary>
		/// Gets or sets the text message.
		/// </summary>
		/// <value>The text message.</value>
		public string TextMsg
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the name of the sound.
		/// </summary>
		/// <value>The name of the sound.</value>
		public string SoundName
		{
			get;
			set;
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Zallelia.Mynos.EventData.SpeechActionData"/> waits before next action.
		/// </summary>
		/// <value><c>true</c> if wait before next action; otherwise, <c>false</c>.</value>
		public bool WaitBeforeNextAction
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the delay.
		/// </summary>
		/// <value>The delay.</value>
		public float Delay
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the intensity.
		/// </summary>
		/// <value>The intensity.</value>
		public float Intensity
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the position.
		/// </summary>
		/// <value>The position.</value>
		public Vector2F Position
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
		/// Gets or sets a value indicating whether this <see cref="Zallelia.Mynos.EventData.SpeechActionData"/> loops the animation.
		/// </summary>
		/// <value><c>true</c> if loop animation; otherwise, <c>false</c>.</value>
		public bool LoopAnimation
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the volume.
		/// </summary>
		/// <value>The volume.</value>
		public float Volume
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Zallelia.Mynos.EventData.SpeechActionData"/> idle after speech is finished.
		/// </summary>
		/// <value><c>true</c> if idle after speech; otherwise, <c>false</c>.</value>
		public bool IdleAfterSpeech
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Zallelia.Mynos.EventData.SpeechActionData"/> shows subtitles at entity's position.
		/// </summary>
		/// <value><c>true</c> if subtitles are displayed at entity; otherwise, <c>false</c>.</value>
		public bool ShowAtEntityPosition
		{
			get;
			set;
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			return "\nEntity ID: " + EntityId +
			    ", \nSound name: " + SoundName +
				", \nText component ID: " + TextEntityId +
			    ", \nText ID: " + TextId +
			    ", \nText: " + TextMsg +
			    ", \nGUI skin: " + GuiSkin +
			    ", \nDuration: " + Duration +
			    ", \nWait before next action: " + WaitBeforeNextAction +
			    ", \nDelay: " + Delay +
			    ", \nIntensity: " + Intensity +
			    ", \nPosition: " + Position.ToString() +
			    ", \nAnimation name: " + AnimationName +
			    ", \nVolume: " + Volume +
			    ", \nLoop animation: " + LoopAnimation.ToString() +
				"Idle after: " + IdleAfterSpeech +
				"\nShwon at entity? " + ShowAtEntityPosition;
		}

		#endregion
	}
}
