using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Tormera.Common;
using log4net;

namespace Tormera.Communications
{
	/// <summary>
	/// A buffered non-persistent data stream.
	/// </summary>
	public class CircularBufferStream : Stream
	{
	    /// <summary>
		/// Creates a new circular buffer and returns it as a stream.
		/// </summary>
		public CircularBufferStream() : this (DefaultCapacity)
		{}

	    /// <summary>
		/// Creates a new circular buffer with the specified capacity and returns it as a stream.
		/// </summary>
		/// <param name="capacity">The size of the buffer.</param>
		public CircularBufferStream(long capacity) : base()
		{   
			// Zero is accepted, but then every write with a positive count throws because it
			// exceeds the capacity.
			if (capacity < 0) throw new ArgumentOutOfRangeException("capacity", CircularBufferStreamText.CapacityOutOfRange);  

			// Allocate the buffer capacity specified.  
			data = new byte[capacity];
		}

		/// <summary> 
		/// A circular buffer stream is readable.
		/// </summary>
		public override bool CanRead
		{
			get 
			{
				return true;
			}
		}

		/// <summary> 
		/// A circular buffer stream is not seekable.
		/// </summary>
		public override bool CanSeek
		{
			get 
			{
				return false;
			}
		}

        /// <summary> 
        /// A circular buffer stream is writable.
        /// </summary>
        public override bool CanWrite
		{
			get 
			{
				return true;
			}
		}

        /// <summary> 
        /// Flushes the contents of the circular buffer.
        /// </summary>
        public override void Flush()
		{
		    Monitor.Enter(_dataLockObject);
            try
            {
                // Discards all buffered data instead of writing it anywhere. Afterwards Length is
                // 0.
                readIndex = 0;
                writeIndex = 0;
                dataLength = 0;
                for (int i = data.GetLowerBound(0); i < data.GetUpperBound(0); i++)
                {
                    data[i] = 0x69;
                }
            }
            finally
            {
                Monitor.Exit(_dataLockObject);
            }
        }

        /// <summary>
        /// Gets the length of the data currently held in the buffer.
        /// </summary>
		public override long Length
		{
			get 
			{
				// The number of unread bytes, not the capacity.
				return dataLength;
			}
		}

        /// <summary>
        /// Gets and sets the position of the stream.
        /// </summary>
		/// <remarks>
		/// Get returns always will return 0 and Set always throws NotSupportedException.
		/// </remarks>
		public override long Position
		{
			get
			{
				return 0;
			}
			set
			{
				throw new NotSupportedException(CircularBufferStreamText.PositionSetNotSupported);
			}
		}

        /// <summary>
        /// Reads a block of bytes from the buffer.
        /// </summary>
        /// <param name="buffer">Buffer to write data to.</param>
        /// <param name="offset">Offset in buffer to start writing.</param>
        /// <param name="count">Number of bytes to read.</param>
        /// <returns>The number of bytes read from the stream.</returns>
        /// <remarks>
        /// <para>
        /// If the buffer is empty or there are insufficient bytes in the buffer
        /// to fulfil the count then no data is transferred and zero will be
        /// returned.
        /// </para>
        /// <para>
        /// As a note on the Read/Write semantics. The number of bytes currently
        /// in the buffer are returned. The intent of this is the stream can
        /// acts as a message transport. It will take as much or as little
        /// depending on the calling stream.
        /// </para>
        /// </remarks>
        public override int Read(byte[] buffer, int offset, int count)
        {
            var lockSuccessful = false;
            // All reads and writes take the same lock, so a reader thread and a writer thread can
            // share one buffer.
            Monitor.Enter(_dataLockObject, ref lockSuccessful);
			if(lockSuccessful)
			{
				try
				{
					// Takes the lesser of count and the unread bytes, then trims to fit the
					// destination. Example: 10 unread, count 64, buffer length 8, offset 2: 10 is
					// trimmed by 4 to 6. Partial amounts are returned.
					var returnLength = (int)Length;
					var length = count >= returnLength ? returnLength : count;

					if (offset + length > buffer.Length)
					{
						var difference = (offset + length) - buffer.Length;
						length = length - difference;
					}

					if (length > 0)
					{
						// Can the whole chunk be copied out (ie contiguously)
						if (readIndex + length > data.Length)
						{
							// Copy what we can to the end of the buffer
							var lengthToEnd = data.Length - readIndex;
							Array.Copy(data, readIndex, buffer, offset, lengthToEnd);
							// We only want to erase the data that is being read, not all the data in the buffer
							for (var i = readIndex; i < data.Length; i++)
							{
								// Bytes that have been read are overwritten with a fill value so
								// they cannot be read a second time.
								data[i] = 0x69;
							}

							// Copy the remainder back from the start
							Array.Copy(data, 0, buffer, offset + lengthToEnd, length - lengthToEnd);
							for (var i = 0; i < (length - lengthToEnd); i++)
							{
								data[i] = 0x69;
							}

							readIndex = length - lengthToEnd;
						}
						else
						{
							Array.Copy(data, readIndex, buffer, offset, length);
							// We only want to erase the data that is being read, not all the data in the buffer
							for (var i = readIndex; i < (readIndex + length); i++)
							{
								data[i] = 0x69;
							}

							readIndex += length;

							// Check to see if the read index has reached the end of the buffer and reset it.
							if (readIndex == data.Length)
							{
								readIndex = 0;
							}
						}
					}

					// With a length of zero the count is unchanged.
					UpdateDataLength(-length);
					return length;
				}
				finally
				{
					Monitor.Exit(_dataLockObject);
				}
			}

			_logger.DebugFormat("Unable to acquire lock. Returning 0 bytes of data.");
			return 0;
        }

