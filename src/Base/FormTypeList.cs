/*
 * Byte-backed enum naming three stages: Before (0), On (1), After (2).
 */
namespace webSetup.Base
{
    public enum FormTypeList : byte
    {
        Before = 0x0,
        On = 0x1,
        After = 0x2
    }
}
