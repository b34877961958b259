// Stand-in for Spine (Spine, Spine.Unity): skeleton animations as data from the scene (name, duration,
// events at times), played on tracks that raise Event and End.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine {
	public class Skeleton {}

	public class EventData {
		public string Name { get; }
		public EventData(string name) { Name = name; }
	}

	public class Event {
		public float Time { get; }
		public EventData Data { get; }
		public Event(float time, EventData data) { Time = time; Data = data; }
	}

	public class Animation {
		public string Name { get; }
		public float Duration { get; }
		internal readonly Event[] events;
		public Animation(string name, float duration, params Event[] events) { Name = name; Duration = duration; this.events = events; }
	}

	public class TrackEntry {
		public Animation Animation { get; internal set; }
		public bool Loop { get; internal set; }
		public float TrackTime { get; set; }
		public float AnimationEnd => Animation.Duration;
		internal TrackEntry next;
	}

	public class AnimationState {
		readonly Animation[] animations;
		readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

		/// <summary>When a track passes an event's time.</summary>
		public event Action<TrackEntry, Spine.Event> Event;
		/// <summary>When an entry is replaced or cleared.</summary>
		public event Action<TrackEntry> End;

		public AnimationState(Animation[] animations) { this.animations = animations; }

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) {
			var entry = Entry(animationName, loop);
			Replace(trackIndex, entry);
			return entry;
		}

		/// <summary>Queued to start when the last entry of the track ends.</summary>
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) {
			// The delay argument is ignored: the queued entry starts only when the last one
			// reaches its end, where Spine uses the delay to set when it starts.
			var last = GetCurrent(trackIndex);
			if (last == null)
				return SetAnimation(trackIndex, animationName, loop);
			while (last.next != null)
				last = last.next;
			return last.next = Entry(animationName, loop);
		}

		public TrackEntry GetCurrent(int trackIndex) => tracks.TryGetValue(trackIndex, out var entry) ? entry : null;

		public void Update(float delta) {
			foreach (var track in tracks.Keys.ToList()) {
				var entry = tracks[track];
				float from = entry.TrackTime;
				entry.TrackTime += delta;
				foreach (var e in entry.Animation.events.Where(e => e.Time > from && e.Time <= entry.TrackTime))
					Event?.Invoke(entry, e);
				if (entry.TrackTime < entry.AnimationEnd || tracks[track] != entry)
					continue;
				if (entry.next != null) {
					entry.next.TrackTime = entry.TrackTime - entry.AnimationEnd;
					Replace(track, entry.next);
				} else if (entry.Loop) {
					entry.TrackTime %= entry.AnimationEnd;
				}
			}
		}

		TrackEntry Entry(string animationName, bool loop) =>
			new TrackEntry { Animation = animations.First(a => a.Name == animationName), Loop = loop };

		void Replace(int trackIndex, TrackEntry entry) {
			var old = GetCurrent(trackIndex);
			tracks[trackIndex] = entry;
			if (old != null)
				End?.Invoke(old);
		}
	}
}

namespace Spine.Unity {
	/// <summary>Plays its animations on its AnimationState each frame, starting with startingAnimation.</summary>
	public class SkeletonAnimation : MonoBehaviour {
		public Spine.Animation[] animations;
		public string startingAnimation;
		public bool startingLoop;
		public Spine.AnimationState state;
		public Spine.Skeleton skeleton;

		public Spine.AnimationState AnimationState => state;
		public string AnimationName => state.GetCurrent(0)?.Animation.Name;

		void Awake() {
			skeleton = new Spine.Skeleton();
			state = new Spine.AnimationState(animations);
			if (startingAnimation != null)
				state.SetAnimation(0, startingAnimation, startingLoop);
		}

		void Update() {
			state.Update(Time.deltaTime);
		}
	}
}
