/*
 * Payload kinds, cast directly from byte 5 of a UsbPackage frame; a byte above 13 still casts,
 * yielding an unnamed value.
 */
namespace MELRATIA
{
    public enum TypeUsbData
    {
        UsbData_Test = 0,
        UsbData_Answer = 1,
        UsbData_DeviceInfo = 2,
        UsbData_Status = 3,
        UsbData_AFCh = 4,
        UsbData_SignalForm = 5,
        UsbData_MeasureList = 6,
        UsbData_Measure = 7,
        UsbData_RMS = 8,
        UsbData_MiddleLine = 9,
        UsbData_CalibreRMS = 10,
        UsbData_CalibreMax = 11,
        UsbData_CalibreMin = 12,
        UsbData_KSensor = 13
    }
}
