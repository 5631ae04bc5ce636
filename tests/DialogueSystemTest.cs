/*
 * Drives the dialogue system only through game events and checks the resulting state on
 * DialogueSystem. Each SetUp registers a fresh dialogue with two layers, one option per layer and
 * a boolean variable set to false, so every test starts from the same known dialogue. Most tests
 * fire StartDialogue first, because they read CurrentDialogue and expect it to hold the started
 * dialogue. The enable, disable and option lookups instead address the dialogue by name, layer
 * index and option index.
 */
using SharpUnit;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Dialogues;

namespace Zallelia.Mynos.Tests
{
	public class DialogueSystemTest : MynosTestCase
	{
		private const string DialogueVariableName = "testVar";
		private DialogueSystem dialogueSystem;
		private Dialogue dialogue;
		
		public DialogueSystemTest()
		{
		}
		
		public override void SetUp()
		{
			base.SetUp();
			
			// Fetched from the game that base.SetUp creates, so this must come after the base
			// call; the as-cast yields null if the registered system has another type.
			dialogueSystem = Game.SystemManager.GetSystem(typeof(DialogueSystem)) as DialogueSystem;
			
			dialogue = new Dialogue() { Name = "TestDialogue" };
			// Two layers make index 1 valid for the layer-change test, and each layer gets one
			// option so that layer 0, option 0 exists for the option tests.
			var layer = new DialogueLayer();
			layer.Options.Add(new DialogueOption());
			dialogue.Layers.Add(layer);
			
			layer = new DialogueLayer();
			layer.Options.Add(new DialogueOption());
			dialogue.Layers.Add(layer);

			// Starts false so the set and toggle tests can see a change to true.
			dialogue.VariableTable.SetBoolValue(DialogueVariableName, false);
			
			dialogueSystem.AddDialogue(dialogue);
		}
		
		[UnitTest]
		public void TestStartDialogue()
		{
			Game.EventManager.FireImmediately(new MynosEvent(MynosActionType.StartDialogue, dialogue.Name));
			
			Assert.NotNull(dialogueSystem.CurrentDialogue);
			Assert.Equal(dialogue.Name, dialogueSystem.CurrentDialogue.Name);
		}

		[UnitTest]
		public void TestEndCurrentDialogue()
		{	
			Game.EventManager.FireImmediately(new MynosEvent(MynosActionType.StartDialogue, dialogue.Name));
			
			Game.EventManager.FireImmediately(new MynosEvent(MynosActionType.EndCurrentDialogue));
			
			Assert.Null(dialogueSystem.CurrentDialogue);
		}
		
		
		[UnitTest]
		public void TestChangeDialogueLayer()
		{	
			Game.EventManager.FireImmediately(new MynosEvent(MynosActionType.StartDialogue, dialogue.Name));
			
			// Layer indices are zero-based here: 1 selects the second of the two layers built in
			// SetUp.
			Game.EventManager.FireImmediately(new MynosEvent(MynosActionType.ChangeDialogueLayer, 1));
			
			Assert.Equal(1, dialogueSystem.CurrentDialogue.CurrentLayer);
		}
		
		[UnitTest]
		public void TestSetDialogueVariable()
		{		
			Game.EventManager.FireImmediately(new MynosEvent(MynosActionType.StartDialogue, dialogue.Name));
			
			Assert.Equal(false, dialogueSystem.CurrentDialogue.VariableTable.GetBoolValue(DialogueVariableName));
			Game.EventManager.FireImmediately(new MynosEvent(MynosActionType.SetDialogueVariable, 
				 new SetDialogueVariableData()
				 {
					DialogueName = dialogue.Name,
					VariableName = DialogueVariableName,
					Value = true
				 }
			));
			// Read back through CurrentDialogue, so the test expects the variable event, addressed
			// by dialogue name, to change the same dialogue instance that is running.
			Assert.Equal(true, dialogueSystem.CurrentDialogue.VariableTable.GetBoolValue(DialogueVariableName));
		}
		
		[UnitTest]
		public void TestToggleDialogueVariable()
		{		
			Game.EventManager.FireImmediately(new MynosEvent(MynosActionType.StartDialogue, dialogue.Name));
			
			Assert.Equal(false, dialogueSystem.CurrentDialogue.VariableTable.GetBoolValue(DialogueVariableName));
			// No Value is given, so a toggle flips the stored value; the false from SetUp is
			// expected to become true.
			Game.EventManager.FireImmediately(new MynosEvent(MynosActionType.ToggleDialogueVariable, 
				 new SetDialogueVariableData()
				 {
					DialogueName = dialogue.Name,
					VariableName = DialogueVariableName
				 }
			));
			Assert.Equal(true, dialogueSystem.CurrentDialogue.VariableTable.GetBoolValue(DialogueVariableName));
		}
		
		[UnitTest]
		public void TestEnableDialogueOption()
		{
			var dialogueEventData = new DialogueEventData()
			{
				DialogueName = dialogue.Name,
				DialogueLayer = 0,
				DialogueOption = 0
			};
			
			// Checked before any event: options are expected to start enabled, and enabling again
			// must leave them enabled.
			Assert.True(dialogueSystem.OptionIsEnabled(dialogue.Name, 0, 0));
			Game.EventManager.FireImmediately(MynosActionType.EnableDialogueOption, dialogueEventData);
			Assert.True(dialogueSystem.OptionIsEnabled(dialogue.Name, 0, 0));
		}
		
		[UnitTest]
		public void TestDisableDialogueOption()
		{
			var dialogueEventData = new DialogueEventData()
			{
				DialogueName = dialogue.Name,
				DialogueLayer = 0,
				DialogueOption = 0
			};
			
			// Enabled first so the disable step is seen to turn a known true state into false.
			Game.EventManager.FireImmediately(MynosActionType.EnableDialogueOption, dialogueEventData);
			Assert.True(dialogueSystem.OptionIsEnabled(dialogue.Name, 0, 0));
			Game.EventManager.FireImmediately(MynosActionType.DisableDialogueOption, dialogueEventData);
			Assert.False(dialogueSystem.OptionIsEnabled(dialogue.Name, 0, 0));
		}
		
		[UnitTest]
		public void TestMarkDialogueOptionAsUsed()
		{
			// Fetched before the dialogue starts; the later assert relies on this being the same
			// object that activation marks as used.
			DialogueOption option = dialogueSystem.GetDialogueOption(dialogue.Name, 0, 0);
			
			Game.EventManager.FireImmediately(MynosActionType.StartDialogue, dialogue.Name);
			Assert.False(option.State.GetUsed());
			// The payload is only an option index; the dialogue is the one started just above.
			Game.EventManager.FireImmediately(MynosActionType.ActivateDialogueOption, 0);
			Assert.True(option.State.GetUsed());
		}
	}
}
