/*
 * Command codes 0 to 37, each given an explicit value, so reordering or inserting members leaves
 * existing numbers unchanged.
 */
namespace MELRATIA
{
    enum TListCommand
    {
        /// <summary>
        /// Zero is also what an unassigned TListCommand field holds, so default state reads as
        /// FreeCommand.
        /// </summary>
        FreeCommand = 0,
        cmdTestPribor = 1,
        cmdReadData = 2,
        cmdWriteData = 3,
        cmdReadFlash = 4,
        cmdWriteFlash = 5,
        cmdReadEEPROM = 6,
        cmdWriteEEPROM = 7,
        cmdReadFrame = 8,
        cmdReadListZamer = 9,
        cmdReadRoute = 10,
        cmdWriteRoute = 11,
        cmdClearData = 12,
        cmdClearID = 13,
        cmdOverload = 14,
        cmdReadListType = 15,
        cmdWriteDSPProgram = 16,
        cmdWriteImageFile = 17,
        cmdReadRMS = 18,
        cmdFirmwareUpgrade = 19,
        cmdAFChRun = 20,
        cmdAFChStatus = 21,
        cmdAFChRead = 22,
        cmdAChRun = 23,
        cmdAChStatus = 24,
        cmdAChRead = 25,
        cmdFramTestRun = 26,
        cmdDevNumWrite = 27,
        cmdGetSignalForm = 28,
        cmdGetKeyStatus = 29,
        cmdGetAdcRef = 30,
        cmdGetScreenStatus = 31,
        cmdDACStart = 32,
        cmdDACStop = 33,
        cmdAFChPointRun = 34,
        cmdReadAdcData = 35,
        cmdReadTestSin = 36,
        /// <summary>
        /// Highest code in use; values run without gaps from FreeCommand up to here.
        /// </summary>
        cmdRemoveMeasures = 37
    }
}
