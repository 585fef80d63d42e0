/*
 * Process-wide static storage for two integer theme resource ids.
 */
namespace IntegralScan
{
    public class GlobalVariables
    {
        public static int MainThemeResourceID { get; set; }
        public static int MainThemeLightResourceID { get; set; }
    }
}
