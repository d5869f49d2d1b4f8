/*
 * Asset type pairing a terrain material with a platform material for a theme.
 */
using UnityEngine;

namespace com.syvefen.fra.map
{
    [CreateAssetMenu]
    public class ThemeTerrain : ScriptableObject
    {
        public Ferr2DT_TerrainMaterial TerrainMaterial;
        public Ferr2DT_TerrainMaterial PlatformMaterial;      
    }
}
