/*
 * Client-side user model with two variants: Friend adds visibility flags and Player adds gift and
 * invite tracking. FromApiUser and FromNakamaUser build either variant from Nakama data and copy
 * the same profile and stats fields. GetStats packs the stats back into a Stats payload.
 * ShouldAppear, overridden by each variant, decides whether a user is listed in normal mode or in
 * edit mode.
 */
using System;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using static BrataRen.MergeDragons.BrataRen.Friends.GGNakamaFriendApi.Payload;
using Nakama;
using UnityEngine;
using Payload = BrataRen.MergeDragons.BrataRen.Friends.GGNakamaFriendApi.Payload;

public class GGUserModel
{
    public class Friend : GGUserModel
    {
        public bool IsHidden;
        public bool IsBlocked;
        public int ProfileType;
        public string Source;
        public int Status;

        public Friend()
        {

        }

        /// <summary>
        /// Copies only the shared profile fields; IsHidden, IsBlocked, ProfileType, Source and
        /// Status keep their defaults.
        /// </summary>
        public Friend(GGUserModel user)
        {
            Id = user.Id;
            ProfilePicUrl = user.ProfilePicUrl;
            Name = user.Name;
            CampName = user.CampName;
            Tag = user.Tag;
            DragonPower = user.DragonPower;
            DragonsDiscovered = user.DragonsDiscovered;
            Score = user.Score;
            StarCount = user.StarCount;
            BestLevelId = user.BestLevelId;
            ServogramId = user.ServogramId;
            Disabled = user.Disabled;
        }

        /// <summary>
        /// Disabled users never appear. Outside edit mode, any hidden or blocked friend is left
        /// out. In edit mode with reporting enabled, only blocked friends can appear, and in every
        /// edit-mode case ProfileType must differ from 1.
        /// </summary>
        public override bool ShouldAppear(bool editMode)
        {
            if (Disabled)
            {
                return false;
            }
            if (!editMode)
            {
                return !IsHidden && !IsBlocked;
            }
            if (MergeDragonsAppConfig.FRIEND_REPORTING_ENABLED && !IsBlocked)
            {
                return false;
            }
            return ProfileType != 1;
        }
    }

    public class Player : GGUserModel
    {
        public int RewardsClaimed;
        /// <summary>
        /// Derived from GiftRecipients, so adding a recipient id is what raises the count, and a
        /// duplicate id counts twice.
        /// </summary>
        public int GiftsSent
        {
            get
            {
                return GiftRecipients.Count;
            }
        }

        public int InvitesSent;

        public long InviteResetTimestamp;
        public long GiftResetTimestamp;

        public List<string> GiftRecipients = new List<string>();

        public Player()
        {

        }

        /// <summary>
        /// A player counts as created once a non-empty Tag is set; both factory methods take Tag
        /// from the metadata.
        /// </summary>
        public bool IsCreated()
        {
            return !String.IsNullOrEmpty(Tag);
        }

        /// <summary>
        /// Players are listed only outside edit mode.
        /// </summary>
        public override bool ShouldAppear(bool editMode)
        {
            return !editMode;
        }
    }

    public string Id;

    public string Tag;
    public string Name;
    public string CampName;
    public string ServogramId;

    public string ProfilePicUrl;

    public int DragonPower;
    public int DragonsDiscovered;
    public int Score;
    public int StarCount;
    public string BestLevelId;

    public bool Disabled;
    
    public GGUserModel()
    {

    }
    
    /// <summary>
    /// The metadata arrives as a JSON string and is parsed with JsonUtility; Name and CampName both
    /// take the display name.
    /// </summary>
    public static T FromApiUser<T>(IApiUser user) where T : GGUserModel, new()
    {
        UserMetadata userMetadata = JsonUtility.FromJson<UserMetadata>(user.Metadata);
        T newUser = new T
        {
            Id = user.Id,
            ProfilePicUrl = user.AvatarUrl,
            
            Name = user.DisplayName,
            CampName = user.DisplayName,
            
            Tag = userMetadata.tag,
            DragonPower = userMetadata.dragon_power,
            DragonsDiscovered = userMetadata.dragons_discovered,
            Score = userMetadata.score,
            StarCount = userMetadata.stars,
            BestLevelId = userMetadata.best_level,
            ServogramId = userMetadata.servogram_id,
            Disabled = userMetadata.disabled
        };
        return newUser;
    }

    /// <summary>
    /// Same mapping as FromApiUser, except that the metadata comes already parsed on the payload
    /// user.
    /// </summary>
    public static T FromNakamaUser<T>(Payload.User user) where T : GGUserModel, new()
    {
        UserMetadata userMetadata = user.metadata;
        T newUser = new T
        {
            Id = user.id,

            Name = user.display_name,
            CampName = user.display_name,
            
            ProfilePicUrl = user.avatar_url,

            Tag = userMetadata.tag,
            DragonPower = userMetadata.dragon_power,
            DragonsDiscovered = userMetadata.dragons_discovered,
            Score = userMetadata.score,
            StarCount = userMetadata.stars,
            BestLevelId = userMetadata.best_level,
            ServogramId = userMetadata.servogram_id,
            Disabled = userMetadata.disabled
        };
        return newUser;
    }

    /// <summary>
    /// Packs the five stat fields into a Stats payload and leaves the identity fields out.
    /// </summary>
    public Stats GetStats()
    {
        return new Stats()
        {
            dragon_power = DragonPower,
            dragons_discovered = DragonsDiscovered,
            score = Score,
            stars = StarCount,
            best_level = BestLevelId
        };
    }

    /// <summary>
    /// Base users appear in both modes.
    /// </summary>
    public virtual bool ShouldAppear(bool editMode)
    {
        return true;
    }

    public override string ToString()
    {
        return $"{nameof(Id)}: {Id}, {nameof(Tag)}: {Tag}, {nameof(Name)}: {Name}";
    }
}
