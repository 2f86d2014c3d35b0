/*
 * Callback signature delivering a PercentInfoChangedEventArgs payload to subscribers.
 */
namespace MELRATIA
{
    public delegate void PercentInfoChangedEventHandler(object sender, PercentInfoChangedEventArgs e);
}
