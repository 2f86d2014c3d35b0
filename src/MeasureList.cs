/*
 * Holds Measure records with Count and Lenght; Measures is null until assigned.
 */
namespace MELRATIA
{
    struct MeasureList
    {
        public ushort Count;
        public ushort Lenght;
        public Measure[] Measures;
    }
}
