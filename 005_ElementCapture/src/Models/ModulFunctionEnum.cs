/*
 * Lists module functions, with Unknown as the zero default value.
 */
namespace ElementCapture.Models
{
    public enum ModulFunctionEnum
    {
        Unknown = 0,
        Detector,
        InputOutput,
        SpecialDetector,
        FireDamper,
        PowerSupply
    }
}
