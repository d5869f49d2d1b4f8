/*
 * Gives each smacktalk option a fixed, explicit integer from 0 to 7.
 */
using UnityEngine;
using com.syvefen.fra.utils;

namespace com.syvefen.fra.scenes.postGame
{
    public enum SmacktalkIds
    {
        AddMe = 0,
        Wow = 1,
        WellPlayed = 2,
        GG = 3,
        Happy = 4,
        Sad = 5,
        Angry = 6,
        Tounge = 7
    }
}
