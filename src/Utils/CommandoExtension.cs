/*
 * Converts between command terms and raw bytes. ToBytes writes a term's header and then its
 * content as ASCII. ToPromiseTerm reverses this by matching the start of the buffer against the
 * LiCommando keywords, longest first; when none matches, it falls back to the caller's last
 * command as the header. TrimTailingZeros strips trailing zero bytes before the content is
 * decoded, and StartsWith does the prefix match.
 */
using PnToModbusConfigurationTool.Models.Observable;
using PnToModbusConfigurationTool.Models.POCO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PnToModbusConfigurationTool.Utils
{
    public static class CommandoExtension
    {
        /// <summary>
        /// Sizes the array from the string lengths, which match the encoded lengths because ASCII
        /// writes one byte per char. Example: header "pn2et" with content "ab" gives 7 bytes, with
        /// "ab" at offset 5. A null Header or Content throws.
        /// </summary>
        public static byte[] ToBytes(this LiPromiseTerm term)
        { 
            var hLen = term.Header.Length;
            var cLen = term.Content.Length;
            var result = new byte[hLen + cLen];
            var encoder = Encoding.ASCII;

            Buffer.BlockCopy(encoder.GetBytes(term.Header), 0, result, 0, hLen);
            Buffer.BlockCopy(encoder.GetBytes(term.Content), 0, result, hLen, cLen);

           return result;
        }

        /// <summary>
        /// Prefix matching runs on the untrimmed buffer, while the content comes from the copy with
        /// trailing zeros removed. Example: "pn2et" "abc" 0 0 yields header "pn2et" and content
        /// "abc". Any exception inside the try, including the one from a null source, makes the
        /// result null.
        /// </summary>
        public static LiPromiseTerm ToPromiseTerm(this byte[] source, string lastCommand)
        {
            LiPromiseTerm result = null;
            var encoding = Encoding.ASCII;
            var header = string.Empty;
            var content = string.Empty;

            var trimmedSource = source.TrimTailingZeros();
            try
            {
                var commandBytes = LiCommando.GetAllCommands();
                var cloneSource = new byte[source.Length];
                source.CopyTo(cloneSource, 0);
                foreach (var hBytes in commandBytes)
                {
                    if (cloneSource.StartsWith(hBytes))
                    {
                        header = encoding.GetString(hBytes);
                        // Content stays an empty string when nothing follows the keyword, as with
                        // a buffer holding only "connect" and zeros.
                        if (trimmedSource.Length - hBytes.Length > 0)
                        {
                            var conBytes = new byte[trimmedSource.Length - hBytes.Length];
                            System.Buffer.BlockCopy(trimmedSource, hBytes.Length, conBytes, 0, conBytes.Length);
                            content = encoding.GetString(conBytes);
                        }
                        result = new LiPromiseTerm
                        {
                            Header = header,
                            Content = content
                        };
                        break;
                    }
                }
                // No keyword matched. With a non-blank lastCommand, the whole trimmed buffer
                // becomes the content under that header, with trailing newlines removed.
                if (result == null)
                {
                    if (lastCommand.IsNotEmpty())
                    {
                        header = lastCommand;
                        content = encoding.GetString(trimmedSource);
                        content = content.TrimEnd('\n');
                        result = new LiPromiseTerm
                        {
                            Header = header,
                            Content = content
                        };
                    }
                    else
                    {
                        // Header and Content stay null here, unlike the other branches, which set
                        // both to strings.
                        result = new LiPromiseTerm();
                    }
                }
            }
            catch
            {
                result = null;
            }


            return result;
        }


        /// <summary>
        /// Drops only the zero bytes at the end: {1, 0, 2, 0, 0} becomes {1, 0, 2}, and an all-zero
        /// array becomes empty. Null and empty input come back as the same reference.
        /// </summary>
        public static byte[] TrimTailingZeros(this byte[] arr)
        {
            if (arr == null || arr.Length == 0)
                return arr;

            return arr
                .Reverse()
                .SkipWhile(x => x == 0)
                .Reverse()
                .ToArray();
        }

        /// <summary>
        /// Compares byte by byte over the prefix length. An empty prefix matches any non-null
        /// source, and a null on either side gives false.
        /// </summary>
        public static bool StartsWith(this byte[] source, byte[] prefix)
        {
            if (source == null || prefix == null)
            {
                return false;
            }

            // If the prefix byte array is longer, the source
            // byte array must contain fewer elements and the
            // function must return false.
            if (prefix.Length > source.Length)
            {
                return false;
            }

            // Iterate through each element of the arrays and
            // compare.
            for (int i = 0; i < prefix.Length; i++)
            {
                if (source[i] != prefix[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
