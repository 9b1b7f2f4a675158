// Stand-in for the Unity engine (headless): the parts that only hold state. Nothing is drawn and no
// sound is heard; animations, sounds and movies keep their time as they would play.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width = 256, height = 256;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		Dictionary<string, float> floats = new Dictionary<string, float>();
		public Material() { }
		public Material(Material source) { color = source.color; mainTexture = source.mainTexture; floats = new Dictionary<string, float>(source.floats); name = source.name; }
		public float GetFloat(string property) { float v; return floats.TryGetValue(property, out v) ? v : 0f; }
		public void SetFloat(string property, float value) { floats[property] = value; }
	}

	/// <summary>One material instance per renderer, as Unity's renderer.material gives.</summary>
	public class Renderer : Component
	{
		public bool enabled = true;
		Material _material = new Material();
		bool owned = true;
		public Material material
		{
			get { if (!owned) { _material = new Material(_material); owned = true; } return _material; }
			set { _material = value; owned = true; }
		}
		internal override void ResetClone() { owned = false; }
	}

	public class LineRenderer : Renderer
	{
		public List<Vector3> points = new List<Vector3>();
		public float startWidth, endWidth;
		public void SetVertexCount(int count)
		{
			while (points.Count < count) points.Add(Vector3.zero);
			if (points.Count > count) points.RemoveRange(count, points.Count - count);
		}
		public void SetPosition(int index, Vector3 position) { points[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Rect pixelInset;
		public Color color = Color.grey;
	}

	public class ParticleSystem : Component, ITicking
	{
		public float duration = 1f;
		public float emissionRate = 10f;
		public bool isPlaying { get; private set; }
		float t;
		public void Play() { isPlaying = true; t = 0f; }
		public void Stop() { isPlaying = false; }
		/// <summary>
		/// Does nothing, since no particles exist in this stub; Unity's Clear removes the live
		/// particles.
		/// </summary>
		public void Clear() { }
		void ITicking.Tick() { if (isPlaying && (t += Time.deltaTime) >= duration) isPlaying = false; }
	}

	public static class Gizmos
	{
		public static Color color;
		/// <summary>
		/// Both draw calls do nothing in this stub, while Unity draws the wire shape in the Scene
		/// view.
		/// </summary>
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
	}

	public class AnimationState
	{
		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float speed = 1f;
		public float time;
		internal bool playing;
		public float length { get { return clip.length; } }
	}

	/// <summary>A clip plays while its time runs from one end to the other at the state's speed.</summary>
	public class Animation : Behaviour, ITicking
	{
		public AnimationClip clip;
		List<AnimationState> states = new List<AnimationState>();

		public void AddClip(AnimationClip c, string newName) { states.Add(new AnimationState { clip = c, name = newName }); }
		public AnimationState this[string stateName] { get { return State(stateName); } }
		AnimationState State(string n)
		{
			AnimationState s = states.FirstOrDefault(a => a.name == n);
			if (s == null && clip != null && clip.name == n) { AddClip(clip, n); s = states.Last(); }
			return s;
		}

		public bool isPlaying { get { return states.Any(s => s.playing); } }
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string animation)
		{
			AnimationState s = State(animation);
			if (s == null) { Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			foreach (AnimationState o in states) o.playing = false;
			if (!s.playing && (s.speed >= 0f ? s.time >= s.length : s.time <= 0f)) s.time = s.speed >= 0f ? 0f : s.length;
			s.playing = true;
			return true;
		}
		public void Stop() { foreach (AnimationState s in states) { s.playing = false; s.time = 0f; } }
		public void Rewind() { foreach (AnimationState s in states) s.time = 0f; }

		void ITicking.Tick()
		{
			foreach (AnimationState s in states.Where(s => s.playing))
			{
				s.time += Time.deltaTime * s.speed;
				if (s.speed > 0f ? s.time >= s.length : s.speed < 0f && s.time <= 0f) { s.playing = false; s.time = Mathf.Clamp(s.time, 0f, s.length); }
			}
		}
	}

	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour, ITicking
	{
		AudioClip _clip;
		bool paused;
		public bool loop;
		public float volume = 1f;
		public float time;
		public bool isPlaying { get; private set; }

		/// <summary>Another clip stops the source at time 0.</summary>
		public AudioClip clip { get { return _clip; } set { if (value != _clip) Stop(); _clip = value; } }
		/// <summary>Starts from 0, or resumes after Pause.</summary>
		public void Play() { if (!paused) time = 0f; paused = false; isPlaying = clip != null; }
		public void Stop() { isPlaying = paused = false; time = 0f; }
		public void Pause() { paused |= isPlaying; isPlaying = false; }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
		/// <summary>As Unity: a "One shot audio" object plays the clip and is destroyed at its end.</summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null) return;
			GameObject g = new GameObject("One shot audio");
			g.transform.position = position;
			AudioSource source = g.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Object.Destroy(g, clip.length);
		}

		void ITicking.Tick()
		{
			if (!isPlaying) return;
			time += Time.frameTime;
			if (time < clip.length) return;
			time = 0f;
			isPlaying = loop;
		}
	}

	/// <summary>A movie plays for its length; its sound is a clip of its own.</summary>
	public class MovieTexture : Texture
	{
		public float duration = 1f;
		public AudioClip audioClip;
		/// <summary>
		/// Always true in this stub; Unity reports false until the movie has loaded enough to play.
		/// </summary>
		public bool isReadyToPlay { get { return true; } }
		bool playing;
		float t;
		int lastFrame;

		public bool isPlaying { get { Advance(); return playing; } }
		public void Play() { Advance(); playing = true; }
		public void Pause() { Advance(); playing = false; }
		public void Stop() { playing = false; t = 0f; }
		// A movie is an asset, not a component: it catches up on the frames run since it was last looked at.
		void Advance()
		{
			if (playing) t += (Host.frameCount - lastFrame) * Time.frameTime;
			lastFrame = Host.frameCount;
			if (t >= duration) { playing = false; t = 0f; }
		}
	}
}
