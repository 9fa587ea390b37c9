using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Follows chain reactions of matches: each chain (keyed by the GUID of the object that started it) counts the
/// match outputs still able to go on matching; when none is left, the chain is over and its length is reported.
/// </summary>
public static class ChainMatchInfo
{
  private static Dictionary<ulong, int> s_liveOutputs = new Dictionary<ulong, int>();
  private static Dictionary<ulong, int> s_matchCount = new Dictionary<ulong, int>();

  private static ulong ChainOf(DrawnObject obj)
  {
    return (obj.MatchChainOriginatorGuid != 0) ? obj.MatchChainOriginatorGuid : obj.GUID;
  }

  public static void MasterCreatedAMatch(DrawnObject master, string matchedPrefabName)
  {
    ulong chain = ChainOf(master);
    int count;
    s_matchCount.TryGetValue(chain, out count);
    s_matchCount[chain] = count + 1;
  }

  public static void MatchOutputCreated(DrawnObject output)
  {
    ulong chain = ChainOf(output);
    int live;
    s_liveOutputs.TryGetValue(chain, out live);
    s_liveOutputs[chain] = live + 1;
  }

  // The leader has handed its place in the chain to the output it made.
  public static void MatchLeaderRetired(DrawnObject leader)
  {
    OutputDone(leader);
  }

  public static void ObjectFailedToChain(DrawnObject obj)
  {
    OutputDone(obj);
  }

  public static void PingFromNonMatchableMatchOutput(DrawnObject obj)
  {
    OutputDone(obj);
  }

  public static void PingFromDyingMatchSlaveInput(DrawnObject obj)
  {
    OutputDone(obj);
  }

  private static void OutputDone(DrawnObject obj)
  {
    if (obj.MatchChainOriginatorGuid == 0)
      return; // not a match output: it never counted as live

    ulong chain = ChainOf(obj);
    int live;
    if (!s_liveOutputs.TryGetValue(chain, out live))
      return;

    if (live > 1)
    {
      s_liveOutputs[chain] = live - 1;
      return;
    }

    s_liveOutputs.Remove(chain);
    int matches;
    s_matchCount.TryGetValue(chain, out matches);
    s_matchCount.Remove(chain);
    if (matches > 1)
      Debug.Log("Chain reaction over: " + matches + " matches.");
  }
}
