/*
 * Lists element kinds, and Unknown is zero, so it is the default value.
 */
namespace ElementCapture.Models
{
    public enum ElementTypeEnum
    {
        Unknown = 0,
        Detector,
        Input,
        Output,
        Feedback,
        Zone
    }
}
