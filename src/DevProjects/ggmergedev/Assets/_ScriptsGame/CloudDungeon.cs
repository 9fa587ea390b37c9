/*
 * Static helpers that tie board fog areas to keyhole cells. A keyhole cell records which fog group
 * it opens and which key definition fits it, and shows that key as a silhouette object.
 * MakeCellKeyhole sets up the cell, and FitsKeyhole compares a candidate object's prefab name with
 * the recorded key. UnlockCloudDungeon clears the fog, plays particles, marks the keyhole unlocked
 * and removes its silhouette. All board state is read through the Singleton<Board> instance.
 */
namespace BrataRen.MergeDragons
{
    public static class CloudDungeon
    {
        public static bool FitsKeyhole(DrawnObject possibleKey, Cell keyholeCell)
        {
            // Keys match by prefab name string, so two definitions with the same prefab name count
            // as the same key. The cell needs a KeyObjectDefinition, which MakeCellKeyhole sets.
            return possibleKey.Definition.PrefabName.Equals(keyholeCell.KeyObjectDefinition.PrefabName);
        }

        public static bool IsCloudDungeonFogId(FogGroupID fogId)
        {
            // Check if the fogId is part of the cloud dungeon
            var fogArray = System.Enum.GetNames(typeof(CloudDungeonFogGroupID));
            // Membership is decided by enum member name, not numeric value: a FogGroupID belongs
            // to the dungeon only if CloudDungeonFogGroupID has a member with the same name.
            var enumName = System.Enum.GetName(typeof(FogGroupID), fogId);
            return System.Array.IndexOf(fogArray, enumName) >= 0;
        }

        public static Cell FindKeyholeCellForFogId(FogGroupID fogId)
        {
            // Linear scan of every board cell that returns the first keyhole bound to this fog
            // group, or null when none is.
            foreach (var c in Singleton<Board>.Instance.AllCells)
            {
                if (c.IsKeyhole && c.KeyedFogGroupId == fogId)
                    return c;
            }

            return null;
        }

        public static void UnlockCloudDungeon(FogGroupID fogId)
        {
            // Each guard returns silently and changes nothing, so a call for a non-dungeon or
            // unknown fog id has no effect.
            if (!IsCloudDungeonFogId(fogId)) { return; } // Make sure FogID is one of the cloud dungeon ids
            
            if (Singleton<Board>.Instance.m_fogMap == null) { return; }

            if (Singleton<Board>.Instance.m_fogMap.FogAreas == null) { return; }

            if (!Singleton<Board>.Instance.m_fogMap.FogAreas.ContainsKey(fogId)) { return; }

            Singleton<Board>.Instance.m_fogMap.FogAreas[fogId].Unfog();

            Globals.CreateFromPrefabAt(
                "ParticleRoot_ChestUnlock",
                Singleton<Board>.Instance.m_fogMap.FogAreas[fogId].gameObject.transform.position);

            // The fog is already cleared at this point even if no keyhole cell is found.
            Cell keyholeCell = FindKeyholeCellForFogId(fogId);
            if (keyholeCell != null)
            {
                Globals.CreateFromPrefabAt(
                    "ParticleRoot_KeyholeUnlock_CloudDungeon",
                    keyholeCell.Occupant.DrawnObjectPosition);

                keyholeCell.IsUnlocked = true;
                if (keyholeCell.KeyObjectSilhoutte != null)
                {
                    // The silhouette is destroyed and its reference cleared, and pending particles
                    // are removed only in this branch, when a silhouette existed.
                    keyholeCell.KeyObjectSilhoutte.drawnObject.DestroyDrawnObject();
                    keyholeCell.KeyObjectSilhoutte = null;
                    keyholeCell.TryRemovePendingKeyholeParticles();
                }
            }
        }

        public static Component_KeyObject CreateSilhoutte(string prefabName, MetaCell atCell)
        {
            // The silhouette is a drawn object built from the key's own prefab, so it looks like
            // the key that fits.
            var cko = DrawnObject.Create(prefabName, null, -0.5f);
            // The root position is set from the meta cell's X and Y grid values.
            cko.SetRootPosition(new UnityEngine.Vector2(atCell.X, atCell.Y));
            cko.InitAsKeyhole();
            var component = cko.gameObject.AddComponent<Component_KeyObject>();
            component.drawnObject = cko;
            return component;
        }
        
        public static void MakeCellKeyhole(MetaCell metaCell, FogGroupID fogId, MatchObjectDefinition keyDefinition)
        {
            // All keyhole state is stored on the meta cell's anchor cell.
            Cell cell = metaCell.Anchor;
            cell.IsKeyhole = true;
            cell.KeyedFogGroupId = fogId;
            cell.KeyObjectDefinition = keyDefinition;
            cell.KeyObjectSilhoutte = CreateSilhoutte(keyDefinition.PrefabName, metaCell);
            // A keyhole created on a dead cell gets a dead silhouette as well.
            if (cell.Dead)
            {
                cell.KeyObjectSilhoutte.MakeDead();
            }
        }

        public static bool IsThereAnyCellWithFogAndDead()
        {
            // Death is a jagged array indexed [x][y], walked in full until the first match.
            var allDead = Singleton<Board>.Instance.m_mapData.Death;
            for (int x = 0; x < allDead.Length; x++)
            {
                for (int y = 0; y < allDead[x].Length; y++)
                {
                    var deadLevelTile = allDead[x][y];
                    // isVeil holds IsClearAt, so it is true where the fog is already cleared; the
                    // test below needs it false.
                    var isVeil =
                        Singleton<Board>.Instance.m_fogMap
                            .IsClearAt(x, y);
                    // Matches a tile that has a nonzero dead level and is still fogged. Null tiles
                    // are skipped.
                    if (deadLevelTile != null && deadLevelTile.DeadLevelValue != 0 && !isVeil)
                    {
                        //It has a dead level and it has fog
                        return true;
                    }
                }
            }

            return false; //Found no cells with Fog and dead
        }
    }
}
