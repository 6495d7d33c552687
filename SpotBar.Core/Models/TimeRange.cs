/*
 * Defines the sparkline windows and their short codes such as "1D" or "3M"; the display label
 * reuses that code unchanged.
 */
namespace SpotBar.Core.Models;

using static TimeRange;

/// <summary>Sparkline window.</summary>
public enum TimeRange
{
    OneDay,
    OneWeek,
    OneMonth,
    ThreeMonths,
    OneYear,
    All,
}

public static class TimeRangeExtensions
{
    /// <summary>
    /// Unlisted values throw ArgumentOutOfRangeException rather than returning a fallback code.
    /// </summary>
    public static string RawValue(this TimeRange r) => r switch
    {
        OneDay => "1D",
        OneWeek => "1W",
        OneMonth => "1M",
        ThreeMonths => "3M",
        OneYear => "1Y",
        All => "All",
        _ => throw new ArgumentOutOfRangeException(nameof(r)),
    };

    public static string DisplayLabel(this TimeRange r) => r.RawValue();
}
