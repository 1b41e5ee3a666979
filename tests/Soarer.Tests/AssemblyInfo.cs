using Xunit;

// The tests share one local server (TestServer) and its recorded requests, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
