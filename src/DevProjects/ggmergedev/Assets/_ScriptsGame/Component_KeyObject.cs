using UnityEngine;

// The silhouette of the object that opens a keyhole cell, drawn in the keyhole until the key is brought.
public class Component_KeyObject : MonoBehaviour
{
    public DrawnObject drawnObject;

    // The keyhole lies on dead land: draw the silhouette as dead as the cell under it.
    public void MakeDead()
    {
        Cell cell = Singleton<Board>.Instance.GetCell(drawnObject.X, drawnObject.Y);
        if (cell == null || cell.DeathComponent == null || drawnObject.DeathComponent != null)
            return;
        drawnObject.DeathComponent = drawnObject.gameObject.AddComponent<Component_FilledWithDeath>();
        drawnObject.DeathComponent.InitDeadLevel(cell.DeathComponent.DeadLevel.Level, drawnObject.Root, false);
    }
}
