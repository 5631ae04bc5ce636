/*
 * Builds one trigger in memory, writes it with XmlPersistence either as plain XML or encrypted,
 * and reads it back. The read-back checks that the nested statements, conditions and action data
 * keep their concrete types and values. SetUp and TearDown give each test a fresh temporary
 * folder, which is removed together with its contents. The other tests cover the scene list file,
 * moving statements within a trigger, and tooltip texts.
 */
using System.Collections.Generic;
using System.IO;
using SharpUnit;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Math;
using Zallelia.Mynos.Triggers;
using Zallelia.Mynos.Util;

namespace Zallelia.Mynos.Tests
{
	/// <summary>Trigger files as the trigger editor writes them and the engine reads them.</summary>
	public class TriggerDataTests : TestCase
	{
		private string folder;

		public override void SetUp()
		{
			folder = Path.Combine(Path.GetTempPath(), "MynosTriggerDataTests");
			Directory.CreateDirectory(folder);
		}

		public override void TearDown()
		{
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// The tree: an if whose condition is not (count &gt; 2) and that holds three actions, a
		/// for loop over i up to 3 with one no-op, and a while on a false condition.
		/// </summary>
		private static TriggerData CreateTrigger()
		{
			var block = new StatementActionBlock();
			block.ActionBlock.AddAction(new MynosEvent(MynosActionType.SetBool, new SetBoolActionData("door", true)));
			block.ActionBlock.AddAction(new MynosEvent(MynosActionType.Wait, 1.5f));
			block.ActionBlock.AddAction(new MynosEvent(MynosActionType.SetPosition, new IntVector3FData(3, new Vector3F(1, 2, 3))));

			var condition = new ConditionInt { Comparison = ComparisonTypeInt.GreaterThan };
			condition.FirstValue = new ConditionValue { ValueType = ConditionValueType.UserVariable, Value = "count" };
			condition.SecondValue = new ConditionValue { ValueType = ConditionValueType.Constant, Value = "2" };
			var statementIf = new StatementIf { Condition = new ConditionNot { Negated = condition } };
			statementIf.StatementsThen.Add(block);
			var statementFor = new StatementFor { VariableName = "i", End = 3 };
			statementFor.Statements.Add(new StatementNoOp { Comment = "loop" });
			var statementWhile = new StatementWhile { Condition = new ConditionFalse() };

			var trigger = new TriggerData { Name = "OpenDoor" };
			trigger.Events.Add(MynosEventType.GameStarted);
			trigger.Scenes.Add("Hall");
			trigger.Statements.Add(statementIf);
			trigger.Statements.Add(statementFor);
			trigger.Statements.Add(statementWhile);
			return trigger;
		}

		private void AssertReadBack(string fileName, bool encrypted)
		{
			string path = Path.Combine(folder, fileName);
			// The same flag is passed to the write and the read, because a file has to be read the
			// way it was written.
			XmlPersistence.WriteXmlToFile(path, CreateTrigger(), encrypted);
			var read = XmlPersistence.ReadXmlFromFile<TriggerData>(path, encrypted);

			Assert.Equal("OpenDoor", read.Name);
			Assert.Equal(MynosEventType.GameStarted, read.Events[0]);
			Assert.Equal("Hall", read.Scenes[0]);
			var statementIf = (StatementIf)read.Statements[0];
			var condition = (ConditionInt)((ConditionNot)statementIf.Condition).Negated;
			Assert.Equal(ComparisonTypeInt.GreaterThan, condition.Comparison);
			Assert.Equal("count", condition.FirstValue.Value);
			var actions = ((StatementActionBlock)statementIf.StatementsThen[0]).ActionBlock;
			Assert.Equal(3, actions.ActionCount);
			Assert.True(actions.Actions[0].IsActionOfType(MynosActionType.SetBool));
			Assert.Equal("door", ((SetBoolActionData)actions.Actions[0].EventData).VariableName);
			// The Wait data comes back as a float equal to 1.5, not as text.
			Assert.Equal(1.5f, actions.Actions[1].EventData);
			Assert.Equal(new Vector3F(1, 2, 3), ((IntVector3FData)actions.Actions[2].EventData).Vector3F);
			Assert.Equal(3, ((StatementFor)read.Statements[1]).End);
			Assert.Equal("loop", ((StatementNoOp)((StatementFor)read.Statements[1]).Statements[0]).Comment);
			Assert.True(((StatementWhile)read.Statements[2]).Condition is ConditionFalse);
		}

		[UnitTest]
		public void TestTriggerFileAsXml()
		{
			AssertReadBack("OpenDoor.xml", false);
			Assert.True(File.ReadAllText(Path.Combine(folder, "OpenDoor.xml")).Contains("<Name>OpenDoor</Name>"));
		}

		[UnitTest]
		public void TestTriggerFileAsMyn()
		{
			AssertReadBack("OpenDoor.myn", true);
			// The encrypted file must not contain the trigger's name as plain text.
			Assert.False(File.ReadAllText(Path.Combine(folder, "OpenDoor.myn")).Contains("OpenDoor"));
		}

		[UnitTest]
		public void TestSceneListFile()
		{
			// Writes the scene list as _Scenes.xml in the folder, and reading it back must give
			// the same text that was split.
			TriggerSceneFileTools.CreateTriggerSceneFile(folder, TriggerSceneFileTools.SplitStringToScenes("Hall, Garden"));
			string scenes = TriggerSceneFileTools.GetScenesFromFile(Path.Combine(folder, "_Scenes.xml"));
			Assert.Equal("Hall, Garden", scenes);
		}

		[UnitTest]
		public void TestStatementReordering()
		{
			TriggerData trigger = CreateTrigger();
			Statement first = trigger.Statements[0];
			Statement last = trigger.Statements[2];

			// The order starts as if, for, while. The first switch gives for, if, while; moving
			// while back gives for, while, if. If is now last, so the two remaining switches leave
			// it in place.
			trigger.SwitchWithSuccessor(first);
			Assert.Equal(first, trigger.Statements[1]);
			trigger.SwitchWithPredecessor(last);
			Assert.Equal(last, trigger.Statements[1]);
			trigger.SwitchWithSuccessor(first);
			Assert.Equal(first, trigger.Statements[2]);
			trigger.SwitchWithSuccessor(first);
			Assert.Equal(first, trigger.Statements[2]);
		}

		[UnitTest]
		public void TestTooltips()
		{
			Assert.Equal("Game has been started.", MynosEventType.GameStarted.GetTooltip());
			Assert.True(MynosActionType.ChangeScene.GetTooltip().StartsWith("Loads the specified scene."));
			// An action without a tooltip of its own gets the fallback text.
			Assert.Equal("No tooltip available yet.", MynosActionType.SetTriggerActive.GetTooltip());
		}
	}
}
