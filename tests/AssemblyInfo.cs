// Forms created in parallel crash the test host.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
