/*
 * Parses one raw frame into header fields and a payload list, setting IsCorrect only when every
 * check passes. Layout: bytes 'V','C','#', then package number, package count, a TypeUsbData byte,
 * a little-endian 16-bit payload length, the payload, and a little-endian CRC from
 * USBDevice.CalcCRC over all preceding bytes.
 */
using System;
using System.Collections.Generic;

namespace MELRATIA
{
    class UsbPackage
    {
        public bool IsCorrect { get; private set; }
        public int PackageNum { get; private set; }
        public int PackageCount { get; private set; }
        public TypeUsbData DataType { get; private set; }
        public List<byte> DataPackage { get; private set; }

        public UsbPackage(byte[] package)
        {
            IsCorrect = false;
            PackageNum = 0;
            PackageCount = 0;
            DataType = TypeUsbData.UsbData_Test;
            DataPackage = new List<byte>();

            // Ten bytes is the empty-payload minimum: eight header bytes plus two CRC bytes.
            if (package == null || package.Length < 10)
            {
                return;
            }

            if (USBDevice.CalcCRC(package, (package.Length - 2)) != (UInt16)(package[package.Length - 2] + (package[package.Length - 1] << 8)))
            {
                return;
            }

            if (package[0] != Convert.ToByte('V') || package[1] != Convert.ToByte('C') || package[2] != Convert.ToByte('#'))
            {
                return;
            }

            PackageNum = package[3];
            PackageCount = package[4];
            DataType = (TypeUsbData)package[5];
            ushort lenData = (ushort)(package[6] + (package[7] << 8));
            int index = 8;
            // A 12-byte frame allows at most 2 payload bytes; failing here leaves header
            // properties set though IsCorrect stays false.
            if (lenData > package.Length - 2 - index)
            {
                return;
            }
            for (ushort tmp = 0; tmp < lenData; tmp++)
            {
                DataPackage.Add(package[index]);
                index++;
            }

            IsCorrect = true;
        }
    }
}
