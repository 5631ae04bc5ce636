/*
 * Serializable holder of a dialogue name, a layer index and an option index, tagged for the
 * StartDialogue and ActivateDialogueOption action types.
 */
namespace Zallelia.Mynos.EventData
{
	using System;

	using Zallelia.Mynos.Attributes;

	[Serializable]
	[ActionDataType(MynosActionType.StartDialogue)]
	[ActionDataType(MynosActionType.ActivateDialogueOption)]
	public class DialogueEventData
	{
		public DialogueEventData()
		{
			// Starts as empty rather than null, so ToString prints a blank name until one is set.
			DialogueName = string.Empty;
		}

		public string DialogueName
		{
			get;
			set;	
		}
		
		public int DialogueLayer
		{
			get;
			set;
		}
		
		public int DialogueOption
		{
			get;
			set;
		}

		public override string ToString()
		{
			return string.Format("Dialogue: {0}, layer: {1}, option: {2}",
			                     DialogueName, DialogueLayer, DialogueOption);
		}
	}
}
