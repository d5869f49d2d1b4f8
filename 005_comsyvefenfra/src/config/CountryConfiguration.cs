/*
 * Loads a packaged country list on the first lookup and indexes it by numeric code, so GetCountry
 * can resolve a code or fall back to a default entry.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace com.syvefen.fra.config
{
public class CountryConfiguration
{
	private static CountryConfiguration _instance;

	private static CountryConfiguration Instance
	{
		get
		{
			if( _instance == null )
			{
				// Init must run before any lookup, because GetCountry reads only _countryMap and
				// never the Countries list.
				_instance = ReadJson( "countries" );
				_instance.Init( );
			}

			return _instance;
		}
	}
	
	public class Country
	{
		[JsonProperty("c")]
		public int NumericCode;
		[JsonProperty("n")]
		public string Name;
		[JsonProperty("s")]
		public string StringCode;
		
		public override string ToString()
		{
			return Name + ":" + NumericCode;
		}
	}
	public List<Country> Countries;

	private Dictionary<int, Country> _countryMap;

	public static int DEFAULT_COUNTRY = 840;

	private static CountryConfiguration ReadJson( string filename )
	{
		string json = Resources.Load<TextAsset>( "config/" + filename ).text;
		return JsonConvert.DeserializeObject<CountryConfiguration>( json );
	}

	private void Init( )
	{
		_countryMap = new Dictionary<int,Country>( );
		foreach( var country in Countries )
		{
			// Add throws on a repeated numeric code, so every code in the country list must be
			// unique.
			_countryMap.Add( country.NumericCode, country );
		}
	}

	public static Country GetCountry( int numericCode )
	{
		if (Instance._countryMap.ContainsKey(numericCode))
		{
			return Instance._countryMap[numericCode];
		}
		// Unknown codes return the DEFAULT_COUNTRY entry; if that code is missing too, the indexer
		// throws KeyNotFoundException.
		return Instance._countryMap[DEFAULT_COUNTRY];
		
	}
}
}
