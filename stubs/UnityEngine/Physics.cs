// Stand-in for Unity: cameras, rays, colliders and rigid bodies under one plain rule of physics.
using System;

namespace UnityEngine
{
	public class Camera : Component
	{
		public float fieldOfView = 60;

		public static Camera main
		{
			get { GameObject o = PlayerLoop.objects.Find(g => g.active && g.tag == "MainCamera" && g.camera != null); return o == null ? null : o.camera; }
		}

		float tan { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }
		float aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			return transform.position + transform.rotation * new Vector3((2 * v.x - 1) * tan * aspect * v.z, (2 * v.y - 1) * tan * v.z, v.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			return new Vector3((l.x / (l.z * tan * aspect) + 1) / 2 * Screen.width, (l.y / (l.z * tan) + 1) / 2 * Screen.height, l.z);
		}

		public Ray ScreenPointToRay(Vector3 s)
		{
			s.z = 1;
			return new Ray(transform.position, (ScreenToWorldPoint(s) - transform.position).normalized);
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit
	{
		public Transform transform;
		public Vector3 point;
		public Rigidbody rigidbody { get { return transform == null ? null : transform.rigidbody; } }
	}

	public class BoxCollider : Component
	{
		public Vector3 size = Vector3.one;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		// The nearest active collider whose box, unrotated, the ray meets
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			float best = float.MaxValue;
			foreach (GameObject o in PlayerLoop.objects)
			{
				BoxCollider box = o.GetComponent<BoxCollider>();
				if (!o.active || box == null) continue;
				Vector3 c = o.transform.position, h = Vector3.Scale(box.size, o.transform.localScale) / 2;
				float near = 0, far = float.MaxValue;
				for (int i = 0; i < 3; i++)
				{
					if (Math.Abs(ray.direction[i]) < 1e-6f)
					{
						if (Math.Abs(ray.origin[i] - c[i]) > h[i]) far = -1;
						continue;
					}
					float t1 = (c[i] - h[i] - ray.origin[i]) / ray.direction[i], t2 = (c[i] + h[i] - ray.origin[i]) / ray.direction[i];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near <= far && near < best)
				{
					best = near;
					hit.transform = o.transform;
					hit.point = ray.origin + ray.direction * near;
				}
			}
			return hit.transform != null;
		}
	}

	// A pushed body turns by its angular velocity in degrees and, at the next physics step,
	// lies flat on the face nearest down, at rest on the ground
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public bool isKinematic;

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		/// <summary>
		/// Mode and mass are ignored, and every force adds straight to velocity. Unity divides by
		/// mass and, for Force, also scales by the time step.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode) { if (!isKinematic) velocity += force; }
		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		public void AddTorque(Vector3 torque, ForceMode mode) { if (!isKinematic) angularVelocity += torque; }

		/// <summary>
		/// Velocity never moves the body and gravity is never applied. OnCollisionEnter goes out
		/// after each push without any other body touching.
		/// </summary>
		internal void step()
		{
			if (velocity == Vector3.zero && angularVelocity == Vector3.zero) return;
			Transform t = transform;
			Quaternion turn = Quaternion.Euler(angularVelocity);
			velocity = angularVelocity = Vector3.zero;
			if (isKinematic) return;
			t.rotation = turn * t.rotation;
			Vector3 top = Vector3.down;
			foreach (Vector3 a in new[] { Vector3.up, Vector3.down, Vector3.right, Vector3.left, Vector3.forward, Vector3.back })
				if ((t.rotation * a).y > top.y) top = t.rotation * a;
			t.rotation = Quaternion.FromToRotation(top, Vector3.up) * t.rotation;
			// The height comes only from the body's own scale, wherever the floor is.
			t.position = new Vector3(t.position.x, t.localScale.y / 2, t.position.z);
			gameObject.SendMessage("OnCollisionEnter");
		}
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}
}
