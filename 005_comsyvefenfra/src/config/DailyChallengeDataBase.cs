/*
 * Container whose challenges map holds the daily challenge pool, keyed by id.
 */
using System.Collections.Generic;

namespace com.syvefen.fra.config
{
    public class DailyChallengeDataBase
    {
        public Dictionary<int, DailyChallengeData> challenges;
    }
}
