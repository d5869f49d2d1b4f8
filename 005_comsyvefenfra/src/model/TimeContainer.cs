using System;

namespace com.syvefen.fra.model
{
    /// <summary>
    /// A countdown: remembers when the given number of seconds runs out and tells how many whole
    /// seconds are left (rounded up, never below 0).
    /// </summary>
    public class TimeContainer
    {
        private DateTime _endsAt;

        public TimeContainer(long secondsRemaining)
        {
            SetSecondsRemaining(secondsRemaining);
        }

        public void SetSecondsRemaining(long seconds)
        {
            _endsAt = DateTime.UtcNow.AddSeconds(seconds);
        }

        public long GetSecondsRemaining()
        {
            double left = (_endsAt - DateTime.UtcNow).TotalSeconds;
            return left <= 0 ? 0L : (long) Math.Ceiling(left);
        }
    }
}
