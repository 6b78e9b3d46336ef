/*
 * Tests the behaviour singleton base class through a subclass that counts its Init and Deinit
 * calls. The first instance takes the static slot, a duplicate is destroyed with an error log, and
 * destroying the holder empties the slot.
 */
using ObdeNix;
using UnityEngine;
using Xunit;

namespace Tests.ObdeNix
{
    public class TestManager : BehaviourSingleton<TestManager>
    {
        public int inits;
        public int deinits;

        protected override void Init()
        {
            inits++;
        }

        protected override void Deinit()
        {
            deinits++;
        }
    }

    public class BehaviourSingletonTests
    {
        public BehaviourSingletonTests()
        {
            // xUnit builds a new instance of the class for each test, so this reset runs before
            // every test and no slot or log carries over.
            UnityHost.Reset();
            UnityHost.silent = true;
        }

        [Fact]
        public void FirstInstanceClaimsSlotAndInitFollowsEnable()
        {
            var manager = new GameObject("Manager").AddComponent<TestManager>();

            Assert.Same(manager, TestManager.instance);
            Assert.True(manager.isActiveInstance);
            manager.enabled = false;
            manager.enabled = true;
            manager.gameObject.SetActive(false);
            // Enabling gives Init 1, disabling gives Deinit 1, enabling again gives Init 2, and
            // deactivating the object gives Deinit 2.
            Assert.Equal(2, manager.inits);
            Assert.Equal(2, manager.deinits);
        }

        [Fact]
        public void DuplicateIsRejectedAndDestroyedLeavingItsObject()
        {
            var first = new GameObject("First").AddComponent<TestManager>();
            var second = new GameObject("Second").AddComponent<TestManager>();

            UnityHost.RunFrames(1);

            Assert.Contains("Error: Singleton TestManager already exists.", UnityHost.logs);
            // Unity's overloaded equality reports the destroyed component as null, while the
            // reference still lets the next line read its field.
            Assert.True(second == null);
            Assert.False(second.isActiveInstance);
            // Only the component goes; its GameObject can still be found by name.
            Assert.NotNull(GameObject.Find("Second"));
            Assert.Same(first, TestManager.instance);
        }

        [Fact]
        public void DestroyingTheSingletonClearsTheSlot()
        {
            var manager = new GameObject("Manager").AddComponent<TestManager>();

            Object.Destroy(manager.gameObject);
            UnityHost.RunFrames(1);

            // The cast to object compares the reference itself, so the slot must really be empty
            // and not merely hold a destroyed component.
            Assert.Null((object)TestManager.instance);
            Assert.Equal(1, manager.deinits);
            var next = new GameObject("Next").AddComponent<TestManager>();
            Assert.Same(next, TestManager.instance);
        }
    }
}
