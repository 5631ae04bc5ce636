namespace Zallelia.Mynos.EventData
{
    /// <summary>
    /// Interface for entity data.
    /// </summary>
    public interface IEntityData
    {
        /// <summary>
        /// Gets or sets entity id.
        /// </summary>
        int EntityId { get; set; }
    }
}
