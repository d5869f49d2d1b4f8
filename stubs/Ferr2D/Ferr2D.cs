// Stand-in for Ferr2D Terrain Tools (Ferr2DT_TerrainMaterial, namespace Ferr): the terrain material asset type the
// map themes refer to (no terrain is built here), and ColorUtil.ToHex for rich-text colour tags.
using System;
using UnityEngine;

public class Ferr2DT_TerrainMaterial : ScriptableObject {
}

namespace Ferr {
	public static class ColorUtil {
		/// <summary>The colour as RRGGBBAA hex digits, e.g. opaque red gives "FF0000FF".</summary>
		public static string ToHex(Color color) {
			return Byte(color.r) + Byte(color.g) + Byte(color.b) + Byte(color.a);
		}

		private static string Byte(float channel) {
			return ((int)Math.Round(Math.Clamp(channel, 0f, 1f) * 255f)).ToString("X2");
		}
	}
}
