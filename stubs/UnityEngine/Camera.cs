// Part of the UnityEngine stand-in: Camera (settings it is given, projection maths; no GPU).
using System;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		bool m_ortho;
		float m_orthoSize = 5f;
		float m_fov = 60f;
		float m_near = 0.3f;
		float m_far = 1000f;
		Rect m_rect = new Rect(0f, 0f, 1f, 1f);
		float m_depth;
		int m_cullingMask = -1;
		CameraClearFlags m_clearFlags = (CameraClearFlags)1;
		Color m_background = new Color(0.19f, 0.3f, 0.47f, 0f);
		bool m_occlusion = true;
		bool m_customView;
		Matrix4x4 m_view = Matrix4x4.Identity;

		public bool orthographic { get => m_ortho; set => m_ortho = value; }
		public float orthographicSize { get => m_orthoSize; set => m_orthoSize = value; }
		public float fieldOfView { get => m_fov; set => m_fov = value; }
		public float nearClipPlane { get => m_near; set => m_near = value; }
		public float farClipPlane { get => m_far; set => m_far = value; }
		// Unity 4 names.
		public float near { get => m_near; set => m_near = value; }
		public float far { get => m_far; set => m_far = value; }
		public Rect rect { get => m_rect; set => m_rect = value; }
		public float depth { get => m_depth; set => m_depth = value; }
		public int cullingMask { get => m_cullingMask; set => m_cullingMask = value; }
		public CameraClearFlags clearFlags { get => m_clearFlags; set => m_clearFlags = value; }
		public Color backgroundColor { get => m_background; set => m_background = value; }
		public bool useOcclusionCulling { get => m_occlusion; set => m_occlusion = value; }

		// Once set, it replaces the transform as the view (until the camera is reset).
		public Matrix4x4 worldToCameraMatrix
		{
			get => m_customView ? m_view : ViewFromTransform();
			set { m_view = value; m_customView = true; }
		}

		// The viewport size in pixels on the host's screen (UnityEngine.StandIn.Player.ScreenWidth/Height).
		public int pixelWidth => (int)(Clamp01(m_rect.width, m_rect.x) * StandIn.Player.ScreenWidth + 0.5f);
		public int pixelHeight => (int)(Clamp01(m_rect.height, m_rect.y) * StandIn.Player.ScreenHeight + 0.5f);

		static float Clamp01(float size, float pos)
		{
			float a = Math.Max(0f, pos), b = Math.Min(1f, pos + size);
			return Math.Max(0f, b - a);
		}

		float Aspect
		{
			get
			{
				float w = m_rect.width * StandIn.Player.ScreenWidth, h = m_rect.height * StandIn.Player.ScreenHeight;
				return h > 0f ? w / h : 1f;
			}
		}

		Matrix4x4 ViewFromTransform()
		{
			// Camera space looks down -z: flip z of the inverse camera transform (scale ignored).
			Transform t = transform;
			Matrix4x4 m = Matrix4x4.Inverse(Matrix4x4.TRS(t.position, t.rotation, Vector3.One));
			m.m20 = -m.m20; m.m21 = -m.m21; m.m22 = -m.m22; m.m23 = -m.m23;
			return m;
		}

		// Half extents of the view at a given depth.
		void HalfExtents(float depth, out float hw, out float hh)
		{
			hh = m_ortho ? m_orthoSize : depth * (float)Math.Tan(m_fov * Math.PI / 360.0);
			hw = hh * Aspect;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = worldToCameraMatrix.MultiplyPoint(position);
			float depth = -v.z;
			HalfExtents(depth, out float hw, out float hh);
			float nx = hw != 0f ? v.x / hw : 0f, ny = hh != 0f ? v.y / hh : 0f;
			return new Vector3((nx + 1f) * 0.5f, (ny + 1f) * 0.5f, depth);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float depth = position.z;
			HalfExtents(depth, out float hw, out float hh);
			Vector3 v = new Vector3((position.x * 2f - 1f) * hw, (position.y * 2f - 1f) * hh, -depth);
			return Matrix4x4.Inverse(worldToCameraMatrix).MultiplyPoint(v);
		}

		// The ray starts on the near plane.
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 a = ViewportToWorldPoint(new Vector3(position.x, position.y, m_near));
			Vector3 b = ViewportToWorldPoint(new Vector3(position.x, position.y, m_near + 1f));
			return new Ray(a, Vector3.Sub(b, a));
		}

		// Screen pixel of a world point, y measured from the top of the screen (for the host).
		internal Vector3 WorldToScreenTop(Vector3 p)
		{
			Vector3 vp = WorldToViewportPoint(p);
			float W = StandIn.Player.ScreenWidth, H = StandIn.Player.ScreenHeight;
			float x = (m_rect.x + vp.x * m_rect.width) * W;
			float y = (m_rect.y + vp.y * m_rect.height) * H;
			return new Vector3(x, H - y, vp.z);
		}
	}
}
