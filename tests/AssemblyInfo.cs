using Xunit;

// Tests that show forms hang or crash when run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
