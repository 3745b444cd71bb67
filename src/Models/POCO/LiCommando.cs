/*
 * Holds the ASCII command keywords and hands them out as byte-array lists, building a new list on
 * each call. The read list and the all-command list are sorted longest first. A prefix scan that
 * stops at the first match, such as ToPromiseTerm's, therefore tries "connect" (7 bytes) before
 * "pn2et" (5 bytes).
 */
using System.Collections.Generic;
using System.Text;

namespace PnToModbusConfigurationTool.Models.POCO
{
    public abstract class LiCommando
    {
        public const string ReadConnect = "connect";
        public const string WriteDeviceInfo = "pn2et";

        public static List<byte[]> GetReadCommands()
        {
            var arr = new List<byte[]>
            {
                Encoding.ASCII.GetBytes(ReadConnect),
            };
            arr.Sort((byte[] arr1, byte[] arr2) => { return arr2.Length.CompareTo(arr1.Length); });
            return arr;
        }
        public static List<byte[]> GetWriteCommands()
        {
            var arr = new List<byte[]>
            {
                Encoding.ASCII.GetBytes(WriteDeviceInfo),
            };
            return arr;
        }

        public static List<byte[]> GetAllCommands()
        {
            var arr = new List<byte[]>
            {
                Encoding.ASCII.GetBytes(ReadConnect),
                Encoding.ASCII.GetBytes(WriteDeviceInfo),
            };
            arr.Sort((byte[] arr1, byte[] arr2) => { return arr2.Length.CompareTo(arr1.Length); });
            return arr;
        }
    }
}
