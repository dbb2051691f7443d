using Xunit;

// libgdiplus under Mono is not safe for drawing from several test classes at once (the test host
// crashed with a heap corruption), so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
