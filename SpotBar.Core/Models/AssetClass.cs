/*
 * Declares the asset-class enum; Metals is its only member.
 */
namespace SpotBar.Core.Models;

public enum AssetClass
{
    Metals,
}
