// Stand-in for Unity's Animation (UnityEngine): named clip states whose time runs at their speed each frame; clip events go out through SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		private List<string> _names = new List<string>();
		private List<AnimationClip> _clips = new List<AnimationClip>();
		private List<AnimationState> _states = new List<AnimationState>();
		private int _statesOwner;

		public AnimationClip clip { get; set; }

		// the play states belong to this component alone: a clone starts again from the clips, stopped
		private List<AnimationState> states
		{
			get
			{
				if (_statesOwner != GetInstanceID())
				{
					_states = new List<AnimationState>();
					for (int i = 0; i < _clips.Count; i++)
						_states.Add(new AnimationState(_names[i], _clips[i]));
					_statesOwner = GetInstanceID();
				}
				return _states;
			}
		}

		public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }

		public bool isPlaying { get { return states.Exists(s => s.enabled); } }

		public bool IsPlaying(string name)
		{
			AnimationState state = this[name];
			return state != null && state.enabled;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			List<AnimationState> list = states;
			_names.Add(newName);
			_clips.Add(clip);
			list.Add(new AnimationState(newName, clip));
		}

		public bool Play()
		{
			return Play(states.Find(s => s.clip == clip));
		}

		public bool Play(string name)
		{
			return Play(this[name]);
		}

		// stops the others; the state goes on from its time (a stopped one is at 0)
		private bool Play(AnimationState state)
		{
			if (state == null)
				return false;
			foreach (AnimationState s in states)
				if (s != state)
					Stop(s);
			state.enabled = true;
			return true;
		}

		public void Blend(string name)
		{
			AnimationState state = this[name];
			if (state != null)
				state.enabled = true;
		}

		public void Stop()
		{
			foreach (AnimationState s in states)
				Stop(s);
		}

		private static void Stop(AnimationState state)
		{
			state.enabled = false;
			state.time = 0f;
		}

		internal override void EngineTick()
		{
			List<AnimationState> list = states;
			for (int i = 0; i < list.Count; i++)
				if (list[i].enabled)
					Advance(list[i], Time.deltaTime);
		}

		// Loop runs on for ever; the others stop at the end (or at 0 going backward),
		// before the events are sent, so that a receiver may play the clip again
		private void Advance(AnimationState state, float dt)
		{
			if (state.speed == 0f)
				return;
			float from = state.time, len = state.length, to = from + state.speed * dt;
			bool loop = state.clip.wrapMode == WrapMode.Loop;
			if (!loop)
				to = Mathf.Clamp(to, 0f, len);
			state.time = to;
			if (!loop && (state.speed > 0f ? to >= len : to <= 0f))
				Stop(state);
			SendEvents(state, from, to, loop);
		}

		// an event is sent each time the clip's time reaches it (starting on it does not count)
		private void SendEvents(AnimationState state, float from, float to, bool loop)
		{
			float len = state.length;
			bool forward = to > from;
			foreach (AnimationEvent evt in state.clip.eventList.ToArray())
			{
				float t = evt.time;
				int hits;
				if (loop && len > 0f)
					hits = (int)(forward ? Math.Floor((to - t) / len) - Math.Floor((from - t) / len)
						: Math.Ceiling((from - t) / len) - Math.Ceiling((to - t) / len));
				else
					hits = forward ? (from < t && t <= to ? 1 : 0) : (to <= t && t < from ? 1 : 0);
				for (int i = 0; i < hits; i++)
					gameObject.SendMessage(evt.functionName, null);
			}
		}
	}
}
