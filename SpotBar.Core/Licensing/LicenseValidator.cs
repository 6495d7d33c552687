namespace SpotBar.Core.Licensing;

using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Offline license-code checker. No phone-home, no license server.
/// </summary>
public static class LicenseValidator
{
    public const string Secret = "LICENSE_SECRET_PLACEHOLDER";

    /// <summary>
    /// Expected format: <c>SB-XXXX-XXXX-XXXX-CCCC</c> (four dash-separated groups after a
    /// fixed <c>SB</c> prefix), where the three payload groups are 12 uppercase hex chars
    /// and <c>CCCC</c> = first 4 hex chars of <c>SHA256(Secret + ":" + payload)</c>.
    /// </summary>
    public static bool IsValid(string? code)
    {
        if (string.IsNullOrWhiteSpace(code)) return false;
        // Upper-casing before the hex check means lowercase codes are accepted. The checksum is
        // also compared in uppercase.
        var parts = code.Trim().ToUpperInvariant().Split('-');
        if (parts.Length != 5 || parts[0] != "SB") return false;
        for (var i = 1; i < parts.Length; i++)
        {
            // Every group after SB, including the checksum group, must be exactly four hex
            // characters.
            if (parts[i].Length != 4) return false;
            foreach (var c in parts[i])
            {
                bool isHexDigit = (c is >= '0' and <= '9') || (c is >= 'A' and <= 'F');
                if (!isHexDigit) return false;
            }
        }
        // The payload is the three middle groups joined without dashes, 12 characters.
        var payload = parts[1] + parts[2] + parts[3];
        var providedChecksum = parts[4];
        var expected = Checksum(payload);
        return providedChecksum == expected;
    }

    /// <summary>Uppercase-hex first four chars of <c>SHA256(Secret + ":" + payload)</c>.</summary>
    public static string Checksum(string payload)
    {
        var input = Encoding.UTF8.GetBytes(Secret + ":" + payload);
        var hash = SHA256.HashData(input);
        var sb = new StringBuilder(8);
        // Two hash bytes give exactly four hex characters, so the slice below never shortens the
        // result.
        for (var i = 0; i < 2; i++) sb.Append(hash[i].ToString("X2"));
        return sb.ToString()[..4];
    }

    /// <summary>Trimmed + uppercased — the canonical form <see cref="LicenseStore"/> stores.</summary>
    public static string Normalize(string code) => code.Trim().ToUpperInvariant();
}
