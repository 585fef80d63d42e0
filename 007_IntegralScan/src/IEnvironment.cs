/*
 * Platform hook for reading the operating system's light or dark theme, synchronously or
 * asynchronously.
 */
using System.Threading.Tasks;

namespace IntegralScan
{
    public enum Theme
    {
        Light,
        Dark
    }

    public interface IEnvironment
    {
        Theme GetOperatingSystemTheme();
        Task<Theme> GetOperatingSystemThemeAsync();
    }
}