        /// <summary>
        /// Reads a single byte from the buffer.
        /// </summary>
        /// <returns>The byte read or -1 if the buffer is empty.</returns>
        /// <remarks>
        /// Will return -1 if there is no data in the buffer to provide a byte.
        /// </remarks>
        public override int ReadByte()
        {
            Monitor.Enter(_dataLockObject);
            try
            {
                // Returns -1 when empty, as Stream.ReadByte requires.
                if (dataLength == 0) return -1; // EOS (No data to return)

                var temp = data[readIndex];
                // Wraps to 0 after the last index.
                if (readIndex == data.GetUpperBound(0)) readIndex = 0; else readIndex++;    
                UpdateDataLength(-1);
                return temp;
            }
            finally
            {
                Monitor.Exit(_dataLockObject);
            }
        }

        /// <summary>
        /// Writes a single byte to the buffer.
        /// </summary>
        /// <param name="value">Byte to write.</param>
        public override void WriteByte(byte value)
        {
            Monitor.Enter(_dataLockObject);
            try
            {
                // A full buffer refuses the byte instead of overwriting unread data.
                if (this.Length == this.Capacity) throw new IOException(CircularBufferStreamText.OverwritePrevented);
                data[writeIndex] = value;
                if (writeIndex == data.GetUpperBound(0)) writeIndex = 0; else writeIndex++;   
                UpdateDataLength(+1);
            }
            finally
            {
                Monitor.Exit(_dataLockObject);
            }
        }

