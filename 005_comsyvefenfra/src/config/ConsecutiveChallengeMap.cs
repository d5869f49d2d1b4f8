/*
 * Consecutive-login rewards keyed by integer, deserialised as a plain dictionary.
 */
using System.Collections.Generic;

namespace com.syvefen.fra.config
{
    public class ConsecutiveChallengeMap : Dictionary<int, ConsecutiveChallengeConfig>
    {
    }
}
