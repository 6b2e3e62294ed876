using Xunit;

// The Unity stand-in's scene is one for the whole process, so tests that run frames must not
// run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
