/*
 * Names a boolean variable and the value to give it, tagged for the SetBool, SetControlState and
 * BreakpointBoolean action types.
 */
namespace Zallelia.Mynos.EventData
{
	using System;

	using Zallelia.Mynos.Attributes;

	[Serializable]

	[ActionDataType(MynosActionType.SetBool)]
	[ActionDataType(MynosActionType.SetControlState)]
	[ActionDataType(MynosActionType.BreakpointBoolean)]
	public class SetBoolActionData
	{
		
		/// <summary>
		/// Defaults to an empty name and false by chaining to the two-argument constructor.
		/// </summary>
		public SetBoolActionData() : this(string.Empty, false)
		{
		}
		
		public SetBoolActionData(string variableName, bool variableValue)
		{
			VariableName = variableName;
			VariableValue = variableValue;
		}
		
		public string VariableName
		{
			get;
			set;	
		}
		
		public bool VariableValue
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
