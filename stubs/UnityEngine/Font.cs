// Part of the UnityEngine stand-in: Font and CharacterInfo (Unity 4 fields), with a virtual atlas.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct CharacterInfo
	{
		public int index;
		public Rect uv;
		public Rect vert;
		public float width;
		public bool flipped;
	}

	// Every character has a glyph in a 32-unit design size: 16 wide for ASCII and half-width kana,
	// 32 for the rest. The atlas is a 256x256 grid of 32-pixel cells (8192x8192, no pixels kept);
	// character c sits in cell (c % 256, c / 256), so a UV maps back to its character.
	public sealed class Font : Object
	{
		internal const int Cell = 32;
		internal const int Cols = 256;
		internal const int AtlasSize = Cell * Cols;

		// Strings passed to RequestCharactersInTexture during the current frame (all fonts).
		internal static readonly List<string> s_requested = new List<string>();

		Material m_material;

		internal Font(string name)
		{
			this.name = name;
			Texture2D atlas = new Texture2D(AtlasSize, AtlasSize) { fontAtlas = this };
			atlas.name = "Font Texture";
			m_material = new Material(Shader.Find("UI/Default Font")) { mainTexture = atlas };
			m_material.name = "Font Material";
		}

		public Material material { get => m_material; set => m_material = value; }

		internal static int Advance(char c) => c < 0x80 || (c >= 0xFF61 && c <= 0xFF9F) ? 16 : 32;

		public bool GetCharacterInfo(char ch, out CharacterInfo info)
		{
			int w = Advance(ch);
			float s = 1f / AtlasSize;
			info = new CharacterInfo
			{
				index = ch,
				width = w,
				// uv.y is the bottom of the cell; vert is relative to the pen on the baseline,
				// y up: top 28 above it, height -32 (down).
				uv = new Rect((ch % Cols) * Cell * s, (ch / Cols) * Cell * s, w * s, Cell * s),
				vert = new Rect(0f, 28f, w, -32f),
				flipped = false,
			};
			return true;
		}

		public void RequestCharactersInTexture(string characters)
		{
			if (characters != null) s_requested.Add(characters);
		}

		internal static char CharAt(float u, float v)
		{
			int col = Math.Clamp((int)Math.Floor(u * Cols), 0, Cols - 1);
			int row = Math.Clamp((int)Math.Floor(v * Cols), 0, Cols - 1);
			return (char)(row * Cols + col);
		}
	}
}
