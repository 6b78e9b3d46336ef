/*
 * Tests spawners that draw from a shared bank of three prefabs, coin and gem in group 1 and star
 * in group 2, picking by key, by group or at random. Each spawner is configured while its object
 * is inactive with auto spawn on, then activated. The tests check where the spawned object ends
 * up, which entries a group may yield, and how failed spawns behave.
 */
using System.Collections.Generic;
using ObdeNix.Spawning;
using UnityEngine;
using Xunit;

namespace Tests.ObdeNix
{
    public class SpawningTests
    {
        readonly SpawnBank m_Bank;

        public SpawningTests()
        {
            UnityHost.Reset();
            UnityHost.silent = true;
            m_Bank = new GameObject("Bank").AddComponent<SpawnBank>();
            m_Bank.m_SpawnTable.Add(Entry("coin", 1));
            m_Bank.m_SpawnTable.Add(Entry("gem", 1));
            m_Bank.m_SpawnTable.Add(Entry("star", 2));
        }

        /// <summary>
        /// Each prefab has local position (1, 2, 3), scale 2 and one child, so transform
        /// inheritance and layer propagation to children can be checked.
        /// </summary>
        static SpawnBank.SpawnBankData Entry(string key, int group)
        {
            GameObject prefab = UnityHost.NewPrefab(key);
            prefab.transform.localPosition = new Vector3(1, 2, 3);
            prefab.transform.localScale = new Vector3(2, 2, 2);
            new GameObject("child").transform.SetParent(prefab.transform, false);
            return new SpawnBank.SpawnBankData { Prefab = prefab, Key = key, GroupID = group };
        }

        Spawner NewSpawner(string key, int group)
        {
            // Layer 5 is the value the spawned object's child is expected to take over.
            var go = new GameObject("Spawner") { layer = 5 };
            go.SetActive(false);
            var spawner = go.AddComponent<Spawner>();
            spawner.m_SpawnBank = m_Bank;
            spawner.m_SpawnerKey = key;
            spawner.m_SpawnerGroup = group;
            spawner.m_AutoSpawn = true;
            go.SetActive(true);
            return spawner;
        }

        [Fact]
        public void AutoSpawnByKeyParentsToSpawnerWithItsLayerAndPrefabScale()
        {
            Spawner spawner = NewSpawner("gem", -1);

            UnityHost.RunFrames(1);

            GameObject spawned = spawner.SpawnedObject;
            Assert.Equal("gem(Clone)", spawned.name);
            Assert.Same(spawner.transform, spawned.transform.parent);
            // The clone's child takes the spawner's layer 5; the position resets to zero while the
            // prefab's scale of 2 is kept.
            Assert.Equal(5, spawned.transform.GetChild(0).gameObject.layer);
            Assert.Equal(Vector3.zero, spawned.transform.localPosition);
            Assert.Equal(new Vector3(2, 2, 2), spawned.transform.localScale);
        }

        [Fact]
        public void SpawnByGroupPicksOnlyThatGroupAndInheritsPrefabTransform()
        {
            // With an empty key, Spawn picks from group 1, so star never appears, and the 40
            // spawns are expected to yield both coin and gem.
            Spawner spawner = NewSpawner("", 1);
            spawner.m_InheritPrefabTransform = true;
            var names = new HashSet<string>();

            for (int i = 0; i < 40; i++)
            {
                Assert.True(spawner.Spawn());
                names.Add(spawner.SpawnedObject.name);
            }

            Assert.Equal(new HashSet<string> { "coin(Clone)", "gem(Clone)" }, names);
            // With m_InheritPrefabTransform set, the clone keeps the prefab's local position (1,
            // 2, 3) instead of zero.
            Assert.Equal(new Vector3(1, 2, 3), spawner.SpawnedObject.transform.localPosition);
        }

        [Fact]
        public void MissingKeyFailsAndThePreviousSpawnIsDestroyedAtFrameEnd()
        {
            Spawner spawner = NewSpawner("star", -1);
            UnityHost.RunFrames(1);
            GameObject previous = spawner.SpawnedObject;

            Assert.False(spawner.SpawnByKey("nothing"));
            // A failed spawn clears SpawnedObject at once, but the previous object goes through
            // Unity's deferred Destroy, so it survives until the next frame runs.
            Assert.Null(spawner.SpawnedObject);
            Assert.True(previous != null);
            UnityHost.RunFrames(1);
            Assert.True(previous == null);
        }

        [Fact]
        public void EmptyGroupEntryWithoutPrefabAndMissingBankSpawnNothing()
        {
            Spawner spawner = NewSpawner("", 7);
            // Group 7 has no entries; next comes an entry without a prefab, then no bank at all,
            // and each case returns false.
            Assert.False(spawner.Spawn());
            m_Bank.m_SpawnTable.Add(new SpawnBank.SpawnBankData { Key = "none", GroupID = 7 });
            Assert.False(spawner.Spawn());
            spawner.m_SpawnBank = null;
            Assert.False(spawner.SpawnRandom());
        }
    }
}
