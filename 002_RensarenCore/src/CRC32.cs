/*
 * Computes CRC-32 checksums of strings and byte arrays from a 256-entry lookup table, which the
 * static constructor fills once before first use. The string overloads encode the text as UTF-8
 * and pass it to the byte overload. The checked variants first match the string against uqidRegex.
 * PrintTable writes that same table out as JSON.
 */
using System.Text.RegularExpressions;
using System.Text;
using System;
using System.IO;
using UnityEngine;

namespace Rensaren.Core
{
    public static class CRC32
    {
        static readonly int TABLE_LENGTH = 256;

        //shared table computed with CRC32 Direct algorithm
        //values are calculated from "POLYNOMIAL" in the static constructor
        static uint[] crcTable;

        // table for data
        [Serializable]
        public class Item
        {
            public uint[]	datas;
        }

        // uqid check regex
        static readonly Regex uqidRegex = new Regex(@"^[a-z,A-Z,_][\w]+$", RegexOptions.Compiled);

        /// <summary>
        /// Create CRC32 Table
        /// </summary>
        static CRC32()
        {
            const uint POLYNOMIAL = 0xEDB88320;
            crcTable = new uint[TABLE_LENGTH];
            for(uint i=0;i<crcTable.Length;i++)
            {
                var value = i;
                for(int j=0;j<8;j++)
                {
                    // Each entry takes eight shift-right steps, and the polynomial is XORed in
                    // whenever the bit shifted out is 1; entry 0 stays 0.
                    value = (value & 1) == 0 
                        ? (value >> 1) 
                        : (POLYNOMIAL ^ (value >> 1));
                }

                crcTable[i] = value;
            }
        }


        /// <summary>
        /// Byteを指定してCRC32を作る
        /// </summary>
        public static uint Compute(string _str)
        {
            return Compute(Encoding.UTF8.GetBytes(_str));
        }

        public static int ComputeInt(string _str)
        {
            // The cast reinterprets the bits in an unchecked context, so sums above int.MaxValue
            // come out negative; for example, 0xFFFFFFFF becomes -1.
            return (int)Compute(Encoding.UTF8.GetBytes(_str));
        }


        public static int ComputeIntWithCheck(string _str)
        {
            // The regex needs at least two characters, and every character after the first must be
            // a word character, so a one-character ID such as "a" does not match.
            ExceptionCheck.Argument(uqidRegex.IsMatch(_str), "<color=#FFDDDD>ID [{0}] 使用できない文字列です</color>", _str);
            return ComputeInt(_str);
        }


        public static uint ComputeWithCheck(string _str)
        {
            ExceptionCheck.Argument(uqidRegex.IsMatch(_str), "<color=#FFDDDD>ID [{0}] 使用できない文字列です</color>", _str);
            return Compute(Encoding.UTF8.GetBytes(_str));
        }

        /// <summary>
        /// Byteを指定してCRC32を作る
        /// </summary>
        public static uint Compute(byte[] buf)
        {
            // The CRC starts at all ones and is inverted at the end, so an empty buffer gives
            // 0xFFFFFFFF ^ 0xFFFFFFFF = 0.
            uint crc = uint.MaxValue;
            for(int i=0;i<buf.Length;i++)
            {
                // The low byte of the running CRC XOR the input byte selects a table entry, which
                // is XORed with the CRC shifted down one byte.
                crc = crcTable[(crc ^ buf[i]) & 0xFF] ^ (crc >> 8);
            }

            return crc ^ uint.MaxValue;
        }

        /// <summary>
        /// CRC32 Table を json で出力する
        /// </summary>
        public static void PrintTable()
        {
            using (var fs = new FileStream("crc.json", FileMode.Create, FileAccess.Write))
            {
                // JsonUtility cannot serialize a bare array, so the table is wrapped in an Item.
                // The file is written to the working directory, and FileMode.Create overwrites any
                // earlier one.
                var jsonStr     = JsonUtility.ToJson(new Item() { datas = crcTable });
				BinaryWriter	bw = new BinaryWriter(fs);

                byte[] buf		= System.Text.Encoding.UTF8.GetBytes(jsonStr);
				bw.Write(buf);
			}
		}

    }
}
