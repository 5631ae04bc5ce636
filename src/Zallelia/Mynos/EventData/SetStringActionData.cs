namespace Zallelia.Mynos.EventData
{
	using System;

	using Zallelia.Mynos.Attributes;

	[Serializable]

	[ActionDataType(MynosActionType.SetString)]
	[ActionDataType(MynosActionType.ChangeScene)]
	public class SetStringActionData
	{
		
		public SetStringActionData() : this(string.Empty, string.Empty)
		{
		}
		
		public SetStringActionData(string variableName, string variableValue)
		{
			VariableName = variableName;
			VariableValue = variableValue;
		}
		
		public string VariableName
		{
			get;
			set;	
		}
		
		public string VariableValue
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
