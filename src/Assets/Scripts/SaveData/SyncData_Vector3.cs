/*
 * Stores a Vector3 in a sync object under the string keys "x", "y" and "z". Migrate writes a
 * vector into that form, and ToVector3 reads the three floats back.
 */
using BrataRen.MergeDragons;
using UnityEngine;

/// <summary>
/// Legacy compatible Vector3 sync data. 
/// </summary>
public class SyncData_Vector3 : GGSyncObject
{
    public enum Keys
    {
        x,
        y,
        z,
    }

    public Vector3 ToVector3()
    {
        // Each key's name string is used as the lookup key, rather than its integer value.
        var outputVector3 = new Vector3(GetFloat(Keys.x.ToString()), GetFloat(Keys.y.ToString()), GetFloat(Keys.z.ToString()));
        return outputVector3;
    }

    public static SyncData_Vector3 Migrate(Vector3 pos)
    {
        var output = new SyncData_Vector3();
        output.SetValue(Keys.x.ToString(), (object)pos.x);
        output.SetValue(Keys.y.ToString(), (object)pos.y);
        output.SetValue(Keys.z.ToString(), (object)pos.z);
        return output;
    }
}
