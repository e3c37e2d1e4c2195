/*
 * Checks helpers that need no module boot: preference listeners and their PlayerPrefs write, patch
 * metadata parsed from a URL with its round trip and hash check, and where one transform stands
 * relative to another.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FoundationTests : TestWorld
    {
        [Fact]
        public void SavedSettingReachesItsListenersAndPlayerPrefs()
        {
            var heard = new List<float>();
            System.Action<float> listener = heard.Add;
            PlayerPrefsManager.AddListener<float>("Sensitivity", listener);

            PlayerPrefsManager.SaveValue("Sensitivity", 0.75f);
            PlayerPrefsManager.RemoveListener<float>("Sensitivity", listener);
            PlayerPrefsManager.SaveValue("Sensitivity", 0.25f);

            // A listener added before any save first hears the current value (0 for an unset
            // float), then 0.75. After it is removed it misses 0.25, yet that value still reaches
            // PlayerPrefs.
            Assert.Equal(new[] { 0f, 0.75f }, heard);
            PlayerPrefs.Unload();
            Assert.Equal(0.25f, PlayerPrefs.GetFloat("Sensitivity"));
        }

        [Fact]
        public void PatchFromUrlTakesTheNameBeforeTheVersionAndKeepsTheFileName()
        {
            // From "a/maps_12.bundle?x=1" the folder and query are dropped: the name is the part
            // before '_' (maps), and LocalPath is the cache folder plus maps_12.bundle.
            var entity = new PatchEntity { PatchLocation = "a/maps_12.bundle?x=1", PatchSize = 10, Hash = "", GameVersion = 1203 };

            SkyVuPatch patch = SkyVuPatch.FromURL(entity, "/cache/");

            Assert.Equal("maps", patch.Name);
            Assert.Equal("/cache/maps_12.bundle", patch.LocalPath);
            // Version is 3, not the 12 in the file name.
            Assert.Equal(3, patch.Version);
            // Serialized data read back with FromData gives the same data again.
            Assert.Equal(patch.toData(), SkyVuPatch.FromData(patch.toData()).toData());
        }

        [Fact]
        public void PatchWhoseBytesDoNotMatchItsHashIsInvalid()
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes("bundle bytes");
            // The expected hash is a seeded CRC-32 of the bytes, written as decimal text;
            // HashInvalid is false for those bytes and true for any other bytes.
            var entity = new PatchEntity { PatchLocation = "maps_1.bundle", Hash = Crc32.Compute(0x7A69, bytes).ToString() };
            SkyVuPatch patch = SkyVuPatch.FromURL(entity, "");

            Assert.False(patch.HashInvalid(bytes));
            Assert.True(patch.HashInvalid(System.Text.Encoding.UTF8.GetBytes("other bytes")));
        }

        [Fact]
        public void TransformTellsWhereAnotherStandsRelativeToIt()
        {
            var viewer = new GameObject("viewer").transform;
            // Turned 90 degrees about y, the viewer faces +x, so a target at (5, 0, 0) is ahead;
            // at (0, 0, 5), which lies on +z, it is on the viewer's left.
            viewer.rotation = Quaternion.Euler(0f, 90f, 0f);
            var target = new GameObject("target").transform;
            target.position = new Vector3(5f, 0f, 0f);

            Assert.True(target.IsAheadOf(viewer));
            Assert.False(target.IsBehind(viewer));
            target.position = new Vector3(0f, 0f, 5f);
            Assert.True(target.IsToTheLeftOf(viewer));
        }
    }
}
