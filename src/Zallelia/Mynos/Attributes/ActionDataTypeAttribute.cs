using System;

namespace Zallelia.Mynos.Attributes
{
	/// <summary>
	/// Names an action whose data this class is.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
	public class ActionDataTypeAttribute : Attribute
	{
		/// <summary>
		/// The attribute may be applied several times, so one data class can serve several action
		/// types.
		/// </summary>
		public ActionDataTypeAttribute(MynosActionType actionType)
		{
			this.ActionType = actionType;
		}

		public MynosActionType ActionType { get; private set; }
	}
}
