namespace Zallelia.Mynos.EventData
{
	using System;

	using Zallelia.Mynos.Attributes;
	using Zallelia.Mynos.Math;

	/// <summary>
	/// Text action data.
	/// </summary>
	[Serializable]	
	[ActionDataType(MynosActionType.SetText)]
	[ActionDataType(MynosActionType.ShowText)]
	[ActionDataType(MynosActionType.TextFlashWhite)]
	[ActionDataType(MynosActionType.ShowTextAtEntity)]
	public class TextActionData : IEntityData
	{		
		/// <summary>
		/// Initializes a new instance of the <see cref="Zallelia.Mynos.EventData.TextActionData"/> class.
		/// </summary>
		public TextActionData()
		{
			Text = string.Empty;
			GuiSkin = "DefaultGuiSkin";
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
		/// Gets or sets the duration.
		/// </summary>
		/// <value>The duration.</value>
		public float Duration
		{
			get;
			set;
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
		
		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		/// <value>The text.</value>
		public string Text
		{
			get;
			set;
		}
		
		/// <summary>
		/// Gets or sets the GUI skin.
		/// </summary>
		/// <value>The GUI skin.</value>
		public string GuiSkin
		{
			get;
			set;
		}
		
		/// <summary>
		/// Overload of function that returns a string representation of this class in a form <c>Position: [X: 1, Y: 1], duration: 5, id: 15, textid: 15, text: text text, gui skin: default</c>.
		/// This function can be overloaded in a derived class in order to simplefy debugging.
		/// </summary>
		public override string ToString()
		{
			return string.Format("Position: {0}, duration: {1}, id: {2}, textid: {3}, text: {4}, gui skin: {5}",
			                     Position.ToString(), Duration, EntityId, TextId, Text, GuiSkin);
		}
	}
}
