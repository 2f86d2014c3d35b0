/*
 * Numeric failure codes with explicit values; NoError is zero, the enum's default.
 */
namespace MELRATIA
{
    enum ErrorList
    {
        NoError = 0,
        IsNotOpen = 1,
        ArgumentIsNull = 2,
        OffsetLessThanZero = 3,
        CountLessThanZero = 4,
        InvalidBufferSize = 5,
        TimedOut = 6
    }
}
