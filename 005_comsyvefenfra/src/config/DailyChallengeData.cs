/*
 * Data for one daily challenge, bound from JSON by field name or built by the factories below.
 */
namespace com.syvefen.fra.config
{
    public class DailyChallengeData
    {
        public int id;
        public int pool;
        public int image;
        /// <summary>
        /// The placeholder text stays when the JSON omits the field.
        /// </summary>
        public string title = "INVALID CHALLENGE ID";
        public string text = "INVALID CHALLENGE ID";
        public int rewardType = 1;
        public bool hidden;
        public int goal;
        public int rewardAmount;
        public float saved = 0f;

        /// <summary>
        /// Builds a pool 2 challenge with only id, texts and goal set; the other fields keep their
        /// defaults, such as reward type 1 and reward amount 0.
        /// </summary>
        public static DailyChallengeData CreatePool2FakeDaily(int powerUpIdToCreate, string title, string text, int goal)
        {
            return new DailyChallengeData()
            {
                id = powerUpIdToCreate,
                title = title,
                text = text,
                pool = 2,
                goal = goal
            };
        }

        /// <summary>
        /// Same as the pool 2 factory, then moves the entry to pool 3.
        /// </summary>
        public static DailyChallengeData CreatePool3FakeDaily(int powerUpIdToCreate, string title, string text,
            int goal)
        {
            DailyChallengeData data = DailyChallengeData.CreatePool2FakeDaily(powerUpIdToCreate, title, text, goal);
            data.pool = 3;
            return data;
        }
    }
}
