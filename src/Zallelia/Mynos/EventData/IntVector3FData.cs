using System;
using System.Xml.Serialization;

using Zallelia.Mynos.Attributes;
using Zallelia.Mynos.Math;

namespace Zallelia.Mynos.EventData
{
	/// <summary>
	/// Data class for the SimpleEvent containing an integer and a Vector3F.
	/// </summary>
	[Serializable]
	
	[ActionDataType(MynosActionType.ActivateVisualNodeAttachments)]
	[ActionDataType(MynosActionType.DeactivateVisualNodeAttachments)]	
	[ActionDataType(MynosActionType.Translate)]
	[ActionDataType(MynosActionType.SetPosition)]	
	[ActionDataType(MynosActionType.LookAtEntityRelative)]
	[ActionDataType(MynosActionType.SetRotation)]
	public class IntVector3FData : IEntityData
	{	
		/// <summary>
		/// Initializes a new instance of the <see cref="Zallelia.Mynos.EventData.IntVector3FData"/> class.
		/// </summary>
		public IntVector3FData()
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Zallelia.Mynos.EventData.IntVector3FData"/> class.
		/// </summary>
		/// <param name="i">The integer value.</param>
		public IntVector3FData(int i) : this()
		{	
			// One data class serves six action types; Int also serves as the entity id through
			// EntityId.
			Int = i;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Zallelia.Mynos.EventData.IntVector3FData"/> class.
		/// </summary>
		/// <param name="i">The integer value.</param>
		/// <param name="vector">Vector3F.</param>
		public IntVector3FData(int i, Vector3F vector) : this(i)
		{
			Vector3F = vector;
		}
		
		/// <summary>
		/// Gets and sets an integer.
		/// </summary>
		public int Int
		{
			get;
			set;
		}

		/// <summary>
		/// Gets and sets a Vector3F.
		/// </summary>
		public Vector3F Vector3F
		{
			get;
			set;
		}

		/// <summary>
		/// Gets and sets an integer. The same as "Int".
		/// </summary>
		[XmlIgnore]
		public int EntityId
		{
			// EntityId is an alias for Int. XmlIgnore keeps the value from being written to XML
			// twice.
			get { return Int; }
			set { Int = value; }
		}

		/// <summary>
		/// Returns a string that represents the current Zallelia.Mynos.IntVector3FData.
		/// </summary>
		public override string ToString()
		{
			return string.Format("Int: {0}, VectorThree: {1}", Int, Vector3F);
		}
	}
}
