// Engine stand-in: the plainest physics the scripts rest on. Wheels speed up, brake and steer a
// Rigidbody along its heading (no gravity, no ground, no friction); BoxColliders that begin to
// overlap get OnTriggerEnter or OnCollisionEnter; rays test every active BoxCollider.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Rigidbody : Component {
		public Vector3 velocity;
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1;
	}

	public class Collider : Component {
		public bool isTrigger;
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class WheelCollider : Collider {
		public float steerAngle;
		public float motorTorque;
		public float brakeTorque;

		/// <summary>
		/// Gives the collider's own transform turned by steerAngle; Unity's pose also carries the
		/// suspension travel and the wheel's rolling spin.
		/// </summary>
		public void GetWorldPose (out Vector3 pos, out Quaternion quat) {
			pos = transform.position;
			quat = transform.rotation * Quaternion.Euler(0, steerAngle, 0);
		}
	}

	public struct ContactPoint {
		public Vector3 point;
	}

	public class Collision {
		public Transform transform;
		public ContactPoint[] contacts;
	}

	public struct Ray {
		internal Vector3 origin, direction;
		internal Ray (Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit {
		public Transform transform;
		public Vector3 point;
		internal float distance;
	}

	public static class Physics {
		static HashSet<(BoxCollider, BoxCollider, bool)> touching = new HashSet<(BoxCollider, BoxCollider, bool)>();

		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo) {
			hitInfo = RaycastAll(origin, direction, float.PositiveInfinity).FirstOrDefault();
			return hitInfo.transform != null;
		}
		public static bool Raycast (Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo); }

		/// <summary>Every box the ray enters within maxDistance, nearest first; a box it starts in is not hit.</summary>
		public static RaycastHit[] RaycastAll (Vector3 origin, Vector3 direction, float maxDistance) {
			List<RaycastHit> hits = new List<RaycastHit>();
			direction = direction.normalized;
			foreach (BoxCollider box in Active<BoxCollider>()) {
				Vector3 o = box.transform.InverseTransformPoint(origin), d = box.transform.InverseTransformPoint(origin + direction) - o;
				Vector3 min = box.center - box.size / 2, max = box.center + box.size / 2;
				float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
				for (int i = 0; i < 3; i++) {
					float oi = Axis(o, i), di = Axis(d, i), a = (Axis(min, i) - oi) / di, b = (Axis(max, i) - oi) / di;
					if (Math.Abs(di) < 1e-9) {
						if (oi < Axis(min, i) || oi > Axis(max, i))
							exit = -1;
					} else {
						enter = Math.Max(enter, Math.Min(a, b));
						exit = Math.Min(exit, Math.Max(a, b));
					}
				}
				if (enter >= 0 && enter <= exit && enter <= maxDistance)
					hits.Add(new RaycastHit { transform = box.transform, point = origin + direction * enter, distance = enter });
			}
			// Sorting is this stub's choice; Unity's RaycastAll returns hits in no set order.
			return hits.OrderBy(h => h.distance).ToArray();
		}

		static float Axis (Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

		static IEnumerable<T> Active<T> () {
			return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();
		}

		internal static void Step () {
			foreach (Rigidbody body in Active<Rigidbody>().Where(b => !b.isKinematic))
				Move(body);
			Contacts();
		}

		/// <summary>
		/// Motor torque speeds the body along its forward, brake torque slows it to a stop, and the
		/// steering wheels turn its heading by their angle for each wheelbase it travels.
		/// </summary>
		static void Move (Rigidbody body) {
			Transform t = body.transform;
			float speed = Vector3.Dot(body.velocity, t.forward), motor = 0, brake = 0, steer = 0, steering = 0, front = float.MinValue, back = float.MaxValue;
			foreach (WheelCollider wheel in body.GetComponentsInChildren<WheelCollider>()) {
				motor += wheel.motorTorque;
				brake += wheel.brakeTorque;
				if (wheel.steerAngle != 0) {
					steer += wheel.steerAngle;
					steering++;
				}
				float z = t.InverseTransformPoint(wheel.transform.position).z;
				front = Math.Max(front, z);
				back = Math.Min(back, z);
			}
			speed += motor / body.mass * Time.deltaTime;
			speed = Mathf.MoveTowards(speed, 0, brake / body.mass * Time.deltaTime);
			if (steering > 0 && front > back)
				t.Rotate(Vector3.up, steer / steering * speed * Time.deltaTime / (front - back));
			// Any sideways velocity, including one a script set, is replaced each step by speed
			// along the heading; a Unity body keeps it.
			body.velocity = t.forward * speed;
			t.position = t.position + body.velocity * Time.deltaTime;
		}

		static void Contacts () {
			List<BoxCollider> boxes = Active<BoxCollider>().ToList();
			Vector3[] min = new Vector3[boxes.Count], max = new Vector3[boxes.Count];
			for (int i = 0; i < boxes.Count; i++)
				Bounds(boxes[i], out min[i], out max[i]);
			HashSet<(BoxCollider, BoxCollider, bool)> now = new HashSet<(BoxCollider, BoxCollider, bool)>();
			List<(BoxCollider a, BoxCollider b, bool trigger, Vector3 point)> begun = new List<(BoxCollider, BoxCollider, bool, Vector3)>();
			for (int i = 0; i < boxes.Count; i++)
				for (int j = i + 1; j < boxes.Count; j++) {
					Vector3 aMin = min[i], aMax = max[i], bMin = min[j], bMax = max[j];
					// Overlap is tested on world boxes that hold each turned box, so two rotated
					// boxes can get contact messages while apart, where Unity tests their real
					// shapes.
					if (aMin.x > bMax.x || bMin.x > aMax.x || aMin.y > bMax.y || bMin.y > aMax.y || aMin.z > bMax.z || bMin.z > aMax.z)
						continue;
					var pair = (boxes[i], boxes[j], boxes[i].isTrigger || boxes[j].isTrigger);
					if (now.Add(pair) && !touching.Contains(pair)) {
						Vector3 point = new Vector3(Math.Max(aMin.x, bMin.x) + Math.Min(aMax.x, bMax.x), Math.Max(aMin.y, bMin.y) + Math.Min(aMax.y, bMax.y), Math.Max(aMin.z, bMin.z) + Math.Min(aMax.z, bMax.z)) / 2;
						begun.Add((pair.Item1, pair.Item2, pair.Item3, point));
					}
				}
			touching = now;
			foreach (var c in begun) {
				// Trigger messages go to any overlapping pair here, even with no Rigidbody on
				// either side; Unity sends them only when at least one of the pair has a
				// Rigidbody.
				if (c.trigger) {
					Engine.SendToObject(c.a.gameObject, "OnTriggerEnter", _ => true, c.b);
					Engine.SendToObject(c.b.gameObject, "OnTriggerEnter", _ => true, c.a);
				} else if (Moving(c.a) || Moving(c.b)) {
					ContactPoint[] contacts = { new ContactPoint { point = c.point } };
					Engine.SendToObject(c.a.gameObject, "OnCollisionEnter", _ => true, new Collision { transform = c.b.transform, contacts = contacts });
					Engine.SendToObject(c.b.gameObject, "OnCollisionEnter", _ => true, new Collision { transform = c.a.transform, contacts = contacts });
				}
			}
		}

		/// <summary>The world box that holds the collider's turned box.</summary>
		static void Bounds (BoxCollider box, out Vector3 min, out Vector3 max) {
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = -min;
			for (int i = 0; i < 8; i++) {
				Vector3 p = box.transform.TransformPoint(box.center + Vector3.Scale(box.size / 2, new Vector3(i % 2 * 2 - 1, i / 2 % 2 * 2 - 1, i / 4 * 2 - 1)));
				min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
				max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
			}
		}

		static bool Moving (Collider c) {
			for (Transform t = c.transform; t != null; t = t.parent)
				if (t.GetComponent<Rigidbody>() is Rigidbody body && body != null)
					return !body.isKinematic;
			return false;
		}
	}
}
