/*
 * Carries a direction flag and a byte count, both set by the constructor and read-only after that.
 */
using System;

namespace Tormera.Communications
{
	public class DataTransferEventArgs : EventArgs
	{
		public DataTransferEventArgs(bool outgoing, long numberOfBytes)
		{
			OutGoing = outgoing;
			NumberOfBytes = numberOfBytes;
		}
		public bool OutGoing
		{
			get; private set;
		}
		public long NumberOfBytes
		{
			get; private set;
		}
	}
}
