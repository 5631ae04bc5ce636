/*
 * Turns a MakeDecision action into an int variable named with the "Decision" prefix, and reports
 * DecisionMade whenever such a variable changes.
 */
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;

public class DecisionSystem : MynosSystem
{
    public const string DecisionVariablePrefix = "Decision";

    public DecisionSystem()
        : base()
    {

    }

    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);

        game.EventManager.RegisterListener(MynosActionType.MakeDecision, OnMakeDecision);
        game.EventManager.RegisterListener(MynosEventType.IntVariableValueChanged, OnIntVariableValueChanged);
    }

    private void OnMakeDecision(MynosEvent e)
    {
        SetIntActionData data = (SetIntActionData)e.EventData;
        // For example, name "Door" with value 2 queues SetInt for "DecisionDoor" = 2.
        Game.EventManager.QueueEvent(MynosActionType.SetInt, new SetIntActionData(string.Format("{0}{1}", DecisionVariablePrefix, data.VariableName), data.VariableValue));
    }

    private void OnIntVariableValueChanged(MynosEvent e)
    {
        SetIntActionData data = (SetIntActionData)e.EventData;
        // Any int variable whose name starts with the prefix raises DecisionMade, including one
        // that was not set through MakeDecision.
        if (data.VariableName.StartsWith(DecisionVariablePrefix))
        {
            Game.EventManager.QueueEvent(MynosEventType.DecisionMade, data);
        }
    }
}
