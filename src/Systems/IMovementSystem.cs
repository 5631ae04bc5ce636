using System.Collections.Generic;

/// <summary>
/// A system that moves entities: whether one is moving, and which have been moved.
/// </summary>
public interface IMovementSystem
{
    bool IsMoving(int entityId);

    /// <summary>
    /// Ids of the entities that have been moved, as a list.
    /// </summary>
    List<int> MovedEntities();
}
