namespace Zallelia.Mynos.Triggers
{
    /// <summary>
    /// Changes the actions of a trigger before they are run: returns the actions to run instead.
    /// </summary>
    public interface ITriggerFilter
    {
        /// <summary>
        /// Must not return null: ApplyActions reads Actions from the result.
        /// </summary>
        ActionBlock Filter(ActionBlock actionBlock);
    }
}
