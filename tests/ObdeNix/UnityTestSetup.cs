using Xunit;

// Every test that runs code on the engine stand-in shares its one static world (UnityHost), so the
// test assembly runs its tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
