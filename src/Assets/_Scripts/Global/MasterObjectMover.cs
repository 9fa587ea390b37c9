using System.Collections.Generic;

// Keeps the objects being moved between places as a group; a scene change drops them, since they belonged to the old scene.
public class MasterObjectMover
{
    public static readonly MasterObjectMover Instance = new MasterObjectMover();

    private readonly List<DrawnObject> m_movingObjects = new List<DrawnObject>();

    public void SceneChangeCleanup()
    {
        m_movingObjects.Clear();
    }
}
