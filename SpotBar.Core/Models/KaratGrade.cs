namespace SpotBar.Core.Models;

public enum KaratGrade
{
    K10 = 10,
    K14 = 14,
    K18 = 18,
    K22 = 22,
    K24 = 24,
}

public static class KaratGradeExtensions
{
    /// <summary>Fine-gold fraction of the karat; 24K is pure.</summary>
    public static decimal Purity(this KaratGrade k) => (int)k / 24m;
}
