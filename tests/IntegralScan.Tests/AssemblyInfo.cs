using Xunit;

// LocalDatabase guards every call with the static DbState flags and ElementTypeSettingsHandler
// keeps its settings in static fields, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
