using Xunit;

// One MonoGame game per process at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
