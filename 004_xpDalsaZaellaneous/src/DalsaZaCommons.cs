/*
 * Static helpers for a SQL Server CLR assembly. They format procedure parameters, read
 * little-endian integers from byte arrays, spell money amounts in Bulgarian or English words,
 * validate Bulgarian personal and company identifiers and EU VAT numbers, filter raised error
 * messages by session id, and send an invoice together with an MD5 digest to a remote service. An
 * amount in words flows from Slovom to Dec2Txt or Dec2Txt_eng, then to Form, which cuts the number
 * into three-digit groups, then to Sto2Txt or Sto2Txt_eng for each group. Tax checks run from
 * CheckTaxNumber to CheckBULSTAT, and on to IsCorrectEGN_NDR or MakeDigit9/MakeDigit13, for BG
 * numbers; all other numbers go to CheckIDCountry, whose rules depend on the order of
 * cEUCountryIDs. The only shared state is that read-only country array.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Text;
using System.Security;
using System.Security.Cryptography;

namespace xp_DalsaZaellaneous
{
    class DalsaZaCommons
    {
        /// <summary>
        /// Casts the boxed value to INullable, so it must be one of the SqlTypes structs; anything
        /// else throws InvalidCastException. Every result ends with '/', so successive calls can be
        /// concatenated into a slash-separated string: null gives just "/", a SqlDateTime is
        /// written as day.month.year, and a SqlInt32 of 7 gives "7/".
        /// </summary>
        public static string ParamToStr(ValueType param_value)
        {
            if (((INullable)(param_value)).IsNull)
                return "/";

            else if (param_value is SqlDateTime)
                return ((SqlDateTime)(param_value)).Value.ToString("dd.MM.yyyy") + "/";

            else
                return param_value.ToString() + "/";
        }

        /// <summary>
        /// Reads the number_of_int-th 32-bit value (1-based) in little-endian order. For
        /// number_of_int = 2 it copies bytes 4..7 and adds b0 + b1*256 + b2*65536 + b3*16777216. A
        /// top byte of 128 or more wraps in default unchecked arithmetic, which gives the usual
        /// two's-complement negative value.
        /// </summary>
        public static int GetInt(byte[] source, int number_of_int)
        {
            byte[] GetIntTemp = new byte[4];
            Array.Copy(source, 4 * (number_of_int - 1), GetIntTemp, 0, 4);
            int result = 0;
            for (int i = 0; i <= 3; i++)
                result = result + GetIntTemp[i] * (int)Math.Pow(256, i);
            return result;
        }




        /// <summary>
        /// Returns the last len characters, or the whole string when it is not longer than len.
        /// </summary>
        private static string Right_Str(string s, int len)
        {
            if (s.Length - len > 0)
                return s.Substring(s.Length - len);
            else
                return s;
        }


        /// <summary>
        /// Zero-pads L to nine digits and returns group Ind (1 = millions, 2 = thousands, 3 =
        /// units) as three characters. For example, L = 2001 becomes "000002001", so Ind 2 is "002"
        /// and Ind 3 is "001". Callers keep L within 0..999999999.
        /// </summary>
        private static string Form(int L, Byte Ind)
        {
            string s;
            s = Right_Str("000000000" + L.ToString(), 9);
            s = s.Substring(Ind * 3 - 3, 3);
            return s;
        }


        /// <summary>
        /// Spells a three-digit group B such as "125" in Bulgarian words; an all-zero group gives
        /// an empty string. The joiner " и " goes before the last word, so which joiners are used
        /// depends on which later digits are non-zero.
        /// </summary>
        private static string Sto2Txt(string B)
        {
            string t = string.Empty;
            Boolean Fl;
            char c;
            Fl = true;
            c = B[0];
            if (c == '1') t = "сто"; //000000 001
            else if (c == '2') t = "двеста"; //000000 010
            else if (c == '3') t = "триста"; //000000 011
            else if (c == '4') t = "четиристотин"; //000000 100
            else if (c == '5') t = "петстотин"; //000000 101
            else if (c == '6') t = "шестстотин"; //000000 110
            else if (c == '7') t = "седемстотин"; //000000 111
            else if (c == '8') t = "осемстотин"; //000001 000
            else if (c == '9') t = "деветстотин"; //000001 001
            else Fl = false;

            // Fl means a hundreds word was written. " и " follows it when the rest is a teen (B[1]
            // == '1') or when exactly one of tens and units is zero, as in "105" → "сто и пет" or
            // "120" → "сто и двадесет". A plain space follows when both are non-zero, as in "125",
            // so that the tens branch can add its own " и ".
            if (Fl) if (B[1] == '1' || (B[1] == '0') != (B[2] == '0')) t = t + " и "; else if (B[1] != '0' || B[2] != '0') t = t + " ";

            // A tens digit of 0 or 2-9 is spelled as a tens word plus a units word; a tens digit
            // of 1 goes to the single teen words in the else branch.
            if (B[1] != '1')
            {
                Fl = true;
                c = B[1];
                if (c == '2') t = t + "двадесет"; //000000 010
                else if (c == '3') t = t + "тридесет"; //000000 011
                else if (c == '4') t = t + "четиридесет"; //000000 100
                else if (c == '5') t = t + "петдесет"; //000000 101
                else if (c == '6') t = t + "шестдесет"; //000000 110
                else if (c == '7') t = t + "седемдесет"; //000000 111
                else if (c == '8') t = t + "осемдесет"; //000001 000
                else if (c == '9') t = t + "деветдесет"; //000001 001
                else Fl = false;


                // Tens and units are joined with " и " only when both exist: "125" ends as
                // "двадесет и пет", while "120" keeps the tens word alone.
                if (Fl) if (B[2] != '0')
                        t = t + " и ";
                c = B[2];
                if (c == '1') t = t + "един"; //000000 001
                else if (c == '2') t = t + "два"; //000000 010
                else if (c == '3') t = t + "три"; //000000 011
                else if (c == '4') t = t + "четири"; //000000 100
                else if (c == '5') t = t + "пет"; //000000 101
                else if (c == '6') t = t + "шест"; //000000 110
                else if (c == '7') t = t + "седем"; //000000 111
                else if (c == '8') t = t + "осем"; //000001 000
                else if (c == '9') t = t + "девет"; //000001 001
            }
            else
            {
                // B[1] is '1' here, so B[2] alone selects one word for ten through nineteen.
                c = B[2];
                if (c == '0') t = t + "десет"; //000000 000
                else if (c == '1') t = t + "единадесет";
                else if (c == '2') t = t + "дванадесет"; //000000 010
                else if (c == '3') t = t + "тринадесет"; //000000 011
                else if (c == '4') t = t + "четиринадесет"; //000000 100
                else if (c == '5') t = t + "петнадесет"; //000000 101
                else if (c == '6') t = t + "шестнадесет"; //000000 110
                else if (c == '7') t = t + "седемнадесет"; //000000 111
                else if (c == '8') t = t + "осемнадесет"; //000001 000
                else if (c == '9') t = t + "деветнадесет"; //000001 001
            }

            return t;
        }

        /// <summary>
        /// Spells L in Bulgarian words group by group via Form and Sto2Txt, then capitalises the
        /// first letter. Zero gives the word for zero, and magnitudes above 999999999 come back as
        /// plain digits. For example, 2001 gives "Две хиляди един".
        /// </summary>
        private static string Dec2Txt(int L)
        {

            StringBuilder comm = new StringBuilder(string.Empty);
            string Valor;

            // A negative L is negated and prefixed with the minus word, which the final step then
            // capitalises.
            if (L < 0)
            {
                L = -L;
                comm.Append("минус ");
            }
            if (L == 0) return "нула";
            else if (L > 999999999) return L.ToString();
            else
            {
                // A millions group of "001" uses the fixed singular phrase; any other non-zero
                // group uses Sto2Txt plus the plural word. For 1000005 no space is added here; the
                // space before the units comes from the thousands block, which runs for any L >=
                // 1000 even when its own group is "000".
                if (L >= 1000000)
                {
                    Valor = Form(L, 1);
                    if (Valor == "001") comm.Append("един милион");
                    else if (Valor != "000") comm.Append(Sto2Txt(Form(L, 1)) + " милиона");
                    if (Form(L, 2) != "000") comm.Append(" ");
                }

                if (L >= 1000)
                {
                    Valor = Form(L, 2);
                    if (Valor == "001") comm.Append("хиляда");
                    else if (Valor != "000")
                    {
                        // хиляди is feminine: една, две
                        Valor = Sto2Txt(Valor);
                        // The masculine one and two are changed to feminine forms before the
                        // thousands word: the last two letters of "един" are replaced by "на", and
                        // the last letter of "два" by "е". So 21000 gives "двадесет и една хиляди"
                        // and 2000 gives "две хиляди".
                        if (Valor.EndsWith("един")) Valor = Valor.Remove(Valor.Length - 2) + "на";
                        else if (Valor.EndsWith("два")) Valor = Valor.Remove(Valor.Length - 1) + "е";
                        comm.Append(Valor + " хиляди");
                    }
                    if (Form(L, 3) != "000") comm.Append(" ");
                }

                // The units group is always appended; for an exact multiple of 1000 it is "000",
                // Sto2Txt returns empty, and the thousands block added no trailing space.
                if (L >= 1) comm.Append(Sto2Txt(Form(L, 3)));

                if (comm.Length > 0)
                    comm[0] = char.ToUpper(comm[0]);

                return comm.ToString();
            }
        }



        /// <summary>
        /// English counterpart of Sto2Txt for one three-digit group, without any "and": "125" gives
        /// "one hundred twenty five", "115" gives "one hundred fifteen" and "000" gives an empty
        /// string.
        /// </summary>
        private static string Sto2Txt_eng(string B)
        {
            string StoVal = string.Empty;
            Boolean Fl;
            char c;
            Fl = true;
            c = B[0];
            if (c == '1') StoVal = "one hundred"; //000000 001
            else if (c == '2') StoVal = "two hundred"; //000000 010
            else if (c == '3') StoVal = "three hundred"; //000000 011
            else if (c == '4') StoVal = "four hundred"; //000000 100
            else if (c == '5') StoVal = "five hundred"; //000000 101
            else if (c == '6') StoVal = "six hundred"; //000000 110
            else if (c == '7') StoVal = "seven hundred"; //000000 111
            else if (c == '8') StoVal = "eight hundred"; //000001 000
            else if (c == '9') StoVal = "nine hundred"; //000001 001
            else Fl = false;

            if (Fl) if (B[1] != '0' || B[2] != '0') StoVal = StoVal + " ";

            if (B[1] != '1')
            {
                Fl = true;
                c = B[1];
                if (c == '2') StoVal = StoVal + "twenty"; //000000 010
                else if (c == '3') StoVal = StoVal + "thirty"; //000000 011
                else if (c == '4') StoVal = StoVal + "forty"; //000000 100
                else if (c == '5') StoVal = StoVal + "fifty"; //000000 101
                else if (c == '6') StoVal = StoVal + "sixty"; //000000 110
                else if (c == '7') StoVal = StoVal + "seventy"; //000000 111
                else if (c == '8') StoVal = StoVal + "eighty"; //000001 000
                else if (c == '9') StoVal = StoVal + "ninety"; //000001 001
                else Fl = false;


                if (Fl) if (B[2] != '0') StoVal = StoVal + " ";
                c = B[2];
                if (c == '1') StoVal = StoVal + "one"; //000000 001
                else if (c == '2') StoVal = StoVal + "two"; //000000 010
                else if (c == '3') StoVal = StoVal + "three"; //000000 011
                else if (c == '4') StoVal = StoVal + "four"; //000000 100
                else if (c == '5') StoVal = StoVal + "five"; //000000 101
                else if (c == '6') StoVal = StoVal + "six"; //000000 110
                else if (c == '7') StoVal = StoVal + "seven"; //000000 111
                else if (c == '8') StoVal = StoVal + "eight"; //000001 000
                else if (c == '9') StoVal = StoVal + "nine"; //000001 001
            }
            else
            {
                c = B[2];
                if (c == '0') StoVal = StoVal + "ten"; //000000 000
                else if (c == '1') StoVal = StoVal + "eleven";
                else if (c == '2') StoVal = StoVal + "twelve"; //000000 010
                else if (c == '3') StoVal = StoVal + "thirteen"; //000000 011
                else if (c == '4') StoVal = StoVal + "fourteen"; //000000 100
                else if (c == '5') StoVal = StoVal + "fifteen"; //000000 101
                else if (c == '6') StoVal = StoVal + "sixteen"; //000000 110
                else if (c == '7') StoVal = StoVal + "seventeen"; //000000 111
                else if (c == '8') StoVal = StoVal + "eighteen"; //000001 000
                else if (c == '9') StoVal = StoVal + "nineteen"; //000001 001
            }

            return StoVal;
        }

        /// <summary>
        /// Uses the same grouping as Dec2Txt but in English and with no gender change for
        /// thousands. For example, 2001 gives "Two thousand one" and 1000000 gives "One million".
        /// </summary>
        private static string Dec2Txt_eng(int L)
        {

            StringBuilder comm = new StringBuilder(string.Empty);
            string Valor;

            if (L < 0)
            {
                L = -L;
                comm.Append("minus ");
            }
            if (L == 0) return "zero";
            else if (L > 999999999) return L.ToString();
            else
            {
                if (L >= 1000000)
                {
                    Valor = Form(L, 1);
                    if (Valor == "001") comm.Append("one million");
                    else if (Valor != "000") comm.Append(Sto2Txt_eng(Form(L, 1)) + " million");
                    if (Form(L, 2) != "000") comm.Append(" ");
                }

                if (L >= 1000)
                {
                    Valor = Form(L, 2);
                    if (Valor == "001") comm.Append("one thousand");
                    else if (Valor != "000") comm.Append(Sto2Txt_eng(Form(L, 2)) + " thousand");
                    if (Form(L, 3) != "000") comm.Append(" ");
                }

                if (L >= 1) comm.Append(Sto2Txt_eng(Form(L, 3)));

                if (comm.Length > 0)
                    comm[0] = char.ToUpper(comm[0]);

                return comm.ToString();
            }
        }

        /// <summary>
        /// Spells an amount in words. The whole part goes through Dec2Txt when Language is 1 and
        /// through Dec2Txt_eng for any other value. CurrencyCode follows it, and then, when there
        /// is a fractional part, the hundredths as two digits.
        /// </summary>
        public static string Slovom(int Language, double Suma, string CurrencyCode)
        {
            int leva = (int)Math.Truncate(Suma);
            // leva is the whole part truncated toward zero and stotinki is the absolute fraction
            // rounded to hundredths. So -3.25 gives -3, spelled with the minus word, and 25; 12.5
            // gives 12 and 50.
            int stotinki = (int)Math.Round(Math.Round(Math.Abs(Suma - leva), 2) * 100);

            if (Language == 1) // BG
            {
                if (stotinki > 0)
                {
                    string CurrCodeSlovom = string.Empty;
                    // The context connection works only while this code runs inside SQL Server as
                    // a CLR routine. The query reads the short name of the currency whose code is
                    // stored in the parameter with InModule 1 and Number 27.
                    using (SqlConnection conn = new SqlConnection(@"context connection=true"))
                    {
                        string sql = @"
              SELECT c.Shortening 
              FROM Currencies c WITH (NOLOCK) 
              INNER JOIN Parameters p WITH(NOLOCK) 
              ON p.Value = c.Code
              WHERE p.InModule = 1 AND p.Number = 27";
                        SqlDataAdapter da = new SqlDataAdapter(sql, conn); DataSet ds = new DataSet();
                        conn.Open(); da.Fill(ds);
                        // Exactly one row is required; otherwise CurrCodeSlovom stays empty, and
                        // for a non-empty CurrencyCode the "ст." suffix is not added.
                        if ((ds.Tables.Count == 1) && (ds.Tables[0].Rows.Count == 1))
                            CurrCodeSlovom = Convert.ToString(ds.Tables[0].Rows[0]["Shortening"]);
                    } //using
                    // The suffix is added only when the passed code matches that currency's short
                    // name, ignoring case. For example, 12.50 with a match ends in "и 50 ст.".
                    if (CurrCodeSlovom.Equals(CurrencyCode, StringComparison.OrdinalIgnoreCase))
                        return Dec2Txt(leva) + " " + CurrencyCode + " " + "и" + " " + stotinki.ToString("00") + " " + "ст.";
                    else
                        return Dec2Txt(leva) + " " + CurrencyCode + " " + "и" + " " + stotinki.ToString("00");
                }//if Stotinki
                else return Dec2Txt(leva) + " " + CurrencyCode;
            }
            else // ENG
            {
                // English output never queries the database: cents follow " and ", and whole
                // amounts end with " Only".
                if (stotinki > 0)
                    return Dec2Txt_eng(leva) + " " + CurrencyCode + " and " + stotinki.ToString("00");
                else return Dec2Txt_eng(leva) + " " + CurrencyCode + " Only";
            }// if LANGUAGE

        }//Slovom



        /// <summary>
        /// These are the country prefixes treated as EU VAT prefixes. CheckIDCountry maps position
        /// + 1 to its switch cases (1 = AT ... 28 = HR), so inserting, removing or reordering an
        /// entry shifts the format rule of every later country.
        /// </summary>
        public static readonly string[] cEUCountryIDs = 
        {
            "AT", "BE", "BG", "CY", "CZ", "DE"
            , "DK", "EE", "ES", "FI", "FR", "XI", "EL", "HU", "IE"
            , "IT", "LT", "LU", "LV", "MT", "NL", "PL", "PT", "RO", "SE"
            , "SI", "SK", "HR"
        };


        /// <summary>
        /// Евро-БГ за физ. лица (чл.22а от закона за граж. регистрация)
        /// Нид-БГ за физ. лица 
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsCorrectEGN_NDR(string s, bool EGN)
        {
            // Checks a ten-digit personal number by its check digit; EGN selects the EGN weights
            // and rule, otherwise the second weight set is used. Only the first ten characters are
            // examined, so longer strings can pass, and an empty string or "0" is reported as
            // valid.
            s = s.Trim();
            if (s == string.Empty || s == "0")
                return true;
            if (s.Length < 10)
                return false;

            int i, j;
            byte[] Weights;
            if (EGN)
            {
                if (!int.TryParse(s.Substring(2, 2), out i))
                    return false;

                // For EGN, the month field (characters 2-3) must lie in 1-12, 21-32 or 41-52, and
                // the day field (characters 4-5) in 1-31; the day is not checked against the
                // month.
                if (((i < 1) || (i > 12)) && ((i < 21) || (i > 32)) && ((i < 41) || (i > 52)))
                    return false;

                if (!int.TryParse(s.Substring(4, 2), out i))
                    return false;

                if ((i < 1) || (i > 31))
                    return false;

                // Each of the first nine digits is multiplied by its weight in this array, and the
                // products are summed.
                Weights = new byte[] { 2, 4, 8, 5, 10, 9, 7, 3, 6 };
            }
            else
                Weights = new byte[] { 4, 3, 2, 7, 6, 5, 4, 3, 2 };

            i = 0;
            // Any non-digit among the first nine characters fails the check.
            for (j = 0; j <= 8; j++)
                if (char.IsDigit(s[j]))
                    i = i + ((s[j] - 48) * Weights[j]);
                else
                    return false;

            int c;
            if (EGN)
            {
                // The EGN check digit is the sum mod 11, then mod 10, so a remainder of 10 becomes
                // 0. For example, a sum of 123 gives 2, so the tenth character must be '2'.
                Math.DivRem(i, 11, out c);
                Math.DivRem(c, 10, out c);
                return (char.IsDigit(s[9]) && (s[9] - 48 == c));
            }
            // For other numbers the check digit is 11 minus (sum mod 11), with 10 and 11 turned
            // into 0. For example, a sum of 123 gives 11 - 2 = 9, and a sum of 121 gives 11, which
            // becomes 0.
            c = 11 - (i % 11);
            if (c > 9) c = 0;
            return (char.IsDigit(s[9]) && (s[9] - 48 == c));

        }

        /// <summary>
        /// Девета цифра на ФИРМЕНИ булстати
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private static byte MakeDigit9(string s)
        {
            // Computes the check digit for the first eight characters: weights 1..8, then mod 11.
            // If that gives 10, it retries with weights 3..10, and if the result is still 10 the
            // digit is 0. For example, "12345678" gives 1+4+9+16+25+36+49+64 = 204, and 204 mod 11
            // = 6.
            int Suma = 0, Rem;
            for (int i = 0; i <= 7; i++)
                Suma = Suma + (i + 1) * (s[i] - 48);
            Math.DivRem(Suma, 11, out Rem);
            if (Rem != 10) return (byte)Rem;

            Suma = 0;
            for (int i = 0; i <= 7; i++)
                Suma = Suma + (i + 3) * (Convert.ToInt16(s[i]) - 48);
            Math.DivRem(Suma, 11, out Rem);
            if (Rem != 10) return (byte)Rem;

            return 0;
        } //MakeDigit9


        /// <summary>
        /// Тринадесета цифра на ФИРМЕНИ булстати
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private static byte MakeDigit13(string s)
        {
            // Computes the check digit for the 13-character form from characters 8-11 with weights
            // 2, 7, 3, 5 mod 11. If the remainder is 10 it falls back to weights 4, 9, 5, 7, and
            // finally to 0. For example, digits 1, 2, 3, 4 give 2+14+9+20 = 45, and 45 mod 11 = 1.
            int Suma = 2 * (Convert.ToInt16(s[8]) - 48) + 7 * (Convert.ToInt16(s[9]) - 48) + 3 * (Convert.ToInt16(s[10]) - 48) + 5 * (Convert.ToInt16(s[11]) - 48);
            int Rem;
            Math.DivRem(Suma, 11, out Rem);
            if (Rem != 10) return (byte)Rem;

            Suma = 4 * (Convert.ToInt16(s[8]) - 48) + 9 * (Convert.ToInt16(s[9]) - 48) + 5 * (Convert.ToInt16(s[10]) - 48) + 7 * (Convert.ToInt16(s[11]) - 48);
            Math.DivRem(Suma, 11, out Rem);
            if (Rem != 10) return (byte)Rem;
            return 0;
        } //MakeDigit13


        /// <summary>
        /// Проверка за коректност на над 9 и 13 цифрен ФИРМЕН булстат
        /// </summary>
        /// <param name="bs"></param>
        /// <param name="IsForeignPartner"></param>
        /// <param name="IsPhysicalPerson"></param>
        /// <returns></returns>
        public static bool CheckBULSTAT(string bs, bool IsForeignPartner, bool IsPhysicalPerson)
        {
            // Foreign partners skip all checks, and physical persons are checked as EGN. Otherwise
            // the trimmed length picks the rule: 9 needs a correct ninth digit, 13 needs correct
            // ninth and thirteenth digits, 11 passes without any check, and every other length,
            // including 10 and empty, fails.
            bs = bs.Trim();
            if (IsForeignPartner) return true;

            if (IsPhysicalPerson)
                return IsCorrectEGN_NDR(bs, true);

            int digit;
            if (bs.Length == 9)
            {
                digit = MakeDigit9(bs);
                if (digit != bs[8] - 48) return false;
            }
            else if (bs.Length == 13)
            {
                digit = MakeDigit9(bs);
                if (digit != bs[8] - 48) return false;
                byte digit13 = MakeDigit13(bs);
                if (digit13 != bs[12] - 48) return false;
            }
            else if (bs.Length == 10) return false;
            else if (bs.Length == 11) return true; //Physical firms
            else return false;

            return true;

        }//End CheckBULSTAT


        /// <summary>
        /// Проверка дали ДДС номерът е на държава от ЕО
        /// </summary>
        /// <param name="TaxN"></param>
        /// <returns></returns>
        public static bool EUMember(string TaxN)
        {
            // Returns true when the first two characters, upper-cased, are in cEUCountryIDs; null,
            // empty and one-character input give false. No trimming is done here, so leading
            // spaces make the result false.
            if (String.IsNullOrEmpty(TaxN) || TaxN.Length < 2)
                return false;

            string CountryID;
            CountryID = TaxN.Substring(0, 2).ToUpper();

            return Array.IndexOf<string>(cEUCountryIDs, CountryID) > -1;

        }

        /// <summary>
        /// Проверка за коректен данъчен номер (БГ и ЕО)
        /// за за не ЕО- държава (за Страни- извън ЕО, финалната проверка, е само за дължина на id) 
        /// </summary>
        /// <param name="TaxN"></param>
        /// <returns></returns>
        public static bool CheckTaxNumber(string TaxN, bool IsForeignPartner, bool IsPhysicalPerson)
        {
            // A "BG" prefix in any case is removed and the rest goes to CheckBULSTAT; everything
            // else, foreign partners included, goes to CheckIDCountry. The prefix test runs on the
            // untrimmed value.
            if (TaxN.Length >= 2 && TaxN.Substring(0, 2).ToUpper() == "BG")
            {
                TaxN = TaxN.Remove(0, 2);
                //БГ - Фирмен/Физ лице, Чужденец от ЕС 
                return CheckBULSTAT(TaxN, IsForeignPartner, IsPhysicalPerson);
            }
            else
                //ЕС - Държава 
                return CheckIDCountry(TaxN);
        } //CheckTaxNumber


        /// <summary>
        /// (ЕС - Държава)
        /// данъчен номер или данъчен идент 
        /// имат различни формати це за различните държави.
        /// </summary>
        /// <param name="_ID"></param>
        /// <returns></returns>
        public static bool CheckIDCountry(string _ID)
        {
            // Trims and upper-cases the ID before comparing its first two letters with
            // cEUCountryIDs. All lengths below include the two-letter prefix; an Austrian
            // "ATU12345678" is 11 characters. Belgium, Cyprus and Ireland are checked only for
            // length, while the other cases also require digits at the positions they loop over.
            _ID = _ID.Trim().ToUpper();
            if (_ID.Length < 2) return false;
            string CountryID = _ID.Substring(0, 2);

            //State is in the EC
            bool found = false;
            int j = 0;
            for (int i = 0; i < cEUCountryIDs.Length; i++) //Determine the country
                if (cEUCountryIDs[i] == CountryID)
                { found = true; j = i; break; }

            // Any non-EU prefix passes once the ID has at least two characters.
            if (!found) return true; //Country is not in the EO, enough to have an ID

            if (_ID.Length < 7) return false; //The shortest ID is 7 characters long
            // j + 1 is the 1-based position in cEUCountryIDs, which fixes which case applies.
            switch (j + 1)
            {
                case 1: //Austria - VAT ID is U + 8 digits
                    if ((_ID.Length != 11) || (_ID[2] != 'U')) return false;
                    for (int i = 3; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;

                case 2: //Belgium - VAT, Intra-Community or IVA - 9 or 10 characters
                    if ((_ID.Length != 11) && (_ID.Length != 12)) return false;
                    break;

                // Reached when CheckIDCountry is called directly or receives a value whose BG
                // prefix was not stripped, such as one with leading spaces.
                case 3: //Bulgaria - VAT is BG + 9 or 10 digits
                    if ((_ID.Length != 11) && (_ID.Length != 12)) return false;
                    for (int i = 2; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;

                case 4: //Cyprus - VAT is CY followed by eight characters and letter
                    if (_ID.Length != 11) return false;
                    break;

                case 5: //Czech rebublic - VAT can be from 8 to 10 digits
                    if ((_ID.Length != 10) && (_ID.Length != 11) && (_ID.Length != 12)) return false;
                    for (int i = 2; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;

                case 6: //Germany - VAT is 9 digits
                    if (_ID.Length != 11) return false;
                    for (int i = 2; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;

                case 7: //Denmark - VAT is 8 digits
                    if (_ID.Length != 10) return false;
                    for (int i = 2; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;

                case 8: //Estonia - VAT is 9 digits
                    if (_ID.Length != 11) return false;
                    for (int i = 2; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;

                case 9: //Spain - VAT can contain digits and characters, 9 digits
                    if (_ID.Length != 11) return false;
                    // Spain: positions 2 and 10 may be letters but must not both be digits, and
                    // positions 3-9 must be digits. So "ESX1234567X" passes and "ES123456789"
                    // fails.
                    bool ch1 = Char.IsDigit(_ID[2]);
                    bool ch2 = Char.IsDigit(_ID[10]);
                    if (ch1 && ch2) return false; //At least one of them must be a character

                    for (int i = 2; i < _ID.Length; i++)
                    {
                        if (i == 2 || i == 10)
                            continue;
                        if (!char.IsDigit(_ID[i])) return false;
                    }
                    break;

                case 10: //Finland - VAT 8 digits
                    if (_ID.Length != 10) return false;
                    for (int i = 2; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;

                case 11: //France - VAT 2 digits, lenght 13
                    if (_ID.Length != 13) return false;
                    // France: the two characters after the prefix are not checked; the nine
                    // characters from position 4 on must be digits.
                    for (int i = 4; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;

                case 12: //Northern Ireland - XI + 9 or 12 digits, or 5 characters
                    // XI: a 7-character ID is accepted with any content; an ID of 11 or 14
                    // characters must be all digits after the prefix.
                    if (_ID.Length != 7 && _ID.Length != 11 && _ID.Length != 14) return false;
                    if (_ID.Length == 11 || _ID.Length == 14)
                        for (int i = 2; i < _ID.Length; i++)
                            if (!char.IsDigit(_ID[i])) return false;
                    break;
                case 13: //Greece - 9 digits
                    if (_ID.Length != 11) return false;
                    for (int i = 2; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;

                case 14: //Hungary, vat 8 digits
                    if (_ID.Length != 10) return false;
                    for (int i = 2; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;

                case 15: //Ireland, vat 8 or 9 characters
                    if (_ID.Length != 10 && _ID.Length != 11) return false;
                    break;

                case 16: //Italy, vat 11 digits
                    if (_ID.Length != 13) return false;
                    for (int i = 2; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;
                case 17: //Lithuania, vat 9 or 12 digits
                    if (_ID.Length != 11 && _ID.Length != 14) return false;
                    for (int i = 2; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;

                case 18: //Luxemburg, vat 8 digits
                    if (_ID.Length != 10) return false;
                    for (int i = 2; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;

                case 19: //Latvia, vat 11 digits
                    if (_ID.Length != 13) return false;
                    for (int i = 2; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;

                case 20: //Malta, vat 8 digits
                    if (_ID.Length != 10) return false;
                    for (int i = 2; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;

                case 21: //Netherlands f 14 chars (digits B)
                    if (_ID.Length != 14) return false;
                    // Netherlands: position 11 must be 'B' and every other position after the
                    // prefix a digit, as in "NL123456789B01".
                    for (int i = 2; i < _ID.Length; i++)
                        if (i == 11)
                        {
                            if (_ID[i] != 'B') return false;
                            continue;
                        }
                        else if (!char.IsDigit(_ID[i])) return false;
                    break;

                case 22: //Poland
                    if (_ID.Length != 12) return false;
                    for (int i = 2; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;

                case 23: //Portugal
                    if (_ID.Length != 11) return false;
                    for (int i = 2; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;

                case 24: //Romania
                    // Romania: any length from 7 (the earlier minimum) to 12 is accepted, with all
                    // digits after the prefix.
                    if (_ID.Length > 12) return false;
                    for (int i = 2; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;

                case 25: //Sweden
                    if (_ID.Length != 14) return false;
                    for (int i = 2; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;

                case 26: //Slovenia
                    if (_ID.Length != 10) return false;
                    for (int i = 2; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;

                case 27: //Slovakia
                    if (_ID.Length != 12) return false;
                    for (int i = 2; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;

                case 28: //Croatia
                    if (_ID.Length != 13) return false;
                    for (int i = 2; i < _ID.Length; i++)
                        if (!char.IsDigit(_ID[i])) return false;
                    break;

                default: return false; //Error
            } //Switch

            return true;
        }//CheckIDCountry()

        #region xp_readeventlog

        /// <summary>
        /// Filters one raw error-log line for the given session. A line ending in the quoted
        /// terminating string sets search_terminated and returns false. Otherwise the line must
        /// start with "Error: 50000" and contain both "Severity:" and "State:".
        /// </summary>
        public static bool ExtractLogMessage(string raw_message, Int32 SPID, string terminating_search_Str, out string message, out bool search_terminated)
        {
            message = String.Empty;

            search_terminated = raw_message.EndsWith("'" + terminating_search_Str + "'");
            if (search_terminated)
                return false;

            int pos = 0;
            bool found = (raw_message.StartsWith("Error: 50000") && raw_message.Contains("Severity:") && (pos = raw_message.IndexOf("State:")) > -1);
            if (found)
            {
                // Skips nine characters from the start of "State:", that is, the label plus the
                // three characters after it.
                message = raw_message.Substring(pos + 9);

                // Everything after the first '#' must equal SPID as text; with no '#', IndexOf
                // gives -1 and the whole remainder is compared. For example, "!!Err_X#57" with
                // SPID 57 gives raw_spid "57", and removing three characters from the end leaves
                // "!!Err_X".
                string raw_spid = message.Substring(message.IndexOf('#') + 1);
                found = raw_spid == SPID.ToString();
                if (found)
                {
                    message = message.Remove(message.Length - raw_spid.Length - 1);

                    // Only messages starting with "!!!Err_" or "!!Err_" count as found; message
                    // keeps its cut text even when found ends false.
                    found = (message.StartsWith("!!!Err_") || message.StartsWith("!!Err_"));
                }
            }

            return found;
        }

        #endregion




        #region xp_SendTelrelioInvoice
        /// <summary>
        /// A null invoice number is sent as 0, and the same values and arrays go to both CalcHASH
        /// and Validate, so the digest covers exactly what is sent. The service object is disposed
        /// after the single call.
        /// </summary>
        public static string SendTelrelioInvoice(SqlDecimal InvoiceNumber, decimal[] ArtVchNumbers, decimal[] ArtVchValues)
        {
            using (TelrelioService.ServiceRegister ser = new TelrelioService.ServiceRegister())
            {
                decimal pInvoiceNumber = InvoiceNumber.IsNull ? 0 : InvoiceNumber.Value;
                byte[] pHASH = CalcHASH(pInvoiceNumber, ArtVchNumbers, ArtVchValues);

                return ser.Validate(pInvoiceNumber, ArtVchNumbers, ArtVchValues, pHASH);
            }
        }

        /// <summary>
        /// Computes an MD5 digest over the ASCII text of a fixed prefix, the invoice number, every
        /// ArtVchNumbers entry and then every ArtVchValues entry, all written with no separators.
        /// TextWriter.Write(decimal) uses the current culture's number format, so changing the
        /// order, encoding, separators or culture changes the 16-byte result.
        /// </summary>
        private static byte[] CalcHASH(decimal pInvoiceNumber, decimal[] ArtVchNumbers, decimal[] ArtVchValues)
        {
            byte[] result;
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(stream, System.Text.Encoding.ASCII))
                {
                    writer.Write("<HASH_SECRET>");
                    writer.Write(pInvoiceNumber);

                    foreach (decimal ArtVchNumber in ArtVchNumbers)
                        writer.Write(ArtVchNumber);

                    foreach (decimal ArtVchValue in ArtVchValues)
                        writer.Write(ArtVchValue);

                    // Flush pushes the buffered text into the MemoryStream; without it, ToArray
                    // would return an incomplete byte array.
                    writer.Flush();
                    System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();

                    result = md5.ComputeHash(stream.ToArray());
                }
            }
            return result;
        }
        #endregion

    }
}
