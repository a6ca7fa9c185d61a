using Xunit;

// The game keeps static state (GameData, GameMediator, the engine stand-in), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
