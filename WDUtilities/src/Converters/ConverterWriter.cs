using System.IO;
using System;

namespace WDUtilities.Converters
{

    /// <summary>
    /// Utilities Writer class for .net to MOF numerical and character conversions
    /// </summary>
    public static class ConverterWriter
    {
        /// <summary>
        /// Writes the "byte" data type.
        /// </summary>
        /// <param name="stm">The stream to contain the data.</param>
        /// <param name="data">byte to write.</param>
        public static void Write(System.IO.Stream stm, byte data)
        {
            // Each writer emits the same byte layout its ConverterReader counterpart reads.
            stm.WriteByte(data);
        }
        /// <summary>
        /// Writes the "bool" data type.
        /// </summary>
        /// <param name="stm">The stream to contain the data.</param>
        /// <param name="data">bool to write.</param>
        public static void Write(System.IO.Stream stm, bool data)
        {
            // Written as one byte, 1 or 0.
            stm.WriteByte(data ? (byte)1 : (byte)0);
        }
        /// <summary>
        /// Writes the "char" data type.
        /// </summary>
        /// <param name="stm">The stream to contain the data.</param>
        /// <param name="data">char to write.</param>
        public static void Write(System.IO.Stream stm, char data)
        {
            byte[] buffer = BitConverter.GetBytes(data);
            stm.Write(buffer, 0, buffer.Length);
        }
        /// <summary>
        /// Writes the character array data.
        /// </summary>
        /// <param name="stm">The stream to contain the data.</param>
        /// <param name="data">The variable containing the data to write.</param>
        public static void Write(System.IO.Stream stm, char[] data)
        {
            // UTF-16 little-endian, two bytes per char, with no byte order mark.
            byte[] buffer = System.Text.UnicodeEncoding.Unicode.GetBytes(data);
            stm.Write(buffer, 0, buffer.Length);
        }
        /// <summary>
        /// Writes the "double" data type.
        /// </summary>
        /// <param name="stm">The stream to contain the data.</param>
        /// <param name="data">double to write.</param>
        public static void Write(System.IO.Stream stm, double data)
        {
            byte[] buffer = BitConverter.GetBytes(data);
            stm.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Writes the "short" data type.
        /// </summary>
        /// <param name="stm">The stream to contain the data.</param>
        /// <param name="data">short to write.</param>
        public static void Write(System.IO.Stream stm, short data)
        {
            byte[] buffer = BitConverter.GetBytes(data);
            stm.Write(buffer, 0, buffer.Length);
        }
        /// <summary>
        /// Writes the "int" data type.
        /// </summary>
        /// <param name="stm">The stream to contain the data.</param>
        /// <param name="data">int to write.</param>
        public static void Write(System.IO.Stream stm, int data)
        {
            byte[] buffer = BitConverter.GetBytes(data);
            stm.Write(buffer, 0, buffer.Length);
        }
        /// <summary>
        /// Writes the "long" data type.
        /// </summary>
        /// <param name="stm">The stream to contain the data.</param>
        /// <param name="data">long to write.</param>
        public static void Write(System.IO.Stream stm, long data)
        {
            byte[] buffer = BitConverter.GetBytes(data);
            stm.Write(buffer, 0, buffer.Length);
        }
        /// <summary>
        /// Writes the "ushort" data type.
        /// </summary>
        /// <param name="stm">The stream to contain the data.</param>
        /// <param name="data">ushort to write.</param>
        public static void Write(System.IO.Stream stm, ushort data)
        {
            byte[] buffer = BitConverter.GetBytes(data);
            stm.Write(buffer, 0, buffer.Length);
        }
        /// <summary>
        /// Writes the "uint" data type.
        /// </summary>
        /// <param name="stm">The stream to contain the data.</param>
        /// <param name="data">uint to write.</param>
        public static void Write(System.IO.Stream stm, uint data)
        {
            byte[] buffer = BitConverter.GetBytes(data);
            stm.Write(buffer, 0, buffer.Length);
        }
        /// <summary>
        /// Writes the "ulong" data type.
        /// </summary>
        /// <param name="stm">The stream to contain the data.</param>
        /// <param name="data">ulong to write.</param>
        public static void Write(System.IO.Stream stm, ulong data)
        {
            byte[] buffer = BitConverter.GetBytes(data);
            stm.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Writes the "float" data type.
        /// </summary>
        /// <param name="stm">The stream to contain the data.</param>
        /// <param name="data">float to write.</param>
        public static void Write(System.IO.Stream stm, float data)
        {
            byte[] buffer = BitConverter.GetBytes(data);
            stm.Write(buffer, 0, buffer.Length);
        }
        /// <summary>
        /// Write string data type
        /// </summary>
        /// <param name="data">The variable containing the data to write</param>
        /// <param name="stm">The stream to contain the data</param>
        /// <param name="count">length of data (padded with null characters)</param>
        public static void Write(System.IO.Stream stm, string data, int count)
        {
            // The string is null-padded to count chars; a string longer than count throws
            // IndexOutOfRangeException.
            char[] buffer = new char[count];
            int index = 0;
            foreach(char c in data.ToCharArray())
            {
                buffer[index] = c;
                index++;
            }
            ConverterWriter.Write(stm, buffer);
        }
    }
}
