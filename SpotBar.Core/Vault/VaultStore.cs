namespace SpotBar.Core.Vault;

using SpotBar.Core.Models;
using SpotBar.Core.Storage;

/// <summary>The persisted holdings entry that the tray's vault modes value.</summary>
public sealed class VaultStore
{
    private const string FileName = "vault.json";

    public event EventHandler? Changed;

    /// <summary>The saved entry, or <see cref="VaultEntry.Empty"/> before the first save.</summary>
    public VaultEntry Entry => JsonStore.Load<VaultEntry>(FileName) ?? VaultEntry.Empty;

    public void Save(VaultEntry entry)
    {
        JsonStore.Save(FileName, entry);
        Changed?.Invoke(this, EventArgs.Empty);
    }
}
