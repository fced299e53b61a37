using Xunit;

// WinForms under Mono crashes when tests run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
