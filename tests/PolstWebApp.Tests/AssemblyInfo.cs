using Xunit;

// The tests share one running host and database.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
