/*
 * Builds dialogues in code, writes them as XML files into GameData/Dialogues under the data folder
 * and starts them from trigger files. It then reads the choice bar's texts and textures from
 * EngineHost.Drawn and clicks them by mouse position. Option also appends each option's text to
 * the English language table under a new id. The tests cover the intro, layer changes, option
 * enabling and disabling, conditions on dialogue variables, used options, the paged bar and its
 * skins, ending and skipping, option states for savegames, and broken files.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SharpUnit;
using UnityEngine;
using Zallelia.Mynos.Dialogues;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Triggers;
using Zallelia.Mynos.Util;

namespace Zallelia.Mynos.Tests
{
	/// <summary>
	/// The dialogue jobs: dialogue files written into the test's data folder, started by trigger files, the choice bar
	/// read from the stand-in's screen and clicked with the mouse.
	/// </summary>
	public class DialogueTests : GameRunTestCase
	{
		/// <summary>
		/// Counter for the language table; the first option of a test gets id 1500, the next 1501,
		/// and so on.
		/// </summary>
		private int nextTextId = 1500;

		/// <summary>An option whose text stands in the language table under a text id of its own, as a game's do.</summary>
		private DialogueOption Option(string text, params MynosEvent[] actions)
		{
			int id = nextTextId++;
			// Appends one semicolon-separated row, with the id in the first two fields and the
			// text in the fifth. Rows pile up in the file across calls.
			File.AppendAllText(Path.Combine(Application.dataPath, "GameData/Language/english.csv"), id + ";" + id + ";test;;" + text + ";;;;\n");
			var option = new DialogueOption { Text = text, TextId = id };
			// All actions go into one statement block, which stays empty when no actions are
			// given.
			option.Statements.Add(Block(actions));
			return option;
		}

		/// <summary>
		/// Each array becomes one layer in argument order, so the second array is layer 1.
		/// </summary>
		private static Dialogue NewDialogue(string name, params DialogueOption[][] layers)
		{
			var dialogue = new Dialogue { Name = name };
			foreach (DialogueOption[] options in layers)
			{
				var layer = new DialogueLayer();
				layer.Options.AddRange(options);
				dialogue.Layers.Add(layer);
			}
			return dialogue;
		}

		private static void Write(Dialogue dialogue)
		{
			// The file name comes from the dialogue's Name, so it must match the name used by
			// StartDialogue.
			XmlPersistence.WriteXmlToFile(Path.Combine(Application.dataPath, "GameData/Dialogues", dialogue.Name + ".xml"), dialogue, false);
		}

		private DialogueOption[] FiveOptions()
		{
			// Each of the five options logs its number followed by chosen when activated; five is
			// more than one page of the bar holds, as the paging test shows.
			return new[] { "one", "two", "three", "four", "five" }
				.Select(n => Option("Option " + n, Action(MynosActionType.LogMessage, n + " chosen"))).ToArray();
		}

		private static List<string> Textures()
		{
			// Names of the textures drawn as GUITexture in the current drawn list, in drawing
			// order.
			return EngineHost.Drawn.Where(d => d.Kind == "GUITexture").Select(d => d.Texture.name).ToList();
		}

		/// <summary>Clicks a drawn item at the given fraction of its width and height (from its bottom left).</summary>
		private void Click(DrawnItem item, float x, float y)
		{
			// Drawn rects count y down from the top; the mouse counts up from the bottom. For a
			// rect at y 100, height 40 and fraction 0.5 on a screen 1080 high: 1080 − 100 − 40 ×
			// 0.5 = 960.
			ClickAt(new Vector3(item.Rect.x + item.Rect.width * x, Screen.height - item.Rect.y - item.Rect.height * (1 - y), 0), 0, 2);
		}

		private void ClickText(string text)
		{
			// First throws when no GUIText with that text is drawn, so a missing option fails the
			// test here.
			Click(EngineHost.Drawn.First(d => d.Kind == "GUIText" && d.Text == text), 0.5f, 0.5f);
		}

		private DialogueSystem DialogueSystem
		{
			// Looked up on the game object at each read.
			get { return Game.GetComponent<DialogueSystem>(); }
		}

		[UnitTest]
		public void TestStartDialogueRunsItsIntro()
		{
			Dialogue dialogue = NewDialogue("intro", new[] { Option("Hello there.") });
			dialogue.DialogueIntro.Add(Block(Action(MynosActionType.LogMessage, "The stranger turns round."), Action(MynosActionType.Wait, 1f)));
			Write(dialogue);
			AddTrigger("Talk.xml", MynosEventType.GameStarted, Action(MynosActionType.StartDialogue, "intro"));

			StartGame(15);
			AssertLogged("INFO  The stranger turns round.");
			// After 15 frames only the intro has run: its log line is there, but no
			// DialogueStarted event and no option yet.
			Assert.False(Log().Contains("Event DialogueStarted"), "the intro runs first");
			Assert.False(Texts().Contains("Hello there."), "no choice during the intro");

			// The intro's one-second wait must pass before the dialogue itself starts and shows
			// its options.
			RunFrames(45);
			AssertLogged("Event DialogueStarted: Data=Dialogue: intro, layer: 0");
			Assert.Equal("intro", DialogueSystem.CurrentDialogue.Name);
			Assert.Equal("intro", Game.VariableSystem.GetStringValue("CurrentDialogue"));
			AssertLogged("Event DialogueShowing: Data=True");
			Assert.True(Texts().Contains("Hello there."));
		}

		[UnitTest]
		public void TestLayersAndOptions()
		{
			DialogueOption thanks = Option("Thanks, bye.", Action(MynosActionType.EndCurrentDialogue));
			// Disabled before writing, so the option starts hidden until EnableDialogueOption
			// turns it on.
			thanks.State.SetEnabled(false);
			Write(NewDialogue("island",
				new[] { Option("Ask about the island.", Action(MynosActionType.ChangeDialogueLayer, 1)), thanks },
				new[] { Option("Who lives here?",
					Action(MynosActionType.LogMessage, "Nobody lives here."),
					Action(MynosActionType.DisableDialogueOption, new DialogueEventData { DialogueLayer = 1, DialogueOption = 0 }),
					Action(MynosActionType.EnableDialogueOption, new DialogueEventData { DialogueName = "island", DialogueLayer = 0, DialogueOption = 1 }),
					Action(MynosActionType.ChangeDialogueLayer, 0)) }));
			AddTrigger("Talk.xml", MynosEventType.GameStarted, Action(MynosActionType.StartDialogue, "island"));

			StartGame(60);
			Assert.True(Texts().Contains("Ask about the island."));
			Assert.False(Texts().Contains("Thanks, bye."), "a disabled option is not offered");

			ClickText("Ask about the island.");
			RunFrames(30);
			AssertLogged("Event DialogueOptionActivated: Data=Dialogue: island, layer: 0, option: 0");
			AssertLogged("Event DialogueLayerChanged: Data=Dialogue: island, layer: 1");
			Assert.Equal(1, Game.VariableSystem.GetIntValue("CurrentDialogueLayer"));
			// Keeps only option-like texts (ending in ? or .). Layer 1 must show just its own
			// option.
			Assert.Equal("Who lives here?", string.Join("|", Texts().Where(t => t.EndsWith("?") || t.EndsWith("."))));

			ClickText("Who lives here?");
			RunFrames(30);
			AssertLogged("INFO  Nobody lives here.");
			AssertLogged("Event DialogueOptionDisabled: Data=Dialogue: island, layer: 1, option: 0");
			AssertLogged("Event DialogueOptionEnabled: Data=Dialogue: island, layer: 0, option: 1");
			Assert.Equal(0, Game.VariableSystem.GetIntValue("TriggeringDialogueOption"));
			// An option counts as used once it has been clicked.
			Assert.True(DialogueSystem.GetDialogueOption("island", 1, 0).State.GetUsed());
			Assert.True(Texts().Contains("Thanks, bye."));

			ClickText("Thanks, bye.");
			AssertLogged("Event DialogueEnded: Data=island");
			AssertLogged("Event DialogueOptionActivated: Data=Dialogue: island, layer: 0, option: 1");
		}

		[UnitTest]
		public void TestHiddenOptionsAndUsedOptions()
		{
			DialogueOption secret = Option("And the secret?");
			// The option is offered only while the dialogue variable told is true.
			secret.Condition = new ConditionBool { Value = new ConditionValue { ValueType = ConditionValueType.DialogueVariable, Value = "told" } };
			Write(NewDialogue("news",
				new[] { Option("What is new?", Action(MynosActionType.ToggleDialogueVariable, new SetDialogueVariableData { VariableName = "told" })),
					secret,
					Option("Forget it.",
						Action(MynosActionType.SetDialogueVariable, new SetDialogueVariableData { DialogueName = "news", VariableName = "told", Value = false }),
						Action(MynosActionType.RemoveUsedDialogueOption)),
					Option("Go on.", Action(MynosActionType.ChangeDialogueLayer, 1)) },
				new[] { Option("Hm."), Option("Back.", Action(MynosActionType.ChangeDialogueLayer, 0), Action(MynosActionType.RemoveUsedDialogueOption)) }));
			AddTrigger("Talk.xml", MynosEventType.GameStarted, Action(MynosActionType.StartDialogue, "news"));

			StartGame(60);
			// Set after the start, so only options clicked from here on are hidden as used.
			Game.DisableUsedDialogueOptions = true;
			Assert.False(Texts().Contains("And the secret?"), "its condition fails");

			ClickText("What is new?");
			RunFrames(30);
			AssertLogged("Event DialogueVariableChanged: Data=Variable name: told, value: True");
			Assert.True(DialogueSystem.CurrentDialogue.VariableTable.GetBoolValue("told"));
			Assert.True(Texts().Contains("And the secret?"), "the dialogue variable shows it");
			Assert.False(Texts().Contains("What is new?"), "a used option is disabled");

			ClickText("Forget it.");
			RunFrames(30);
			AssertLogged("Event DialogueVariableChanged: Data=Variable name: told, value: False");
			Assert.False(Texts().Contains("And the secret?"));
			// RemoveUsedDialogueOption gives back the option used before the current one, so What
			// is new? returns. Forget it, itself just used, disappears.
			Assert.True(Texts().Contains("What is new?"), "RemoveUsedDialogueOption gives back the option used before");
			Assert.False(Texts().Contains("Forget it."));

			ClickText("Go on.");
			RunFrames(30);
			ClickText("Hm.");
			RunFrames(30);
			ClickText("Back.");
			RunFrames(30);
			// On layer 1, Back gives back Hm., the option used before it, while Go on stays hidden
			// as used.
			Assert.True(DialogueSystem.OptionIsEnabled("news", 1, 0), "the option used before, on its own layer");
			Assert.False(Texts().Contains("Go on."));
		}

		[UnitTest]
		public void TestChoiceBarPagesLeaveAndClicks()
		{
			Write(NewDialogue("bar", FiveOptions()));
			AddTrigger("Talk.xml", MynosEventType.GameStarted,
				Action(MynosActionType.ShowOptionLeaveDialogue, true),
				Action(MynosActionType.StartDialogue, "bar"));

			StartGame(60);
			// The bar shows four options per page, and the Leave Dialogue entry is not on the
			// first page.
			Assert.Equal("Option one|Option two|Option three|Option four", string.Join("|", Texts().Where(t => t.StartsWith("Option"))));
			Assert.False(Texts().Contains("Leave Dialogue"));
			List<string> skin = Textures();
			foreach (string texture in new[] { "left", "mid", "right", "Button_Area", "down_standart" })
			{
				Assert.True(skin.Contains(texture), "Christine's skin: " + texture);
			}
			// The up arrow is drawn only when there is a page before.
			Assert.False(skin.Contains("up_standart"), "no page before the first");

			// Clicks the down arrow, low in its rect; the second page then holds the fifth option
			// followed by Leave Dialogue.
			Click(EngineHost.Drawn.First(d => d.Kind == "GUITexture" && d.Texture.name == "down_standart"), 0.5f, 0.2f);
			Assert.Equal("Option five|Leave Dialogue", string.Join("|", Texts().Where(t => t.StartsWith("Option") || t.StartsWith("Leave"))));
			Assert.True(Textures().Contains("up_standart"));

			ClickText("Option five");
			RunFrames(30);
			AssertLogged("INFO  five chosen");
			AssertLogged("Event DialogueOptionActivated: Data=Dialogue: bar, layer: 0, option: 4");

			ClickText("Leave Dialogue");
			RunFrames(30);
			// Leaving is logged as activating option −1, which ends the dialogue and hides the
			// bar.
			AssertLogged("Action ActivateDialogueOption: Data=-1");
			AssertLogged("Event DialogueEnded: Data=bar");
			AssertLogged("Event DialogueShowing: Data=False");
			Assert.False(Texts().Any(t => t.StartsWith("Option")), "the bar is gone");
			Assert.Equal(0, EngineHost.Exceptions.Count);
		}

		[UnitTest]
		public void TestChoiceBarTakesTheMainCharactersSkin()
		{
			Write(NewDialogue("joe", FiveOptions()));
			AddTrigger("Talk.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SetMainCharacter, 1000136),
				Action(MynosActionType.StartDialogue, "joe"));

			StartGame(60);
			// After SetMainCharacter, the bar draws Button_Down_Inactive instead of down_standart,
			// so the skin follows the main character.
			Assert.True(Textures().Contains("Button_Down_Inactive"), "Joe's skin");
			Assert.False(Textures().Contains("down_standart"));
		}

		[UnitTest]
		public void TestEndAndSkipCurrentDialogue()
		{
			Write(NewDialogue("story", new[] { Option("Tell me a long story.",
				Action(MynosActionType.LogMessage, "Once upon a time..."),
				Action(MynosActionType.Wait, 20f),
				Action(MynosActionType.EndCurrentDialogue)) }));
			AddTrigger("Talk.xml", MynosEventType.GameStarted, Action(MynosActionType.StartDialogue, "story"));
			// A second trigger reacts to any option being activated and skips the dialogue half a
			// second later, long before the option's 20-second wait ends.
			AddTrigger("Skip.xml", MynosEventType.DialogueOptionActivated, Action(MynosActionType.Wait, 0.5f), Action(MynosActionType.SkipCurrentDialogue));

			StartGame(60);
			ClickText("Tell me a long story.");
			RunFrames(20);
			// While the option's statements run, its text is no longer drawn.
			Assert.False(Texts().Contains("Tell me a long story."), "the bar hides while the option's statements run");
			RunFrames(20);
			AssertLogged("Action SkipCurrentDialogue");
			AssertLogged("Event DialogueEnded: Data=story");
			Assert.Null(DialogueSystem.CurrentDialogue);
			Assert.Equal("story", Game.VariableSystem.GetStringValue("TriggeringDialogue"));
			// After the skip, TriggeringDialogue keeps the dialogue's name and CurrentDialogue is
			// cleared to an empty string.
			Assert.Equal("", Game.VariableSystem.GetStringValue("CurrentDialogue"));
		}

		[UnitTest]
		public void TestOptionStatesForSavegames()
		{
			Write(NewDialogue("states", new[] { Option("First."), Option("Second.") }));
			AddTrigger("Talk.xml", MynosEventType.GameStarted,
				Action(MynosActionType.StartDialogue, "states"),
				Action(MynosActionType.ActivateDialogueOption, 0),
				Action(MynosActionType.DisableDialogueOption, new DialogueEventData { DialogueLayer = 0, DialogueOption = 1 }));

			StartGame(10);
			// OptionStates maps each dialogue name to its layers, and each layer to its options'
			// states.
			var saved = DialogueSystem.OptionStates;
			Assert.True(saved.GetValue("states")[0][0].GetUsed());
			Assert.False(saved.GetValue("states")[0][1].GetEnabled());

			// A new game reloads the dialogues, so the disabled option reads as enabled again.
			Game.EventManager.QueueEvent(MynosActionType.StartNewGame);
			RunFrames(2);
			Assert.True(DialogueSystem.OptionIsEnabled("states", 0, 1), "a new game reloads the dialogues");

			var onlyThis = new Collections.AlcatrazDictionary<string, List<List<DialogueOptionState>>>();
			onlyThis.Add("states", saved.GetValue("states"));
			// Assigning the table restores used and enabled flags for the dialogues it names. A
			// loaded dialogue it lacks, such as welcome, is logged as FATAL.
			DialogueSystem.OptionStates = onlyThis;
			Assert.True(DialogueSystem.GetDialogueOption("states", 0, 0).State.GetUsed());
			Assert.False(DialogueSystem.OptionIsEnabled("states", 0, 1));
			AssertLogged("FATAL Could not find dialogue option states for dialogue welcome!");
		}

		[UnitTest]
		public void TestBrokenFilesAndLayersOutOfRange()
		{
			// An unclosed root element, so the dialogue loader meets an unreadable file and logs a
			// warning.
			File.WriteAllText(Path.Combine(Application.dataPath, "GameData/Dialogues/broken.xml"), "<Dialogue>");
			// The first layer change comes before any dialogue is active. The second asks welcome
			// for a layer it lacks, which ends that dialogue.
			AddTrigger("Talk.xml", MynosEventType.GameStarted,
				Action(MynosActionType.ChangeDialogueLayer, 1),
				Action(MynosActionType.StartDialogue, "welcome"),
				Action(MynosActionType.ChangeDialogueLayer, 1));

			// Standard error is captured during the start and then restored, so the check below
			// can read what was written there.
			TextWriter standard = System.Console.Error;
			var console = new StringWriter();
			System.Console.SetError(console);
			StartGame(10);
			System.Console.SetError(standard);
			AssertLogged("WARN  XML-File 'broken.xml' is currently breaken!");
			AssertLogged("WARN  Tried to change the layer of the current dialogue to 1, but no dialogue is currently active.");
			AssertLogged("WARN  Tried to change layer of dialogue welcome to 1, but that dialogue hasn't got that many layers. Ending dialogue.");
			AssertLogged("Event DialogueEnded: Data=welcome");
			Assert.False(console.ToString().Contains("Error handling"), "a dialogue that starts and ends before the choice bar is built");
			Assert.Equal(0, EngineHost.Exceptions.Count);
		}
	}
}
