/*
 * Lists two software versions, with Version1 as zero and so the default.
 */
namespace ElementCapture.Models
{
    public enum SWVersionEnum
    {
        Version1 = 0,
        Version2 =  1,
    }
}
