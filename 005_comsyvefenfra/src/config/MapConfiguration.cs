/*
 * Map definitions keyed by integer id; the document counts as valid only when maps is present.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace com.syvefen.fra.config
{

	public class MapConfiguration : ConfigFile
	{
		public Dictionary<int, MapData> maps;

		public override bool IsValid()
		{
			if (maps == null)
			{
				return false;
			}
			return base.IsValid();
		}

		public static string Path = "mapConfig";
		public class MapData
		{
			public string title = "MAP TITLE";
			public string text = "TEXT";
			public int theme;
			public float start;
			public float goal;
			/// <summary>
			/// Set to int.MaxValue when the JSON omits minBuild.
			/// </summary>
			public int minBuild = int.MaxValue;
			public Dictionary<int, BoxData> boxes;
		}
		public class BoxData
		{
			public float x, y;
		}
	}
}
