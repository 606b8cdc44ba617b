using Xunit;

// The stand-in engine keeps one scene and one player loop for the process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
