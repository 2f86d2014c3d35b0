/*
 * Value record of three 16-bit unsigned fields: ID, Numer and Types.
 */
namespace MELRATIA
{
    struct Measure
    {
        public ushort ID;
        public ushort Numer;
        public ushort Types;
    }
}
