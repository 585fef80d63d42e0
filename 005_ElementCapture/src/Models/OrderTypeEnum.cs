/*
 * Lists order choices: none is zero and so the default, then time and element.
 */
namespace ElementCapture.Models
{
    public enum OrderTypeEnum
    {
        none = 0,
        time,
        element
    }
}
