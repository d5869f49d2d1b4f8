/*
 * Checks that the configuration singleton loads the bundled JSON files into its store, power-up,
 * award, map and icon sections, and that a downloaded set missing a required section is flagged as
 * corrupt. Each test calls Config.Reload before it reads Config.Instance, because the instance and
 * the CorruptConfigFiles flag reflect only the most recent reload. The second test writes a full
 * downloaded set, reloads, and then deletes those files and reloads again so that later tests get
 * the bundled configuration back.
 */
using System;
using System.IO;
using com.syvefen.fra.config;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class ConfigTests
    {
        /// <summary>
        /// The five section files that the corrupt-set test copies into the downloaded location and
        /// deletes afterwards. The version file is left out of this list because the test writes it
        /// separately with its own content.
        /// </summary>
        private static readonly string[] Files =
        {
            StoreConfiguration.Path, PowerupConfiguration.Path, AwardConfiguration.Path,
            MapConfiguration.Path, PlayerIconConfiguration.Path
        };

        [Fact]
        public void BundledFilesLoad()
        {
            // Rebuilds the singleton from the files on disk, so the assertions below do not depend
            // on whatever an earlier test loaded.
            Config.Reload();
            Config config = Config.Instance;

            Assert.False(Config.CorruptConfigFiles);
            Assert.Equal("1.7.0", config.CurrentVersion);
            Assert.Equal(ShopProduct.EProductType.ACCESSORY, config.StoreConfig.GetProduct(1006).GetProductType());
            Assert.True(config.StoreConfig.GetProduct(13001).IsCrate());
            Assert.Equal(3, config.StoreConfig.outfitSlots.Count);
            // Golden rarity-2 hat: MajorAccessory[2] 3000 times goldFactor[2] 3.
            Assert.Equal(9000, config.StoreConfig.GetProduct(3002).GetPrice());
            // InitStore puts the power-ups into the store, and their challenges into the awards.
            Assert.Equal(ShopProduct.EProductType.POWERUP, config.StoreConfig.GetProduct(10008).GetProductType());
            Assert.True(config.PowerupConfig.Store.ContainsKey(10001));
            Assert.NotNull(config.AwardConfig.GetDailyChallengeData(2001));
            Assert.Equal("Forest Run", config.MapConfig.maps[1].title);
            Assert.True(config.IconConfig.HasConfig(4));
        }

        [Fact]
        public void MissingSectionMarksFilesCorrupt()
        {
            // A complete downloaded set (all five files plus the version file) replaces the
            // bundled one, so a downloaded store file without "avatars" must fail the check.
            string versionPath = Config.GetPath(ConfigFileLocation.Downloaded, DownloadedVersion.Path);
            Directory.CreateDirectory(Path.GetDirectoryName(versionPath));
            try
            {
                foreach (string name in Files)
                {
                    // Each downloaded file starts from the parsed content of its bundled
                    // counterpart, read from the Resources folder next to the test binaries. Only
                    // the store file then loses its "avatars" section.
                    string bundled = Path.Combine(AppContext.BaseDirectory, "Resources",
                        Config.GetPath(ConfigFileLocation.Package, name) + ".json");
                    JObject json = JObject.Parse(File.ReadAllText(bundled));
                    if (name == StoreConfiguration.Path)
                    {
                        json.Remove("avatars");
                    }
                    File.WriteAllText(Config.GetPath(ConfigFileLocation.Downloaded, name), json.ToString());
                }
                // Writing the version file completes the downloaded set, which lets the downloaded
                // files replace the bundled ones on the next reload.
                File.WriteAllText(versionPath, "{\"downloadedVersion\":\"1.7.1\"}");

                Config.Reload();

                Assert.True(Config.CorruptConfigFiles);
                // A corrupt set reports the version "0", not the downloaded "1.7.1" and not the
                // bundled "1.7.0".
                Assert.Equal("0", Config.Instance.CurrentVersion);
            }
            finally
            {
                // This cleanup and the final reload also run when an assertion fails, so no later
                // test loads the broken store file.
                foreach (string name in Files)
                {
                    File.Delete(Config.GetPath(ConfigFileLocation.Downloaded, name));
                }
                File.Delete(versionPath);
                Config.Reload();
            }
        }
    }
}
