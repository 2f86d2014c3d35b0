/*
 * Callback signature UsbPackageCollection uses to announce a completed data type.
 */
namespace MELRATIA
{
    public delegate void NewDataEventHandler(object sender, NewDataEventArgs e);
}
