/*
 * Names an integer variable and a value for it, tagged for six action types, from SetInt and
 * SetZIndex to the three stopwatch actions and ChangeItemState.
 */
namespace Zallelia.Mynos.EventData
{
	using System;

	using Zallelia.Mynos.Attributes;

	[Serializable]

	[ActionDataType(MynosActionType.SetZIndex)]
	[ActionDataType(MynosActionType.SetInt)]
	[ActionDataType(MynosActionType.ResetStopWatch)]
	[ActionDataType(MynosActionType.StartStopWatch)]
	[ActionDataType(MynosActionType.StopStopWatch)]
	[ActionDataType(MynosActionType.ChangeItemState)]
	public class SetIntActionData
	{
		
		/// <summary>
		/// Chains to the two-argument constructor with an empty name and zero, so a new instance
		/// has an empty name rather than null.
		/// </summary>
		public SetIntActionData() : this(string.Empty, 0)
		{
		}
		
		public SetIntActionData(string variableName, int variableValue)
		{
			VariableName = variableName;
			VariableValue = variableValue;
		}
		
		public string VariableName
		{
			get;
			set;	
		}
		
		public int VariableValue
		{
			get;
			set;	
		}
		
		public override string ToString()
		{
			return string.Format("Variable name: {0}, value: {1}", VariableName, VariableValue);
		}
	}
}
