// Stands in for Unity's physics, animation, camera and renderer components, kept plain: boxes in
// their object's frame, an upright capsule that stands on box tops, clips that are only a clock.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		internal bool Live { get { return enabled && !destroyed && gameObject.inScene && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		/// <summary>The box's world bounds, as the axis-aligned box around its corners.</summary>
		internal void Bounds(out Vector3 min, out Vector3 max)
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = -min;
			for (int i = 0; i < 8; i++) {
				Vector3 c = center + new Vector3(((i & 1) - 0.5f) * size.x, (((i >> 1) & 1) - 0.5f) * size.y, (((i >> 2) & 1) - 0.5f) * size.z);
				Vector3 w = m.MultiplyPoint3x4(c);
				min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
				max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
			}
		}

		internal static IEnumerable<BoxCollider> All()
		{
			foreach (GameObject go in Player.objects.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is BoxCollider b && b.Live) yield return b;
		}
	}

	public sealed class ControllerColliderHit
	{
		public Collider collider;
	}

	/// <summary>An upright capsule, handled as the box around it.</summary>
	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public bool isGrounded { get; private set; }
		HashSet<Collider> inside = new HashSet<Collider>();

		internal override Component Copy()
		{
			CharacterController c = (CharacterController)base.Copy();
			c.inside = new HashSet<Collider>();
			return c;
		}

		void Extent(Vector3 pos, out Vector3 min, out Vector3 max)
		{
			float hy = Math.Max(height / 2f, radius);
			Vector3 c = pos + center;
			min = new Vector3(c.x - radius, c.y - hy, c.z - radius);
			max = new Vector3(c.x + radius, c.y + hy, c.z + radius);
		}
		static bool Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax)
		{
			return amin.x < bmax.x && amax.x > bmin.x && amin.y < bmax.y && amax.y > bmin.y && amin.z < bmax.z && amax.z > bmin.z;
		}

		/// <summary>Moves, lands on the top of a solid box it comes down onto, stops at and reports a solid box it runs into, and enters triggers.</summary>
		public void Move(Vector3 motion)
		{
			const float skin = 0.01f;
			Vector3 from = transform.position, to = from + motion, min, max;
			Extent(from, out Vector3 fmin, out Vector3 fmax);
			Extent(to, out min, out max);
			List<BoxCollider> boxes = new List<BoxCollider>(BoxCollider.All());
			isGrounded = false;
			if (motion.y <= 0f) {
				float best = float.MinValue;
				foreach (BoxCollider b in boxes) {
					if (b.isTrigger || b.gameObject == gameObject) continue;
					b.Bounds(out Vector3 bmin, out Vector3 bmax);
					if (min.x < bmax.x && max.x > bmin.x && min.z < bmax.z && max.z > bmin.z
						&& bmax.y <= fmin.y + skin && bmax.y >= min.y - skin && bmax.y > best) best = bmax.y;
				}
				if (best > float.MinValue) {
					to.y += best - min.y;
					isGrounded = true;
					Extent(to, out min, out max);
				}
			}
			List<BoxCollider> hits = new List<BoxCollider>();
			foreach (BoxCollider b in boxes) {
				if (b.isTrigger || b.gameObject == gameObject) continue;
				b.Bounds(out Vector3 bmin, out Vector3 bmax);
				if (Overlap(min + new Vector3(0, skin, 0), max, bmin, bmax)) hits.Add(b);
			}
			if (hits.Count > 0) {
				to.x = from.x;
				to.z = from.z;
			}
			transform.position = to;
			foreach (BoxCollider b in hits)
				Player.Send(gameObject, "OnControllerColliderHit", new ControllerColliderHit { collider = b });
			Extent(to, out min, out max);
			HashSet<Collider> now = new HashSet<Collider>();
			foreach (BoxCollider b in BoxCollider.All()) {
				if (!b.isTrigger || b.gameObject == gameObject) continue;
				b.Bounds(out Vector3 bmin, out Vector3 bmax);
				if (!Overlap(min, max, bmin, bmax)) continue;
				now.Add(b);
				if (inside.Contains(b)) continue;
				Player.Send(gameObject, "OnTriggerEnter", b);
				Player.Send(b.gameObject, "OnTriggerEnter", this);
			}
			inside = now;
		}
	}

	public static class Physics
	{
		/// <summary>Answers a straight-down ray against the boxes of the layers in the mask. Boxes count a
		/// little wider (skin), so that a ray on the seam of two turned boxes, whose rounded bounds leave
		/// a hair's gap, still hits.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			const float skin = 0.001f;
			foreach (BoxCollider b in BoxCollider.All()) {
				if ((layerMask & (1 << b.gameObject.layer)) == 0) continue;
				b.Bounds(out Vector3 min, out Vector3 max);
				if (origin.x >= min.x - skin && origin.x <= max.x + skin && origin.z >= min.z - skin && origin.z <= max.z + skin
					&& max.y >= origin.y - distance && min.y <= origin.y + 0.001f) return true;
			}
			return false;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		public Rect pixelRect = new Rect(0, 0, 480, 800);

		/// <summary>A 60-degree vertical perspective through the camera's transform, in pixels of pixelRect counted from the bottom.</summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float f = 1f / (float)Math.Tan(30.0 * Math.PI / 180.0);
			float sx = l.x / l.z * f * pixelRect.height / pixelRect.width, sy = l.y / l.z * f;
			return new Vector3(pixelRect.x + (sx + 1f) / 2f * pixelRect.width, pixelRect.y + (sy + 1f) / 2f * pixelRect.height, l.z);
		}
	}

	public sealed class AnimationEvent
	{
		public string functionName;
		public int intParameter;
		public float time;
	}

	public sealed class AnimationClip : Object
	{
		internal List<AnimationEvent> events = new List<AnimationEvent>();
		public void AddEvent(AnimationEvent evt) { events.Add(evt); }
	}

	public sealed class AnimationState
	{
		public float time;
		public float speed = 1f;
		public float length;
		public AnimationClip clip = new AnimationClip();
		internal bool loop, playing;
	}

	/// <summary>Named clips with a length, played one at a time: a cross-fade is a plain switch.</summary>
	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string queued;

		/// <summary>Host side: adds a clip.</summary>
		public void AddClip(string name, float length, bool loop)
		{
			states[name] = new AnimationState { length = length, loop = loop };
		}
		public AnimationState this[string name] { get { return states[name]; } }
		public bool isPlaying { get { foreach (AnimationState s in states.Values) if (s.playing) return true; return false; } }
		public bool IsPlaying(string name) { return states[name].playing; }

		public bool Play(string name)
		{
			foreach (KeyValuePair<string, AnimationState> kv in states)
				if (kv.Key != name && kv.Value.playing) { kv.Value.playing = false; kv.Value.time = 0f; }
			states[name].playing = true;
			queued = null;
			return true;
		}
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void CrossFadeQueued(string name, float fadeLength) { queued = name; }

		/// <summary>Moves the playing clip on by dt, calling its events as their time passes.</summary>
		internal void Advance(float dt)
		{
			foreach (KeyValuePair<string, AnimationState> kv in new List<KeyValuePair<string, AnimationState>>(states)) {
				AnimationState s = kv.Value;
				if (!s.playing) continue;
				float t0 = s.time, t1 = t0 + dt * s.speed;
				s.time = t1;
				foreach (AnimationEvent e in s.clip.events.ToArray()) {
					float et = e.time;
					while (s.loop && et + s.length <= t0) et += s.length;
					for (; et <= t1; et += s.length) {
						if (et > t0) Player.Send(gameObject, e.functionName, e.intParameter);
						if (!s.loop || s.length <= 0f) break;
					}
				}
				if (!s.loop && s.time >= s.length) {
					s.playing = false;
					s.time = 0f;
					if (queued != null) Play(queued);
				}
			}
		}

		internal override Component Copy()
		{
			Animation a = (Animation)base.Copy();
			a.states = new Dictionary<string, AnimationState>();
			foreach (KeyValuePair<string, AnimationState> kv in states) a.AddClip(kv.Key, kv.Value.length, kv.Value.loop);
			return a;
		}
	}
}
