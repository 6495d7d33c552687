namespace SpotBar.Core.Licensing;

using SpotBar.Core.Storage;

/// <summary>
/// Persisted gate for Pro-only features. Deliberately local-only — no phone-home, no server
/// validation — see <see cref="LicenseValidator"/>.
/// </summary>
public sealed class LicenseStore
{
    private const string FileName = "license.json";

    public event EventHandler? Changed;

    /// <summary>The redeemed license code, or null when not a Pro user.</summary>
    public string? StoredCode => JsonStore.Load<LicenseFile>(FileName)?.Code;

    /// <summary>UTC timestamp of activation, or null when not a Pro user.</summary>
    public DateTimeOffset? ActivatedAt => JsonStore.Load<LicenseFile>(FileName)?.ActivatedAt;

    public bool IsPro
    {
        get
        {
            var code = StoredCode;
            // The code is re-validated on every read, so a hand-edited license.json with a
            // non-validating code is not Pro.
            return code is not null && LicenseValidator.IsValid(code);
        }
    }

    /// <returns>False when <paramref name="code"/> does not validate; no state is changed.</returns>
    public bool Activate(string code)
    {
        // Validation runs before saving, so a rejected code leaves any existing license file
        // untouched.
        if (!LicenseValidator.IsValid(code)) return false;
        JsonStore.Save(FileName, new LicenseFile
        {
            Code = LicenseValidator.Normalize(code),
            ActivatedAt = DateTimeOffset.UtcNow,
        });
        // Raised after the file is written, so handlers reading IsPro see the new state.
        Changed?.Invoke(this, EventArgs.Empty);
        return true;
    }

    public void Deactivate()
    {
        JsonStore.Delete(FileName);
        // Raised even when no file existed.
        Changed?.Invoke(this, EventArgs.Empty);
    }
}

/// <summary>Shape of <c>license.json</c>.</summary>
internal sealed class LicenseFile
{
    public string? Code { get; set; }
    public DateTimeOffset? ActivatedAt { get; set; }
}
