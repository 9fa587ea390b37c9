/*
 * Plain data records for social profiles. One record holds a player's identity, camp, picture URL
 * and game stats, and a second type wraps a list of such players.
 */
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;

namespace BrataRen.MergeDragons
{
    public class GGSocialPlayer
    {
        public string PlayerID;
        public string PlayerTag;
        public string PlayerName;
        public string CampName;

        public string ProfilePictureURL;

        public int DragonPower;
        public int DragonsDiscovered;
        public int Score;
        public int StarCount;
        public string BestLevelID;
        
        /// <summary>
        /// Fixed at construction and false unless the constructor is told otherwise.
        /// </summary>
        public readonly bool IsOwnProfile;

        /// <summary>
        /// Outside code must use the full constructor; this one can only be reached from inside the
        /// class or through reflection.
        /// </summary>
        private GGSocialPlayer()
        {

        }

        public GGSocialPlayer(
            string i_playerID, string i_playerTag, string i_playerName, string i_campName,
            string i_profilePictureURL,
            int i_dragonPower, int i_dragonsDiscovered, int i_score, int i_starCount,
            string i_bestLevelID, bool i_isOwnProfile = false)
        {
            PlayerID = i_playerID;
            PlayerTag = i_playerTag;
            PlayerName = i_playerName;
            CampName = i_campName;

            ProfilePictureURL = i_profilePictureURL;

            DragonPower = i_dragonPower;
            DragonsDiscovered = i_dragonsDiscovered;
            Score = i_score;
            StarCount = i_starCount;
            BestLevelID = i_bestLevelID;

            IsOwnProfile = i_isOwnProfile;
        }
    }

    public class GGSocialPlayerList
    {
        public List<GGSocialPlayer> PlayerList;

        /// <summary>
        /// Stores the given list itself, so later changes to that list show through PlayerList.
        /// </summary>
        public GGSocialPlayerList(List<GGSocialPlayer> i_playerList)
        {
            PlayerList = i_playerList;
        }
    }
}
