/*
 * Five unsigned fields holding a device's type, number and version values.
 */
namespace MELRATIA
{
    struct InfoDevice
    {
        public uint DevType;
        public uint DevNumber;
        public uint BoardVersion;
        public uint DevVersion;
        public uint ProtokolVer;
    }
}
