// The tests share the host stand-in's active design file: run them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
