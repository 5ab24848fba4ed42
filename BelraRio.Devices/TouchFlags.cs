/*
 * Defines eight touch state values, each a distinct single bit, so they can be combined with
 * bitwise OR.
 */
namespace BelraRio.Devices
{
    public enum TouchFlags
    {
        Move     = 0x00000001,
        Down     = 0x00000002,
        Up       = 0x00000004,
        Inrange  = 0x00000008,
        Primary  = 0x00000010,
        NoCoalesce = 0x00000020,
        Pen      = 0x00000040,
        Palm     = 0x00000080
    }
}
