// The stores share one folder per process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpotBar.Core.Tests;

/// <summary>
/// Points the stores' application-data folder (XDG_CONFIG_HOME on Linux) at a new empty folder,
/// so no test reads another's files or the real user's.
/// </summary>
public abstract class UserFolder
{
    protected UserFolder() =>
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("spotbar-").FullName);
}
