// Stand-in for the Spine runtime (namespace Spine): animation tracks as state. SetAnimation/AddAnimation queue
// TrackEntry objects per track; Update(delta) advances them, moves to a queued entry when its delay is reached, clears
// a track whose non-looping animation has ended, and fires End on every entry that is replaced or cleared. No skeleton
// data files exist here, so no animation has keyed events and an entry's Event never fires.
using System.Collections.Generic;

namespace Spine {
	public class EventData {
		public string Name;
	}

	public class Event {
		public EventData Data;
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
		internal TrackEntry Next;

		public float EndTime { get { return Animation.Duration; } }

		public event AnimationState.StartEndDelegate End;
#pragma warning disable CS0067 // never raised: no animation has keyed events here
		public event AnimationState.EventDelegate Event;
#pragma warning restore CS0067

		internal void OnEnd(AnimationState state, int trackIndex) {
			if (End != null) End(state, trackIndex);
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
				TrackEntry next = current.Next;
				if (next != null && current.Time >= next.Delay) {
					next.Time = current.Time - next.Delay;
					SetCurrent(i, next);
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
	}
}
