using BrataRen.MergeDragons;
using UnityEngine;

/// <summary>
/// Sync data for the camera.
/// </summary>
public class SyncData_Camera : GGSyncObject
{
    /// <summary>
    /// Each key's value comes from its position, so new keys belong at the end.
    /// </summary>
    public enum Keys
    {
        Position,
        OrthographicSize,
    }
}
