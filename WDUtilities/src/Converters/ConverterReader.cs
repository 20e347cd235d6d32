using System.IO;
using System;

namespace WDUtilities.Converters
{
    /// <summary>
    /// Utilities Reader class for .net to MOF numerical and character conversions
    /// </summary>
    public static class ConverterReader
    {
        /// <summary>
        /// Reads the "byte" data type.
        /// </summary>
        /// <param name="stm">The stream containing the data.</param>
        /// <param name="storage">The variable that will contain the data.</param>
        /// <returns>1, or 0 at the end of the stream.</returns>
        public static int Read(System.IO.Stream stm, ref byte storage)
        {
            // ReadByte returns -1 at end of stream: then 0 is stored and no byte is counted, as
            // the other overloads leave unread bytes zero.
            int value = stm.ReadByte();
            storage = (byte)Math.Max(value, 0);
            return (-1 == value) ? 0 : 1;
        }
        /// <summary>
        /// Reads the "bool" data type.
        /// </summary>
        /// <param name="stm">The stream containing the data.</param>
        /// <param name="storage">The variable that will contain the data.</param>
        /// <returns>1.</returns>
        public static int Read(System.IO.Stream stm, ref bool storage)
        {
            byte[] buffer = new byte[1];
            int bytesRead = stm.Read(buffer, 0, 1);
            // Any nonzero byte reads as true; at end of stream the buffer stays 0, so false.
            storage = BitConverter.ToBoolean(buffer, 0);
            return bytesRead;
        }
        /// <summary>
        /// Reads the "char" data type.
        /// </summary>
        /// <param name="stm">The stream containing the data.</param>
        /// <param name="storage">The variable that will contain the data.</param>
        /// <returns>2.</returns>
        public static int Read(System.IO.Stream stm, ref char storage)
        {
            // Values are read in the machine's byte order through BitConverter, matching
            // ConverterWriter.
            int sizeOf = 2;
            byte[] buffer = new byte[sizeOf];
            // A short read is not retried; the return value shows how many bytes arrived, and
            // unfilled bytes stay zero.
            int bytesRead = stm.Read(buffer, 0, sizeOf);
            storage = BitConverter.ToChar(buffer, 0);
            return bytesRead;
        }
        /// <summary>
        /// Reads the array of character data.
        /// </summary>
        /// <param name="stm">The stream containing the data.</param>
        /// <param name="storage">The variable that will contain the data.</param>
        /// <returns>Number of bytes read.</returns>
        public static int Read(System.IO.Stream stm, ref char[] storage)
        {
            // The array's existing length sets how many UTF-16 units are read, two bytes each.
            int sizeOfChar = 2;
            int totalSize = sizeOfChar * storage.Length;
            byte[] buffer = new byte[totalSize];
            int bytesRead = stm.Read(buffer, 0, totalSize);
            for(int i = 0; i < storage.Length; ++i)
            {
                storage[i] = BitConverter.ToChar(buffer, i * sizeOfChar);
            }
            return bytesRead;
        }
        /// <summary>
        /// Reads the "short" data type.
        /// </summary>
        /// <param name="stm">The stream containing the data.</param>
        /// <param name="storage">The variable that will contain the data.</param>
        /// <returns>2.</returns>
        public static int Read(System.IO.Stream stm, ref short storage)
        {
            int sizeOf = 2;
            byte[] buffer = new byte[sizeOf];
            int bytesRead = stm.Read(buffer, 0, sizeOf);
            storage = BitConverter.ToInt16(buffer, 0);
            return bytesRead;
        }
        /// <summary>
        /// Reads the "int" data type.
        /// </summary>
        /// <param name="stm">The stream containing the data.</param>
        /// <param name="storage">The variable that will contain the data.</param>
        /// <returns>4.</returns>
        public static int Read(System.IO.Stream stm, ref int storage)
        {
            int sizeOf = 4;
            byte[] buffer = new byte[sizeOf];
            int bytesRead = stm.Read(buffer, 0, sizeOf);
            storage = BitConverter.ToInt32(buffer, 0);
            return bytesRead;
        }
        /// <summary>
        /// Reads the "long" data type.
        /// </summary>
        /// <param name="stm">The stream containing the data.</param>
        /// <param name="storage">The variable that will contain the data.</param>
        /// <returns>8.</returns>
        public static int Read(System.IO.Stream stm, ref long storage)
        {
            int sizeOf = 8;
            byte[] buffer = new byte[sizeOf];
            int bytesRead = stm.Read(buffer, 0, sizeOf);
            storage = BitConverter.ToInt64(buffer, 0);
            return bytesRead;
        }
        /// <summary>
        /// Reads string type of specified size
        /// </summary>
        /// <param name="stm">The stream containing the data.</param>
        /// <param name="storage">The variable that will contain the data.</param>
        /// <param name="length">Number of characters to read.</param>
        /// <returns>Number of bytes read.</returns>
        public static int Read(System.IO.Stream stm, ref string storage, int length)
        {
            // Trailing spaces and nulls are trimmed, undoing the null padding ConverterWriter
            // adds.
            char[] buffer = new char[length];
            int sizeOf = Read(stm, ref buffer);
            storage = new string(buffer).TrimEnd(' ', '\0');
            return sizeOf;
        }
        /// <summary>
        /// Reads the "ushort" data type.
        /// </summary>
        /// <param name="stm">The stream containing the data.</param>
        /// <param name="storage">The variable that will contain the data.</param>
        /// <returns>2.</returns>
        public static int Read(System.IO.Stream stm, ref ushort storage)
        {
            int sizeOf = 2;
            byte[] buffer = new byte[sizeOf];
            int bytesRead = stm.Read(buffer, 0, sizeOf);
            storage = BitConverter.ToUInt16(buffer, 0);
            return bytesRead;
        }
        /// <summary>
        /// Reads the "uint" data type.
        /// </summary>
        /// <param name="stm">The stream containing the data.</param>
        /// <param name="storage">The variable that will contain the data.</param>
        /// <returns>4.</returns>
        public static int Read(System.IO.Stream stm, ref uint storage)
        {
            int sizeOf = 4;
            byte[] buffer = new byte[sizeOf];
            int bytesRead = stm.Read(buffer, 0, sizeOf);
            storage = BitConverter.ToUInt32(buffer, 0);
            return bytesRead;
        }
        /// <summary>
        /// Reads the "ulong" data type.
        /// </summary>
        /// <param name="stm">The stream containing the data.</param>
        /// <param name="storage">The variable that will contain the data.</param>
        /// <returns>8.</returns>
        public static int Read(System.IO.Stream stm, ref ulong storage)
        {
            int sizeOf = 8;
            byte[] buffer = new byte[sizeOf];
            int bytesRead = stm.Read(buffer, 0, sizeOf);
            storage = BitConverter.ToUInt64(buffer, 0);
            return bytesRead;
        }
    }
}
