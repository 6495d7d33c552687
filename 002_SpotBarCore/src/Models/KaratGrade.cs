namespace SpotBar.Core.Models;

public enum KaratGrade
{
    K10 = 10,
    K14 = 14,
    K18 = 18,
    K22 = 22,
    K24 = 24,
}
