/*
 * Defines the clan records read and written as JSON: ClanState carries identity and emblem,
 * OpenClanState adds rating, member count and level, and JoinClanSync bundles a clan, its member
 * list and a ClanRank. Emblem stores the indices that make up a clan emblem and can be built from
 * a ClanEmblem UI object.
 */
using System.Collections.Generic;
using com.syvefen.fra.audio;
using com.syvefen.fra.config;
using Newtonsoft.Json;
using UnityEngine;

namespace com.syvefen.fra.model
{
    public class ClanState
    {
        [JsonProperty("_id")]
        public string Id;

        [JsonProperty("a")]
        public string Tag;

        [JsonProperty("b")]
        public string Name;

        [JsonProperty("c")]
        public Emblem Emblem;
    } 

    public class OpenClanState : ClanState
    {
        [JsonProperty("r")]
        public long Rating;

        [JsonProperty("d")]
        public int Members;

        [JsonProperty("h")]
        public int Level;
    }

    public class Clan 
    {
        
    }

    public class JoinClanSync
    {
        [JsonProperty("a")]
        public ClanState ClanState;

        [JsonProperty("b")]
        public List<Friend> ClanMembers;

        [JsonProperty("c")]
        public ClanRank ClanRank;
    }

    public class Emblem
    {
        [JsonProperty("a")]
        public int BackgroundColor;

        [JsonProperty("g")]
        public int BackgroundEmblemColor;

        [JsonProperty("b")]
        public int ShapeColor;

        [JsonProperty("c")]
        public int IconColor;

        [JsonProperty("d")]
        public int ShapeSymbol;

        [JsonProperty("e")]
        public int IconSymbol;

        [JsonProperty("f")]
        public int Border;

        [JsonProperty("h")]
        public int CurrentWinner;

        /// <summary>
        /// Written out because declaring the ClanEmblem constructor removes the implicit
        /// parameterless one, which Newtonsoft and plain construction rely on.
        /// </summary>
        public Emblem()
        {
         
        }

        /// <summary>
        /// Copies six indices from the UI emblem; Border and CurrentWinner are not set and stay
        /// zero.
        /// </summary>
        public Emblem(com.syvefen.fra.ui.ClanEmblem emblemToCreate)
        {
            BackgroundColor = emblemToCreate.GetBannerColorIndex();
            ShapeSymbol = emblemToCreate.GetBaseSpriteIndex();
            ShapeColor = emblemToCreate.GetBaseColorIndex();
            IconSymbol = emblemToCreate.GetIconSpriteIndex();
            IconColor = emblemToCreate.GetIconColorIndex();
            BackgroundEmblemColor = emblemToCreate.GetEmblemBackgroundColorIndex();
        }

        internal List<int> ToList()
        {
            // The order here is fixed and differs from the JSON key order; Border and
            // CurrentWinner are left out.
            return new List<int>() { BackgroundColor, BackgroundEmblemColor, ShapeColor, IconColor, ShapeSymbol, IconSymbol };
        }
    }
}
