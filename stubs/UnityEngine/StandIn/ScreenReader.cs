// Part of the UnityEngine stand-in: reads the drawn text back from the font glyph quads (host API).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.StandIn
{
	// For each camera (by depth), every mesh on an active object of a layer the camera sees is
	// searched for submeshes whose material's mainTexture is a font atlas. Each quad (6 indices) is a
	// glyph: its UVs give the character and its corners, through the camera, the screen box. Copies
	// of one character within 2.5 pixels (the game's outline draws a string five times) count once,
	// the last drawn kept. Glyphs with the same top that touch are joined into runs.
	internal static class ScreenReader
	{
		sealed class Glyph
		{
			internal char ch;
			internal float x, y, r, b;
			internal Color color;
		}

		internal static List<TextRun> Read(List<Camera> cams)
		{
			List<TextRun> runs = new List<TextRun>();
			foreach (Camera cam in cams)
			{
				List<Glyph> glyphs = new List<Glyph>();
				foreach (GameObject go in Scene.objects)
				{
					if (go.destroyed || !go.activeInHierarchy || go.layer < 0 || go.layer > 31) continue;
					if ((cam.cullingMask & (1 << go.layer)) == 0) continue;
					MeshFilter mf = go.GetComponent<MeshFilter>();
					Renderer mr = go.GetComponent<Renderer>();
					if (mf == null || mr == null || mf.mesh == null) continue;
					Read(cam, go.transform.LocalToWorld, mf.mesh, mr.m_materials, glyphs);
				}
				runs.AddRange(Join(glyphs, cam.depth));
			}
			return runs;
		}

		static void Read(Camera cam, Matrix4x4 l2w, Mesh mesh, Material[] mats, List<Glyph> glyphs)
		{
			Vector3[] verts = mesh.m_vertices;
			Vector2[] uvs = mesh.m_uv;
			Color[] cols = mesh.m_colors;
			float W = Player.ScreenWidth, H = Player.ScreenHeight;
			Rect vr = cam.rect;
			float left = vr.x * W, right = (vr.x + vr.width) * W, top = H - (vr.y + vr.height) * H, bottom = H - vr.y * H;
			int[] q = new int[4];
			for (int sub = 0; sub < mesh.m_triangles.Count && sub < mats.Length; sub++)
			{
				Material mat = mats[sub];
				if ((object)mat == null || !(mat.mainTexture is Texture2D tex) || tex.fontAtlas == null) continue;
				int[] tris = mesh.m_triangles[sub];
				for (int i = 0; i + 5 < tris.Length; i += 6)
				{
					q[0] = tris[i]; q[1] = tris[i + 1]; q[2] = tris[i + 2]; q[3] = tris[i + 4];
					float u = 0f, v = 0f, x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue, alpha = 0f;
					bool ok = true, inDepth = false;
					foreach (int k in q)
					{
						if (k < 0 || k >= verts.Length || k >= uvs.Length) { ok = false; break; }
						u += uvs[k].x;
						v += uvs[k].y;
						Vector3 p = cam.WorldToScreenTop(l2w.MultiplyPoint(verts[k]));
						x0 = Math.Min(x0, p.x); x1 = Math.Max(x1, p.x);
						y0 = Math.Min(y0, p.y); y1 = Math.Max(y1, p.y);
						if (p.z >= cam.nearClipPlane && p.z <= cam.farClipPlane) inDepth = true;
						alpha = Math.Max(alpha, k < cols.Length ? cols[k].a : 1f);
					}
					if (!ok || !inDepth || alpha <= 0f) continue;
					float cx = (x0 + x1) * 0.5f, cy = (y0 + y1) * 0.5f;
					if (cx < left || cx > right || cy < top || cy > bottom) continue;
					Glyph g = new Glyph
					{
						ch = Font.CharAt(u / 4f, v / 4f),
						x = x0, y = y0, r = x1, b = y1,
						color = q[0] < cols.Length ? cols[q[0]] : new Color(1f, 1f, 1f, 1f),
					};
					glyphs.RemoveAll(o => o.ch == g.ch && Math.Abs(o.x - g.x) <= 2.5f && Math.Abs(o.y - g.y) <= 2.5f);
					glyphs.Add(g);
				}
			}
		}

		static List<TextRun> Join(List<Glyph> glyphs, float depth)
		{
			glyphs.Sort((a, b) =>
			{
				long ka = (long)Math.Round(a.y * 4f), kb = (long)Math.Round(b.y * 4f);
				return ka != kb ? ka.CompareTo(kb) : a.x.CompareTo(b.x);
			});
			List<TextRun> runs = new List<TextRun>();
			TextRun run = null;
			StringBuilder sb = new StringBuilder();
			float end = 0f;
			foreach (Glyph g in glyphs)
			{
				if (run != null && Math.Abs(g.y - run.Y) <= 0.5f && Math.Abs(g.x - end) <= 1.5f)
				{
					sb.Append(g.ch);
					end = g.r;
					run.Height = Math.Max(run.Height, g.b - run.Y);
					continue;
				}
				Close(run, sb, end, runs);
				run = new TextRun { X = g.x, Y = g.y, Height = g.b - g.y, Color = g.color, Depth = depth };
				sb.Clear().Append(g.ch);
				end = g.r;
			}
			Close(run, sb, end, runs);
			return runs;
		}

		static void Close(TextRun run, StringBuilder sb, float end, List<TextRun> runs)
		{
			if (run == null) return;
			run.Text = sb.ToString();
			run.Width = end - run.X;
			runs.Add(run);
		}
	}
}
