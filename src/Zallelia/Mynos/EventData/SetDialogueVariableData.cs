namespace Zallelia.Mynos.EventData
{
	using System;

	using Zallelia.Mynos.Attributes;

	[Serializable]
	[ActionDataType(MynosActionType.SetDialogueVariable)]
	public class SetDialogueVariableData
	{
		public SetDialogueVariableData()
		{
			DialogueName = string.Empty;
			VariableName = string.Empty;
		}

		public string DialogueName
		{
			get;
			set;
		}

		public string VariableName
		{
			get;
			set;
		}

		public bool Value
		{
			get;
			set;
		}

		public override string ToString()
		{
			return string.Format("Dialogue: {0}, variable: {1}, value: {2}"
			                     , DialogueName, VariableName, Value);
		}
	}
}
