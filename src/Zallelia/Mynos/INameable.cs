namespace Zallelia.Mynos
{
    /// <summary>
    /// A nameable object.
    /// </summary>
    public interface INameable
    {
        /// <summary>
        /// The name of the object.
        /// </summary>
        string Name { get; set; }
    }
}
