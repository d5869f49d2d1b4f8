// Stand-in for the Spine runtime (namespace Spine): animation tracks as state. SetAnimation/AddAnimation queue
// TrackEntry objects per track; Update(delta) advances them, fires the Event callbacks keyed in the animation as
// their time passes, moves to a queued entry when its delay is reached, clears a track whose non-looping animation
// has ended, and fires End on every entry that is replaced or cleared.
using System.Collections.Generic;

namespace Spine {
	public class EventData {
		public string Name;
	}

	public class Event {
		public EventData Data;
		public float Time;

		public Event(string name, float time) {
			Data = new EventData { Name = name };
			Time = time;
		}
	}

	public class AnimationStateData {
		public SkeletonData SkeletonData { get; private set; }
		public float DefaultMix;
		private readonly Dictionary<string, float> _mixes = new Dictionary<string, float>();

		public AnimationStateData(SkeletonData skeletonData) {
			SkeletonData = skeletonData;
		}

		public void SetMix(string fromName, string toName, float duration) {
			_mixes[fromName + "\n" + toName] = duration;
		}

		public float GetMix(Animation from, Animation to) {
			float duration;
			return _mixes.TryGetValue(from.Name + "\n" + to.Name, out duration) ? duration : DefaultMix;
		}
	}

	public class TrackEntry {
		public Animation Animation { get; internal set; }
		public bool Loop { get; internal set; }
		/// <summary>Seconds played on this entry.</summary>
		public float Time { get; set; }
		/// <summary>Seconds after the previous entry's start at which this queued entry starts.</summary>
		public float Delay { get; internal set; }
		internal float LastTime = -1;
		internal TrackEntry Next;

		public float EndTime { get { return Animation.Duration; } }

		public event AnimationState.StartEndDelegate End;
		public event AnimationState.EventDelegate Event;

		internal void OnEnd(AnimationState state, int trackIndex) {
			if (End != null) End(state, trackIndex);
		}

		internal void OnEvent(AnimationState state, int trackIndex, Event e) {
			if (Event != null) Event(state, trackIndex, e);
		}

		public override string ToString() {
			return Animation.Name;
		}
	}

	public class AnimationState {
		public delegate void StartEndDelegate(AnimationState state, int trackIndex);
		public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);

		private readonly List<TrackEntry> _tracks = new List<TrackEntry>();
		public AnimationStateData Data { get; private set; }
		public float TimeScale { get; set; }

		public AnimationState(AnimationStateData data) {
			Data = data;
			TimeScale = 1;
		}

		public TrackEntry GetCurrent(int trackIndex) {
			return trackIndex < _tracks.Count ? _tracks[trackIndex] : null;
		}

		public void ClearTrack(int trackIndex) {
			TrackEntry current = GetCurrent(trackIndex);
			if (current == null) return;
			_tracks[trackIndex] = null;
			current.OnEnd(this, trackIndex);
		}

		/// <summary>Replaces the track's animation at once; anything queued on the track is dropped.</summary>
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) {
			TrackEntry entry = NewEntry(animationName, loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		/// <summary>
		/// Queues an animation after the last one on the track. A delay of 0 or less is counted from the end of the
		/// previous entry's animation, less the mix time between the two.
		/// </summary>
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) {
			TrackEntry entry = NewEntry(animationName, loop);
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null) {
				SetCurrent(trackIndex, entry);
				return entry;
			}
			while (last.Next != null) last = last.Next;
			if (delay <= 0) delay += last.EndTime - Data.GetMix(last.Animation, entry.Animation);
			entry.Delay = delay;
			last.Next = entry;
			return entry;
		}

		public void Update(float delta) {
			delta *= TimeScale;
			for (int i = 0; i < _tracks.Count; i++) {
				TrackEntry current = _tracks[i];
				if (current == null) continue;
				current.Time += delta;
				FireEvents(current, i);
				TrackEntry next = current.Next;
				if (next != null && current.Time >= next.Delay) {
					next.Time = current.Time - next.Delay;
					SetCurrent(i, next);
					FireEvents(next, i);
				} else if (next == null && !current.Loop && current.Time >= current.EndTime) {
					ClearTrack(i);
				}
			}
		}

		private TrackEntry NewEntry(string animationName, bool loop) {
			return new TrackEntry { Animation = Data.SkeletonData.FindAnimation(animationName), Loop = loop };
		}

		private void SetCurrent(int trackIndex, TrackEntry entry) {
			while (_tracks.Count <= trackIndex) _tracks.Add(null);
			TrackEntry previous = _tracks[trackIndex];
			_tracks[trackIndex] = entry;
			if (previous != null && previous != entry) {
				previous.Next = null;
				previous.OnEnd(this, trackIndex);
			}
		}

		/// <summary>Fires each keyed event whose time lies in (LastTime, Time], once per loop cycle passed.</summary>
		private void FireEvents(TrackEntry entry, int trackIndex) {
			float duration = entry.Animation.Duration;
			float from = entry.LastTime, to = entry.Time;
			entry.LastTime = to;
			if (to <= from || entry.Animation.Events.Count == 0) return;
			if (!entry.Loop || duration <= 0) {
				foreach (Event e in entry.Animation.Events.ToArray()) {
					if (e.Time > from && e.Time <= to) entry.OnEvent(this, trackIndex, e);
				}
				return;
			}
			for (int cycle = System.Math.Max(0, (int)System.Math.Floor(from / duration)); cycle * duration <= to; cycle++) {
				foreach (Event e in entry.Animation.Events.ToArray()) {
					float at = cycle * duration + e.Time;
					if (at > from && at <= to) entry.OnEvent(this, trackIndex, e);
				}
			}
		}
	}
}
