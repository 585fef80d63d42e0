/*
 * Distinguishes two application types by enum value, IntegralScan and ZenriVikScan.
 */
namespace IntegralScan
{
    public enum AppTypeEnum
    {
        IntegralScan,
        ZenriVikScan
    }
}
