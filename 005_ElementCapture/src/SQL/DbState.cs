/*
 * Holds two process-wide static flags, busy and cancel, which are both false until set.
 */
namespace ElementCapture.SQL
{
    public static class DbState
    {
        public static bool IsBusy;
        public static bool Cancel;
    }
}
