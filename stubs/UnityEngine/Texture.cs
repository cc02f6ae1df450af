// Part of the UnityEngine stand-in: Texture and Texture2D (sizes, PNG decoding; no GPU).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int m_width;
		internal int m_height;
		FilterMode m_filterMode = FilterMode.Bilinear;

		public int width => m_width;
		public int height => m_height;
		public FilterMode filterMode { get => m_filterMode; set => m_filterMode = value; }
	}

	public sealed class Texture2D : Texture
	{
		// RGBA, 4 bytes a pixel, rows from the top; null while blank (nothing drawn or loaded).
		internal byte[] pixels;
		// Set on a font's atlas: its UV cells map back to characters.
		internal Font fontAtlas;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width;
			m_height = height;
		}

		internal Texture2D(int width, int height) { m_width = width; m_height = height; }

		// Decodes a PNG and takes its size; false (texture unchanged) if the data is not a PNG.
		public bool LoadImage(byte[] data)
		{
			if (!Png.Decode(data, out int w, out int h, out byte[] rgba)) return false;
			m_width = w;
			m_height = h;
			pixels = rgba;
			return true;
		}

		// There is no real GPU: the screen reads as blank pixels.
		public void ReadPixels(Rect source, int destX, int destY) { }

		public void Apply() { }

		internal override void DestroyNow()
		{
			destroyed = true;
			pixels = null;
		}
	}

	// A small PNG decoder: every colour type at 8 bits, palette and grey at 1-8 bits, 16-bit by its
	// high byte. Chunk CRCs are not checked (the game patches PLTE bytes in place). An interlaced
	// image keeps its size but stays blank.
	internal static class Png
	{
		internal static bool Decode(byte[] d, out int w, out int h, out byte[] rgba)
		{
			w = h = 0;
			rgba = null;
			if (d == null || d.Length < 33 || d[0] != 0x89 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G') return false;
			int depth = 0, ctype = 0, interlace = 0;
			byte[] plte = null, trns = null;
			MemoryStream idat = new MemoryStream();
			int p = 8;
			while (p + 8 <= d.Length)
			{
				int len = (d[p] << 24) | (d[p + 1] << 16) | (d[p + 2] << 8) | d[p + 3];
				string type = System.Text.Encoding.ASCII.GetString(d, p + 4, 4);
				int s = p + 8;
				if (len < 0 || s + len > d.Length) len = Math.Max(0, d.Length - s);
				if (type == "IHDR")
				{
					w = (d[s] << 24) | (d[s + 1] << 16) | (d[s + 2] << 8) | d[s + 3];
					h = (d[s + 4] << 24) | (d[s + 5] << 16) | (d[s + 6] << 8) | d[s + 7];
					depth = d[s + 8];
					ctype = d[s + 9];
					interlace = d[s + 12];
				}
				else if (type == "PLTE") plte = Slice(d, s, len);
				else if (type == "tRNS") trns = Slice(d, s, len);
				else if (type == "IDAT") idat.Write(d, s, len);
				else if (type == "IEND") break;
				p = s + len + 4;
			}
			if (w <= 0 || h <= 0) return false;
			rgba = new byte[w * h * 4];
			if (interlace != 0) return true;
			try
			{
				byte[] raw;
				idat.Position = 0;
				using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
				using (MemoryStream o = new MemoryStream())
				{
					z.CopyTo(o);
					raw = o.ToArray();
				}
				int channels = ctype == 0 ? 1 : ctype == 2 ? 3 : ctype == 3 ? 1 : ctype == 4 ? 2 : 4;
				int bpp = Math.Max(1, channels * depth / 8);
				int stride = (w * channels * depth + 7) / 8;
				byte[] prev = new byte[stride], cur = new byte[stride];
				for (int y = 0; y < h; y++)
				{
					int rp = y * (stride + 1);
					if (rp + 1 + stride > raw.Length) break;
					int filter = raw[rp];
					Buffer.BlockCopy(raw, rp + 1, cur, 0, stride);
					Unfilter(filter, cur, prev, bpp);
					for (int x = 0; x < w; x++) Pixel(cur, x, depth, ctype, plte, trns, rgba, (y * w + x) * 4);
					byte[] t = prev; prev = cur; cur = t;
				}
			}
			catch (InvalidDataException) { }
			return true;
		}

		static byte[] Slice(byte[] d, int s, int len)
		{
			byte[] r = new byte[len];
			Buffer.BlockCopy(d, s, r, 0, len);
			return r;
		}

		static void Unfilter(int f, byte[] cur, byte[] prev, int bpp)
		{
			for (int i = 0; i < cur.Length; i++)
			{
				int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
				int v;
				switch (f)
				{
					case 1: v = a; break;
					case 2: v = b; break;
					case 3: v = (a + b) >> 1; break;
					case 4:
						int pp = a + b - c, pa = Math.Abs(pp - a), pb = Math.Abs(pp - b), pc = Math.Abs(pp - c);
						v = pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
						break;
					default: v = 0; break;
				}
				cur[i] = (byte)(cur[i] + v);
			}
		}

		// Sample n (0-based) of a row, scaled to 8 bits (palette indices are not scaled).
		static int Sample(byte[] row, int n, int depth, bool scale)
		{
			if (depth == 8) return row[n];
			if (depth == 16) return row[n * 2];
			int bit = n * depth, v = (row[bit >> 3] >> (8 - depth - (bit & 7))) & ((1 << depth) - 1);
			return scale ? v * 255 / ((1 << depth) - 1) : v;
		}

		static void Pixel(byte[] row, int x, int depth, int ctype, byte[] plte, byte[] trns, byte[] o, int q)
		{
			int r, g, b, a = 255;
			switch (ctype)
			{
				case 0:
					r = g = b = Sample(row, x, depth, true);
					break;
				case 2:
					r = Sample(row, x * 3, depth, true); g = Sample(row, x * 3 + 1, depth, true); b = Sample(row, x * 3 + 2, depth, true);
					break;
				case 3:
					int i = Sample(row, x, depth, false);
					r = plte != null && i * 3 + 2 < plte.Length ? plte[i * 3] : 0;
					g = plte != null && i * 3 + 2 < plte.Length ? plte[i * 3 + 1] : 0;
					b = plte != null && i * 3 + 2 < plte.Length ? plte[i * 3 + 2] : 0;
					if (trns != null && i < trns.Length) a = trns[i];
					break;
				case 4:
					r = g = b = Sample(row, x * 2, depth, true); a = Sample(row, x * 2 + 1, depth, true);
					break;
				default:
					r = Sample(row, x * 4, depth, true); g = Sample(row, x * 4 + 1, depth, true);
					b = Sample(row, x * 4 + 2, depth, true); a = Sample(row, x * 4 + 3, depth, true);
					break;
			}
			o[q] = (byte)r; o[q + 1] = (byte)g; o[q + 2] = (byte)b; o[q + 3] = (byte)a;
		}
	}
}
