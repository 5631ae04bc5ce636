using UnityEngine;
using Zallelia.Mynos.Triggers;
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;

/// <summary>
/// Filter to keep actions except StartVideo and wait-actions.
/// </summary>
public class AlcatrazTriggerOnLoadFilter : ITriggerFilter {

	/// <summary>
	/// Filter the specified blockToFilter to keep actions except StartVideo and wait-actions.
	/// </summary>
	/// <param name="blockToFilter">ActionBlock to filter.</param>
	public ActionBlock Filter(ActionBlock blockToFilter) {
		ActionBlock newBlock = new ActionBlock();

		foreach(MynosEvent mEvent in blockToFilter.Actions) {
			// PlayMovie and WaitUntilClicked actions are dropped. All others are kept in their
			// original order.
			if(!mEvent.IsActionOfType(MynosActionType.PlayMovie) && !mEvent.IsActionOfType(MynosActionType.WaitUntilClicked)) {
				if(mEvent.IsActionOfType(MynosActionType.FadeIn) || mEvent.IsActionOfType(MynosActionType.FadeOut)) {
					// Fade events must carry FloatBoolData. The data object is changed in place,
					// so the event in the input block shows the cleared flag too.
					FloatBoolData data = mEvent.EventData as FloatBoolData;
					data.Bool = false;
					Debug.LogWarning("Clipped delay of Fade: " + mEvent);
				}
				newBlock.Actions.Add(mEvent);
			}
			else {
				Debug.LogWarning("Action filtered out: " + mEvent);
			}
		}
		return newBlock;
	}
}
