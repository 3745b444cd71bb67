/*
 * Small string and byte helpers: blank checks, splitting a byte array into fixed-size chunks,
 * stepping an IPv4 address up by one, and turning an IPv4 address into a big-endian uint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace PnToModbusConfigurationTool.Utils
{
    public static class StringExtension
    {

        /// <summary>
        /// Null, empty and whitespace-only strings all count as empty.
        /// </summary>
        public static bool IsEmpty(this string value)
        {
            if (string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(value))
            {
                return true;
            }
            return false;
        }

        public static bool IsNotEmpty(this string value)
        {
            return !value.IsEmpty();
        }

        /// <summary>
        /// Example: 10 bytes with chunkSize 4 give chunks of 4, 4 and 2. chunkSize must be
        /// positive, because at 0 the index never advances.
        /// </summary>
        public static List<byte[]> SplitByteArray(byte[] source, int chunkSize)
        {
            var result = new List<byte[]>();

            var index = 0;
            while (index < source.Length)
            {
                // The last chunk may be smaller than chunkSize, so
                // calculate the correct size.
                var len = source.Length - index;
                var size = Math.Min(chunkSize, len);

                var chunk = new byte[size];
                Array.Copy(source, index, chunk, 0, size);
                result.Add(chunk);

                index += size;
            }
            return result;
        }


        public static string IncrementIpAddress(this string ipAddressString)
        {
            var ipBytes = IPAddress.Parse(ipAddressString).GetAddressBytes();

            if (ipBytes.Length != 4)
            {
                throw new ArgumentException();
            }
            if (ipBytes[3] == 255)
            {
                ipBytes[2]++;
                ipBytes[3] = 0;
            }
            else
            {
                ipBytes[3]++;
            }


            var address = new IPAddress(ipBytes);
            return address.ToString();
        }

        public static uint ConvertIpToHex(string ipAddressText)
        {
            var ip = IPAddress.Parse(ipAddressText);
            var hex = BitConverter.ToString(ip.GetAddressBytes()).Replace("-", "");

            return Convert.ToUInt32(hex, 16);
        }

    }
}