        /// <summary>
		/// Writes the byte array to the buffer.
		/// </summary>
		/// <param name="buffer">A byte array containing the data to write.</param>
		/// <param name="offset">The location in the buffer to begin writing.</param>
		/// <param name="count">The number of bytes to write to the buffer.</param>
		public override void Write(byte[] buffer, int offset, int count)
		{
            // wait to get the lock
            Monitor.Enter(_dataLockObject);
            try
            {
				// The hex dump is controlled by a setting. Any failure while dumping is logged and
				// swallowed, so logging never stops the write.
				if (Properties.Settings.Default.CircularBufferStreamDump)
				{
					try
					{
						_logger.DebugFormat("---> CircularBufferStream.Write Count: {0} Data: {1}", 
							count, 
							buffer.ToHexString(offset, count));
					}
					catch (Exception ex)
					{
						_logger.Debug("Exception while processing circular buffer data to hex.", ex);
					}
				}

				// count is clipped to the end of the source. Example: buffer length 100, offset
				// 90, count 20 gives 10. A negative offset or a count of zero or less writes
				// nothing and does not throw.
				var length = count;
                var refOffset = offset;

                // Do error checking
                if (offset < 0 || count <= 0)
                    return;

                // Correct the count to the end of the array.
                if (offset + count > buffer.Length)
                {
                    length = buffer.Length - offset;
                }

                // Will writing cause an overwrite to the data
                if (length > Capacity)
                {
                    // The whole write is refused; nothing is written partially.
                    throw new IOException(CircularBufferStreamText.CapacityExceeded);
                }

                // The full capacity is usable. With 500 unread bytes and a capacity of 512, a
                // 12-byte write fits but a 13-byte write throws.
                if (length + Length > Capacity)
                {
                    _logger.DebugFormat("About to overwrite! Current length ({0}) + Additional length ({1}) > Capacity ({2})", Length, length, Capacity);
                    _logger.Debug(new StackTrace().ToString());
					_logger.DebugFormat("Data already in the CircularBufferStream: {0}",data.ToHexString());
					_logger.DebugFormat("Data being added: {0}",buffer.ToHexString());
                    // Write would overwrite exiting data.
                    throw new IOException(CircularBufferStreamText.OverwritePrevented);
                }

                // Write the data
                if (writeIndex + length > data.Length)
                {
                    // Example: capacity 512, writeIndex 508, length 10. Four bytes go to the end,
                    // six to the start, and writeIndex becomes 6.
                    var chunkLength = data.Length - writeIndex;

                    // Copy to the end of the buffer
                    Array.Copy(buffer, refOffset, data, writeIndex, chunkLength);

                    // Copy the remainder back from the start  
                    Array.Copy(buffer, refOffset + chunkLength, data, 0, length - chunkLength);

                    writeIndex = length - chunkLength;
                }
                else
                {
                    Array.Copy(buffer, refOffset, data, writeIndex, length);

                    writeIndex = writeIndex + length;

                    // Lands exactly on the end, so it wraps to 0.
                    if (writeIndex == data.Length)
                    {
                        writeIndex = 0;
                    }
                }

                // Increment the data length by the number of bytes written.
                UpdateDataLength(length);

            }
            finally
            {
                Monitor.Exit(_dataLockObject);
            }
		}

		/// <summary>
		/// Sets the length of the buffer.
		/// </summary>
		/// <param name="value">New length of the buffer.</param>
		/// <remarks>All previous data is wiped if setting a new length longer than the current.</remarks>
		public override void SetLength(long value)
		{
			// Always reallocates and discards all data, whatever the new size. Capacity then
			// equals value.
			if (value < 0) throw new ArgumentOutOfRangeException("value", CircularBufferStreamText.InvalidLength);

            Monitor.Enter(_dataLockObject);
			try
			{
				data = new byte[value];
				readIndex = 0;
				writeIndex = 0;
				dataLength = 0;
			}
			finally
			{
				Monitor.Exit(_dataLockObject);
			}
		}

        /// <summary>
        /// Seeking is not supported; always throws NotSupportedException.
        /// </summary>
		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException(CircularBufferStreamText.SeekNotSupported);
		}

		/// <summary>
		/// The current capacity of the buffer.
		/// </summary>
		public long Capacity
		{
			get
			{
				// The array size. Length reports the unread bytes.
				return data.Length;
			}
		}

	    /// <summary>
		/// Increments the length of the data. Correctly calculates when the buffer has wrapped.
		/// </summary>
		/// <param name="numBytes">The number of bytes to increment the length by.</param>
		/// <remarks>
        /// No parameter validation is made, so data corruption could occur if used incorrectly.
        /// </remarks>
		private void UpdateDataLength(int numBytes)
		{
			// If data length will be longer than the buffer capicity then the write index
			// MUST have wrapped around the buffer. So the data is the length of the buffer.
			if (dataLength + numBytes >= data.Length) dataLength = data.Length; else dataLength = dataLength + numBytes;
		}


		/// <summary> Default size of the buffer</summary>
		private const int DefaultCapacity = 512;
		/// <summary>Data storage of the buffer</summary>
		private byte[] data;
		/// <summary>The current read index into the buffer.</summary>
		private int readIndex;
		/// <summary>The current write index into the buffer.</summary>
		private int writeIndex;
		/// <summary>The number of bytes currently in the buffer.</summary>
		private int dataLength;
		private readonly ILog _logger = LogManager.GetLogger(typeof (CircularBufferStream));

		/// <summary>
		/// The single lock guarding data, both indices and dataLength.
		/// </summary>
		private readonly object _dataLockObject = new object();
	}
}
