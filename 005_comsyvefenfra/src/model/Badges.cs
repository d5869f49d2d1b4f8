/*
 * Keeps three independent counters, for friend requests, shop and clan messages, each created once
 * in the constructor and never replaced because the setters are private.
 */
using Newtonsoft.Json;

namespace com.syvefen.fra.model {
    public class Badges {
        public Badges()
        {
            ClanMessages = new Badge();
            Shop = new Badge();
            FriendRequests = new Badge();
        }

        public Badge FriendRequests { get; private set; }
        public Badge Shop { get; private set; }
        public Badge ClanMessages { get; private set; }
    }

    public class Badge
    {
        private int _counter;
        public int Get()
        {
            return _counter;
        }

        /// <summary>
        /// Adds i to the counter as given; Clear sets it back to zero.
        /// </summary>
        public void Increment(int i)
        {
            _counter += i;
        }

        public void Clear()
        {
            _counter = 0;
        }

    }
}
