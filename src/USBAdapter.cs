/*
 * Wraps a native USB driver library as a stream-like adapter. The constructor initializes the
 * driver once and records whether that succeeded. Write and Read check their arguments, copy the
 * requested slice through a new array sized to count, and pass the configured timeout to the
 * native transfer. Failures return 0 instead of throwing, and argument and open-state problems add
 * a message to a shared error list, read with GetErrorList and reset with ClearErrorList. Close or
 * Dispose shuts the driver down and marks the adapter closed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MELRATIA
	{
		public class USBAdapter : IDisposable
			{
			   

				[DllImport("vcusbdll.dll", EntryPoint = "VCUSBInit", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
				private static extern Int32 VCUSBInit();

				[DllImport("vcusbdll.dll", EntryPoint = "VCUSBDone", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
				private static extern Int32 VCUSBDone();

				[DllImport("vcusbdll.dll", EntryPoint = "VCUSBRead", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
				private static extern Int32 VCUSBRead(byte[] pBuffer, Int32 cbBuffer, out Int32 cbWriteRead, Int32 uTimeout);

				[DllImport("vcusbdll.dll", EntryPoint = "VCUSBWrite", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
				private static extern Int32 VCUSBWrite(byte[] pBuffer, Int32 cbBuffer, out Int32 cbWriteRead, Int32 uTimeout);


				private bool isOpen = false;
				#region конструктор, Деструктор, IsOpen
				public USBAdapter()
					{
						try 
						{
							// The driver reports success as 0; any other result leaves the adapter
							// closed, so every Write and Read returns 0 with "Port not open!".
							isOpen = (VCUSBInit() == 0);
							
						}
						catch
							{
								// Any exception from the native call, such as the library being
								// absent, is caught here, so construction never fails and isOpen
								// stays false.
								ErrorList.Add("vcusbdll.dll не найдено!");
							}
					}

				    public int InfiniteTimeout 
						{
							get { return 0; }
						}
					
					/// <summary>
					/// The timeout values go unchanged to the native calls; a new value applies
					/// from the next Read or Write.
					/// </summary>
					int _readTimeout = 7000;
					public int ReadTimeout 
						{
							get { return _readTimeout; }
						set { _readTimeout = value; }
						}
					int _writeTimeout = 100;
					public int WriteTimeout 
						{
							get { return _writeTimeout; }
						set { _writeTimeout = value; }
						}

				public bool IsOpen
						{
							get { return isOpen; }
						}
				#endregion
				public void Close()
						{
						try
							{
								// The finally block clears isOpen even if the native shutdown
								// throws, so later transfers are refused.
								VCUSBDone();
							}
						finally
							{
								isOpen = false;
							}
						}
				public void DiscardInBuffer() { }

				private Int32 SendCommandUSB(byte[] Buf, int count)
					{
						Int32 transferred = 0;
						// A non-zero driver result is reported as 0 bytes written; Write returns
						// this value and adds no error message.
						if (VCUSBWrite(Buf, count, out transferred, _writeTimeout) != 0)
							{
								transferred = 0;
							}
						return transferred;
					}

				public int Write(byte[] buffer, int offset, int count)
						{
							if (!IsOpen)
								{
									ErrorList.Add("Port not open!");
									return 0;
								}
	
							if (buffer == null)
								{
									ErrorList.Add("Argument buffer cannot be null!");
									return 0;
								}
				
							if (offset < 0)
								{
									ErrorList.Add("Argument offset must be greater than 0!");
									return 0;
								}
				
							if (count < 0)
								{
									ErrorList.Add("Argument count must be greater than 0!");
									return 0;
								}
				
							// Example: with buffer length 10 and offset 4, 6 bytes remain, so
							// count 7 is rejected while count 6 sends bytes 4 to 9.
							if ((buffer.Length - offset) < count)
								{
									ErrorList.Add("Invalid buffer size!");
									return 0;
								}
							
							// The native call takes an array from index 0, so the slice is copied
							// out first.
							byte[] writeBuffer = new byte[count];

							Array.Copy(buffer, offset, writeBuffer, 0, count);
							
							return SendCommandUSB(writeBuffer, count);
				        }

				public int Read(byte[] buffer, int offset, int count)
						{
							if (!IsOpen)
								{
									ErrorList.Add("Port not open!");
									return 0;
								}
							
							if (buffer == null)
								{
									ErrorList.Add("Argument buffer cannot be null!");
									return 0;
								}
				
							if (offset < 0)
								{
									ErrorList.Add("Argument offset cannot be less than 0!");
									return 0;
								}
				
							if (count < 0)
								{
									ErrorList.Add("Argument count cannot be less than 0!");
									return 0;
								}
				
							if ((buffer.Length - offset) < count)
								{
									ErrorList.Add("Invalid buffer size!");
									return 0;
								}
							Int32 transferred = 0;
							byte[] readBuffer = new byte[count];
							// Only a zero driver result copies data back, placing transferred
							// bytes at buffer[offset]; any other result returns 0 without adding
							// an error.
							if (VCUSBRead(readBuffer, count, out transferred, _readTimeout) == 0)
								{
									Array.Copy(readBuffer, 0, buffer, offset, transferred);
									return transferred;
								}
							return 0;
      				}

				    

					private List<string> ErrorList = new List<string>();

				public void ClearErrorList()
					{
						ErrorList.Clear();
					}

				public string GetErrorList()
					{
						string strOut = "";
			
						// Newlines go only between messages, so nothing trails, and an empty list
						// yields an empty string.
						for (int i = 0; i < ErrorList.Count; i++)
						{
							if (i != 0)
							{
								strOut += Environment.NewLine;
							}
							strOut += ErrorList[i];
						}
			
						return strOut;
					}
					#region Dispose

				    public void Dispose()
					{
						Dispose(true);
						GC.SuppressFinalize(this);
					}

				    /// <summary>
				    /// With disposing false nothing is done; with true an open adapter is closed,
				    /// and since IsOpen is then false, repeated Dispose calls do nothing.
				    /// </summary>
				    protected virtual void Dispose(bool disposing)
					{
						if (disposing)
						{
							// Dispose managed resources
						    if (IsOpen)
						    {
						        Close();
						    }
						}
					}

					#endregion
			}
	}
