/*
 * Recovers a ten-character password from its stored form using a bit mask derived from the user
 * name. Decode squares MakePilotNumber, repeats the binary digits of the result up to 80 bits,
 * turns the password into 80 bits with ReadPassword and Str2BinStr, XORs the two bit strings and
 * converts the result back to text with BinStr2Str. Every step relies on the constructor's
 * lengths: 10 characters of 8 bits each.
 */
using System;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Text;
using System.Xml.XPath;
using System.Security;
using System.Security.Cryptography;


namespace xp_DalsaZaellaneous
{
    public class DecodeUserPass
    {
        private string Sp;
        private string NullStr;
        private int LenUN;
        private int LenP;
        private int LenFM;
        private byte[] WeighUN;

        public DecodeUserPass()
        {
            Sp = "                                                                                ";
            NullStr = "00000000000000000000000000000000000000000000000000000000000000000000000000000000";
            LenUN = 10;
            LenP = 10;
            LenFM = 80;
            WeighUN = new byte[] { 3, 10, 7, 4, 1, 8, 5, 2, 9, 6 };
        }

        /// <summary>
        /// Pads the name with spaces to 10 characters and sums each character code times its
        /// weight, so "A" gives 65*3 + 32*52 = 1859. The sum is at most 255*55 = 14025, so squaring
        /// it in Decode stays within int.
        /// </summary>
        private int MakePilotNumber(string user)
        {
            int j = 0;
            string User = user + new string(' ', LenUN - user.Length);
            for (int i = 0; i < LenUN; i++) 
                j = j + (Convert.ToByte(User[i])) * WeighUN[i];

            return j; 
        }

        private string ReadPassword(string p)
        {
            // A password of exactly 10 characters, or one whose 11th character is a space, is
            // taken as its first 10 characters.
            if (p.Length == 10 || p[10] == ' ')
                return p.Substring(0, LenP);
            else
            {
                string result = p;
                int k = Convert.ToByte(p[10]) * 256 + Convert.ToByte(p[9]);
                if ((k & 0x8000) != 0) k = k - 128;
                int i1 = 1;
                for (int i = 0; i < LenP; i++)
                {
                    if ((k & i1) == i1) result = result.Insert(i, "0");
                    i1 *= 2;
                }
                return result + new string(' ', LenP - result.Length);
            }
        }

        private string Str2BinStr(string text)
        {
            string BinStr = string.Empty;
            // Appending 80 spaces guarantees at least 10 bytes in code page 1251; each of the
            // first 10 bytes becomes 8 binary digits, so a space (32) becomes "00100000".
            byte[] bytes = Encoding.GetEncoding(1251).GetBytes(text + Sp);

            for (int i = 0; i < LenP; i++)
            {
                string BValue = Convert.ToString(bytes[i], 2);
                BinStr += NullStr.Substring(0, 8 - BValue.Length) + BValue;
            }
            return BinStr; 
        }

        private string BinStr2Str(string value)
        {
            string resultValue = string.Empty;
            char cc;

            while (!value.Equals(string.Empty))
            {
                string binValue = value.Substring(0, 8);
                int bitValue = Convert.ToInt32(binValue, 2);
                cc = Encoding.GetEncoding(1251).GetChars(new byte[] { (byte)bitValue })[0];
                resultValue = resultValue + cc.ToString();
                value = value.Remove(0, 8);
            }
            return resultValue;
        }

        public string Decode(string userName, string password)
        {
            string FullMask = string.Empty;
            int MaskNum = MakePilotNumber(userName);
            MaskNum *= MaskNum;
            string Mask = Convert.ToString(MaskNum, 2);
            //Сбор общей маски
            while (FullMask.Length < LenFM)
            {
                for (int i = 0; i < Mask.Length; i++)
                {
                    if (FullMask.Length < LenFM)
                        FullMask += Mask[i];
                    else
                        break;
                }
            }
            string pst = ReadPassword(password);
            pst = Str2BinStr(pst); string ResBinary = string.Empty;
            for (int j = 0; j < LenFM; j++)
                ResBinary += ((Convert.ToInt32(FullMask[j]) ^ Convert.ToInt32(pst[j]))).ToString();


            return BinStr2Str(ResBinary);
        }
    }
}
