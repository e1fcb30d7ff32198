using Xunit;

// The engine stand-in, the app's container and its database are one per process: test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
