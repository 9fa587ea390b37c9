public class SyncData_RangeF : BrataRen.MergeDragons.GGSyncObject {
  public enum Keys {
    Min,
    Max
  }
}
