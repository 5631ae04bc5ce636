using UnityEngine;

/// <summary>
/// An objective prefab: the entity id of its parent objective (-1: top level) and whether it is done.
/// </summary>
public class ObjectiveComponent : MonoBehaviour
{
    public int ParentId = -1;
    /// <summary>
    /// Starts false on every new instance of the prefab.
    /// </summary>
    public bool IsDone;
}
