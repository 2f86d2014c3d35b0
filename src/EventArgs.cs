/*
 * Event argument types. One carries a progress percentage that USBDevice raises while reading INFO
 * frames; the other carries a USB data type.
 */
using System;
using System.Windows.Forms;

namespace MELRATIA
{
	public class PercentInfoChangedEventArgs : EventArgs
	{
		public PercentInfoChangedEventArgs(int percent)
		{
			Percent = percent;
		}

		public int Percent { get; private set; }
	}

	public class NewDataEventArgs : EventArgs
	{
		public NewDataEventArgs( TypeUsbData dataType )
		{
			DataType = dataType;
		}

		public TypeUsbData DataType { get; private set; }
	}
}
