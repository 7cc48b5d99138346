using Xunit;

// The engine stand-in keeps its state in statics: run the tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
