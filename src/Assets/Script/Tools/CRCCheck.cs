/*
 * Computes CRC32 checksums through one shared static CRCTool and returns them as a ulong or a
 * decimal string; the CheckCRCValid overloads compare data against a stored value. CRCData puts
 * the 8-byte checksum in front of the data. The reader overload of CheckCRCValid reads those 8
 * bytes back and checks the rest of the buffer.
 */
using System;
using System.IO;
using System.Text;

public class CRCCheckManager : UnityEngine.MonoBehaviour
{
		public CRCCheckManager ()
		{
		}
	
		#region Start/stop

		private static CRCTool crcTool = new CRCTool();
		private static CRCTool.CRCCode crcCode = CRCTool.CRCCode.CRC32;

		private static UTF8Encoding encoding = new UTF8Encoding();

		public static byte[] StringToByteArray(string data)
		{
			return encoding.GetBytes(data);	
		}

		public static string GenerateCRC(string data)
		{
			// Init with crcCode runs before every calculation, so each checksum uses the CRC32
			// setting whatever ran before.
			crcTool.Init(crcCode);
			ulong crc = crcTool.crcbitbybitfast(StringToByteArray(data));
			return crc.ToString();
		}

		public static string GenerateCRC(byte[] data)
		{
			crcTool.Init(crcCode);
			ulong crc = crcTool.crcbitbybitfast(data);
			return crc.ToString();
		}

		public static ulong GenerateCRCULong(byte[] data)
		{
			crcTool.Init(crcCode);
			return crcTool.crcbitbybitfast(data);
		}

		public static bool CheckCRCValid(string data, string crc)
		{
			string genCRC = GenerateCRC(data);
			return (crc == genCRC);
		}

		public static bool CheckCRCValid(byte[] data, string crc)
		{
			string genCRC = GenerateCRC(data);
			return (crc == genCRC);
		}
	
		public static bool CheckCRCValid(byte[] data, ulong crc)
		{
			ulong genCRC = GenerateCRCULong(data);
			return (crc == genCRC);
		}

		/// <summary>
		/// Expects reader at the start of a buffer laid out as CRCData writes it, and crcData to be
		/// that whole buffer, e.g. for a 20-byte buffer bytes 8 to 19 are checked against the first
		/// 8. Only IOException is caught. crcOut gets the stored value before the comparison.
		/// </summary>
		public static bool CheckCRCValid(ref BinaryReader reader, byte[] crcData, ref ulong crcOut)
		{
			try
			{
				ulong crc  = reader.ReadUInt64();
				crcOut = crc;
	            byte[] coreData = new byte[crcData.Length - 8]; // take away the first 8 crc bytes.
	            Buffer.BlockCopy(crcData, 8, coreData, 0, coreData.Length);
	            return CheckCRCValid(coreData, crc);
			}
			catch(IOException e)
			{
				UnityEngine.Debug.LogError("CRCCheckManager.CheckCRCValid(): Error occured checking CRC for reader. " + e.Message);
			}
            return false;
		}

		public static byte[] CRCData(byte[] data, ref ulong crcOut)
		{
            ulong crc = GenerateCRCULong(data);
            crcOut = crc;

            byte[] crc64 = BitConverter.GetBytes(crc);
            
            byte[] retData = new byte[data.Length + crc64.Length];

            Buffer.BlockCopy(crc64, 0, retData, 0, crc64.Length);
            Buffer.BlockCopy(data, 0, retData, crc64.Length, data.Length); 
			
            return retData;
		}
		#endregion Start/stop
}
