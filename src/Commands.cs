namespace ReadData.UsbAdapterDevice
{
    /// <summary>
    /// Command names of the adapter's firmware; the codes are those of TListCommand.
    /// </summary>
    enum Commands
    {
        UART_STARTMEASANDPROGRDAC = MELRATIA.TListCommand.cmdDACStart
    }
}
