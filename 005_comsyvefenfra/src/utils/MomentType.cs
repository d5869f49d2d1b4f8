/*
 * Generic takes 0, the default value, and the later kinds count up implicitly.
 */
using UnityEngine;

namespace com.syvefen.fra.utils
{
    public enum MomentType
    {
        Generic,
        Kill,
        Finish,
        Clan,
        Block,
        AboutToDrop
    }
}
