/*
 * Fires a MakeDecision action with name "test" and value 42 and then processes the event queue. It
 * expects the int variable "Decisiontest" (the name with a "Decision" prefix) to hold 42.
 */
using Zallelia.Mynos.EventData;
using SharpUnit;

namespace Zallelia.Mynos.Tests
{
	public class DecisionSystemTest : MynosTestCase
	{
		#region Static Attributes =================================
		private string decisionName = "test";

		private int decisionValue = 42;
		#endregion

		#region Static Methods ====================================
		[UnitTest]
		public void TestMakeDecision()
		{
			var setDecisionActionData = new SetIntActionData()
			{
				VariableName = decisionName,
				VariableValue = decisionValue
			};
			Game.EventManager.FireImmediately(MynosActionType.MakeDecision, setDecisionActionData);
			Game.EventManager.ProcessEvents();

			// Checked first, so a missing variable system fails as an assertion rather than on the
			// call below.
			Assert.NotNull(Game.VariableSystem);
			Assert.Equal(decisionValue, Game.VariableSystem.GetIntValue("Decision" + decisionName));
		}
		#endregion
	}
}
