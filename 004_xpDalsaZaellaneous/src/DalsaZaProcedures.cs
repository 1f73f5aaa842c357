/*
 * Exposes SQL Server CLR procedures and functions that hash a fixed set of document fields with
 * MD5 into four integers, write a sum in words, check tax and BULSTAT numbers, collect a session's
 * recent error entries from the Application event log, send mail, submit invoice vouchers to a web
 * service and decode a password. Most methods convert SQL arguments and delegate the real work to
 * DalsaZaCommons. Procedures that catch exceptions return 1 on failure and 0 otherwise, except the
 * mail procedure, which always returns 0 and reports through its output text. The mail procedure
 * needs the caller to create and fill the temp table #SMTPParams in the same session before
 * calling it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;
using System.Diagnostics;
using System.Text;
using System.Net.Mime;
using System.Net.Security;
using System.Net;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using xp_DalsaZaellaneous.TelrelioService;
using System.Web.Services;
using System.Collections.Generic;
using System.Web.Services.Protocols;


namespace xp_DalsaZaellaneous
{
	public class DalsaZaProcedures
	{
		/// <summary>
		/// The sixteen values are concatenated in this exact order with no separator, so reordering
		/// or adding a parameter changes all four hashes for the same data.
		/// </summary>
		[Microsoft.SqlServer.Server.SqlProcedure]
		public static int xp_CalcHashForStoredProc_ADO_Var(SqlString Account, SqlDecimal AnElValue1, SqlDecimal AnElValue2,
			SqlDecimal AnElValue3, SqlDecimal AnElValue4, SqlDecimal AnElValue5, SqlDecimal AnElValue6, SqlDecimal AnElValue7,
			SqlDecimal DocNumber, SqlDateTime DocDate, SqlDateTime AccDate, SqlDateTime FreeDate, SqlDouble Digit1, SqlDouble Digit2,
			SqlDouble Digit3, SqlString TextSign, out int HASH1, out int HASH2, out int HASH3, out int HASH4)
		{
			int resval = 0;
			// Outputs are zeroed before the try so a failure leaves the caller with four zeros and
			// a return code of 1.
			HASH1 = HASH2 = HASH3 = HASH4 = 0;
			try
			{
				StringBuilder sb = new StringBuilder(DalsaZaCommons.ParamToStr(Account));
				sb.Append(DalsaZaCommons.ParamToStr(AnElValue1));
				sb.Append(DalsaZaCommons.ParamToStr(AnElValue2));
				sb.Append(DalsaZaCommons.ParamToStr(AnElValue3));
				sb.Append(DalsaZaCommons.ParamToStr(AnElValue4));
				sb.Append(DalsaZaCommons.ParamToStr(AnElValue5));
				sb.Append(DalsaZaCommons.ParamToStr(AnElValue6));
				sb.Append(DalsaZaCommons.ParamToStr(AnElValue7));
				sb.Append(DalsaZaCommons.ParamToStr(DocNumber));
				sb.Append(DalsaZaCommons.ParamToStr(DocDate));
				sb.Append(DalsaZaCommons.ParamToStr(AccDate));
				sb.Append(DalsaZaCommons.ParamToStr(FreeDate));
				sb.Append(DalsaZaCommons.ParamToStr(Digit1));
				sb.Append(DalsaZaCommons.ParamToStr(Digit2));
				sb.Append(DalsaZaCommons.ParamToStr(Digit3));
				sb.Append(DalsaZaCommons.ParamToStr(TextSign));

				// Encoding.Default is the server's ANSI code page, so non-ASCII text hashes
				// differently on servers with different code pages.
				byte[] instr = Encoding.Default.GetBytes(sb.ToString());
				MD5 md5 = new MD5CryptoServiceProvider();
				byte[] hashbuff = md5.ComputeHash(instr);
				// Each of the four outputs is taken from the 16-byte digest by GetInt with index 1
				// to 4.
				HASH1 = DalsaZaCommons.GetInt(hashbuff, 1);
				HASH2 = DalsaZaCommons.GetInt(hashbuff, 2);
				HASH3 = DalsaZaCommons.GetInt(hashbuff, 3);
				HASH4 = DalsaZaCommons.GetInt(hashbuff, 4);
			}
			catch (Exception)
			{
				resval = 1;
			}
			return resval;
		}

		/// <summary>
		/// Returns 1 only when Slovom throws, in which case InWords stays empty; the sum is
		/// narrowed to double before conversion.
		/// </summary>
		[Microsoft.SqlServer.Server.SqlFunction(DataAccess = DataAccessKind.Read, IsDeterministic=true)]
		public static int xp_slovom(int Language, Object Suma, string CurrencyCode, out string InWords)
		{
			int resval = 0;
			InWords = String.Empty;

			double SumaDouble = 0;

			// Only money, float, decimal, int and bigint sums are converted; any other SQL type is
			// written in words as zero.
			if (Suma is SqlMoney) SumaDouble = ((SqlMoney)Suma).ToDouble();
			else if (Suma is SqlDouble) SumaDouble = ((SqlDouble)Suma).Value;
			else if (Suma is SqlDecimal) SumaDouble = ((SqlDecimal)Suma).ToDouble();
			else if (Suma is SqlInt32) SumaDouble = ((SqlInt32)Suma).Value;
			else if (Suma is SqlInt64) SumaDouble = ((SqlInt64)Suma).Value;
			else SumaDouble = 0;

			try
			{
				InWords = DalsaZaCommons.Slovom(Language, SumaDouble, CurrencyCode);
			}
			catch (Exception)
			{
				resval = 1;
			}

			return resval;
		}

		/// <summary>
		/// Same conversion as xp_slovom but without a try, so an exception from Slovom reaches SQL
		/// as an error; for example, an int Suma of 125 is passed on as 125.0.
		/// </summary>
		[Microsoft.SqlServer.Server.SqlFunction(DataAccess = DataAccessKind.Read, IsDeterministic=true)]
		public static string fn_slovom(int Language, Object Suma, string CurrencyCode)
		{
			double SumaDouble = 0;
			if (Suma is SqlMoney) SumaDouble = ((SqlMoney)Suma).ToDouble();
			else if (Suma is SqlDouble) SumaDouble = ((SqlDouble)Suma).Value;
			else if (Suma is SqlDecimal) SumaDouble = ((SqlDecimal)Suma).ToDouble();
			else if (Suma is SqlInt32) SumaDouble = ((SqlInt32)Suma).Value;
			else if (Suma is SqlInt64) SumaDouble = ((SqlInt64)Suma).Value;
			else SumaDouble = 0;
			return DalsaZaCommons.Slovom(Language, SumaDouble, CurrencyCode);
		}

		[Microsoft.SqlServer.Server.SqlFunction]
		public static bool xp_EUMember(string TaxNumber)
		{
			return DalsaZaCommons.EUMember(TaxNumber);
		}

		/// <summary>
		/// A null or empty number yields false with code 0, while a partner that is not VAT
		/// registered yields true without any check of the number.
		/// </summary>
		[Microsoft.SqlServer.Server.SqlProcedure]
		public static int xp_CheckTaxNumber(string TaxNumber, bool VATRegistered, bool IsForeignPartner,
			bool IsPhysicalPerson, out bool TaxNumberIsCorrect)
		{
			int resval = 0;
			TaxNumberIsCorrect = false;

			if (String.IsNullOrEmpty(TaxNumber))
			{
				TaxNumberIsCorrect = false;
				return 0; // zero code = regular exit from SP
			}

			try
			{
				if (VATRegistered) TaxNumberIsCorrect = DalsaZaCommons.CheckTaxNumber(TaxNumber, IsForeignPartner, IsPhysicalPerson);
				else TaxNumberIsCorrect = true;
			}
			catch (Exception)
			{
				resval = 1;
			}

			return resval;
		}

		/// <summary>
		/// Same contract as xp_CheckTaxNumber except that every non-empty value is checked, since
		/// there is no VAT flag.
		/// </summary>
		[Microsoft.SqlServer.Server.SqlProcedure]
		public static int xp_CheckBulstat(string Bulstat, bool IsForeignPartner, bool IsPhysicalPerson, out bool BulstatIsCorrect)
		{
			int resval = 0;
			BulstatIsCorrect = false;

			if (String.IsNullOrEmpty(Bulstat))
			{
				BulstatIsCorrect = false;
				return 0; // zero code = regular exit from SP
			}

			try
			{
				BulstatIsCorrect = DalsaZaCommons.CheckBULSTAT(Bulstat, IsForeignPartner, IsPhysicalPerson);
			}
			catch (Exception)
			{
				resval = 1;
			}

			return resval;
		}

		/// <summary>
		/// Scans at most the 20 newest Application log entries, newest first, and joins the Error
		/// entries that ExtractLogMessage accepts for this SPID, one per line.
		/// </summary>
		[Microsoft.SqlServer.Server.SqlProcedure]
		public static int xp_readeventlog(int SPID, out string MessagesLogged)
		{
			int resval = 0;
			MessagesLogged = String.Empty;
			EventLog log = null;

			try
			{
				log = new EventLog("Application");
				log.Source = "MSSQL$SQL2005";

				EventLogEntryCollection entries = log.Entries;
				int LogEntriesCount = entries.Count;
				int EntriesCounter = 0;
				string LogMessage;

				// The message manually generated from SQL
				string SQLMessage = "#" + SPID.ToString() + "_end";
				StringBuilder sb = new StringBuilder(String.Empty);
				bool Ended = false;

				// The second condition stops at the oldest entry when the log is short; with 5
				// entries the indexes visited are 4, 3, 2, 1, 0.
				while (EntriesCounter < 20 && ((LogEntriesCount - EntriesCounter - 1) >= 0))
				{
					EventLogEntry entr = entries[LogEntriesCount - EntriesCounter - 1];

					if (entr.Source == "MSSQL$SQL2005")
					{
						if (DalsaZaCommons.ExtractLogMessage(entr.Message, SPID, SQLMessage, out LogMessage, out Ended))
						{
							if (entr.EntryType == EventLogEntryType.Error) sb.Append(LogMessage + "\r\n");
						}
					}

					// Ended is set only by ExtractLogMessage, and once true the scan stops before
					// reading older entries.
					if (Ended) break;

					EntriesCounter += 1;
				}

				MessagesLogged = sb.ToString();

				//Signal SQL Server that the last generated messages were received by .NET procedure
				log.WriteEntry(SQLMessage, EventLogEntryType.Information, 17063, (short)2);
			}
			catch (Exception)
			{
				resval = 1;
			}
			finally
			{
				if (log != null) log.Dispose();
			}

			return resval;
		}

		/// <summary>
		/// Always returns 0; ErrMessage is SQL NULL after a successful send, otherwise a trail of
		/// step labels followed by the reason.
		/// </summary>
		[Microsoft.SqlServer.Server.SqlProcedure]
		public static int xp_TonSendMail(SqlString Subject, SqlString Body,
		SqlString ReceiverMailAddress, SqlString CCMailAddresses, out SqlString ErrMessage)
		{
			ErrMessage = "step 1";
			MailMessage msg = null;
			SmtpClient smtpclient = null;
			try
			{
				// Email parameters are read from session table: #SMTPParams
				SqlConnection conn = new SqlConnection("context connection=true");
				string SMTPHost;
				int SMTPPort;
				string SMTPUser;
				string SMTPPassword;
				string SenderEmail;
				try
				{
					ErrMessage += "; step 2";

					// The IF guard returns no result set when #SMTPParams does not exist, which
					// shows up as zero tables in the DataSet.
					string query =
						  @"IF OBJECT_ID('tempdb..#SMTPParams') IS NOT NULL
                SELECT SMTPHost, SMTPPort, SMTPUser, SMTPPassword, SenderEmail
                FROM #SMTPParams";

					SqlDataAdapter da = new SqlDataAdapter(query, conn);
					DataSet ds = new DataSet();

					conn.Open();

					ErrMessage += "; step 3";

					da.Fill(ds);

					ErrMessage += "; step 3.1";

					if (ds.Tables.Count == 0)
					{
						ErrMessage += "#SMTPParams is not created!";
						return 0;
					}

					DataTable dt = ds.Tables[0];

					ErrMessage += "; step 4";

					if (dt.Rows.Count == 0)
					{
						ErrMessage += "#SMTPParams is empty!";
						return 0;
					}

					// Only the first row of #SMTPParams is used.
					DataRow dr = dt.Rows[0];

					ErrMessage += "; step 5";

					SMTPHost = (string)dr["SMTPHost"];
					// The cast requires SMTPPort to be a non-null int column.
					SMTPPort = (int)dr["SMTPPort"];
					SMTPUser = Convert.ToString(dr["SMTPUser"]);
					SMTPPassword = Convert.ToString(dr["SMTPPassword"]);
					SenderEmail = (string)dr["SenderEmail"];

					ErrMessage += "; step 6";
				}
				finally
				{
					// The connection is released before sending, so the settings live on only in
					// the local variables.
					if (conn != null) conn.Dispose();
				}

				if (Subject.IsNull)
				{
					ErrMessage += "\"Subject\" parameter is empty!";
					return 0;
				}

				if (Body.IsNull)
				{
					ErrMessage += "\"Body\" parameter is empty!";
					return 0;
				}

				if (ReceiverMailAddress.IsNull)
				{
					ErrMessage += "\"ReceiverMailAddress\" parameter is empty!";
					return 0;
				}

				// The pattern is not anchored, so any text containing an address-like part passes;
				// a malformed value can still make the MailAddress constructor throw, which the
				// outer catch reports.
				string pattern = @"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
				Regex rx = new Regex(pattern);

				if (!(rx.IsMatch(ReceiverMailAddress.Value)))
				{
					ErrMessage += String.Format(
						"\"ReceiverMailAddress\" - email \"{0}\" is not valid!", ReceiverMailAddress.Value);
					return 0;
				}

				//CHECK SMTPHost
				if (String.IsNullOrEmpty(SMTPHost))
				{
					ErrMessage += "SMTPHost is empty!";
					return 0;
				}

				//CHECK SenderEmail
				if (String.IsNullOrEmpty(SenderEmail))
				{
					ErrMessage += "SenderEmail is empty!";
					return 0;
				}

				if (!(rx.IsMatch(SenderEmail)))
				{
					ErrMessage += String.Format(
						"\"SenderEmail\" - email \"{0}\" is not valid!", SenderEmail);
					return 0;
				}

				// Message creation
				msg = new MailMessage();
				msg.From = new MailAddress(SenderEmail);
				msg.To.Add(new MailAddress((string)ReceiverMailAddress));

				if (!(CCMailAddresses.IsNull))
				{
					string[] MailAddresses = ((string)CCMailAddresses).Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);

					foreach (string CCAddress in MailAddresses)
					{
						msg.CC.Add(new MailAddress(CCAddress));
						ErrMessage += "; CCMailAddresses " + CCAddress;
					}
				}
				else ErrMessage += "; CCMailAddresses is empty";

				msg.Subject = (string)Subject;
				msg.Body = (string)Body;
				msg.IsBodyHtml = true;

				ErrMessage += "; step 7";

				// Email sending
				smtpclient = new SmtpClient();
				smtpclient.Host = SMTPHost;
				smtpclient.Port = SMTPPort;

				try
				{
					ErrMessage += "; step 8";

					smtpclient.Send(msg);

					ErrMessage = SqlString.Null;
				}
				catch (Exception)
				{
					ErrMessage += "; step 10";

					if (String.IsNullOrEmpty(SMTPUser))
					{
						ErrMessage += "SMTPUser is empty!";
						return 0;
					}

					if (String.IsNullOrEmpty(SMTPPassword))
					{
						ErrMessage += "SMTPPassword is empty!";
						return 0;
					}
					// EMAIL SENDING WITH AUTHENIFICATION
					smtpclient.Credentials = new NetworkCredential(SMTPUser, SMTPPassword);
					// A failure of this second send falls through to the outer catch.
					smtpclient.Send(msg);

					ErrMessage = SqlString.Null;
				}

				return 0;
			}
			catch (Exception ex)
			{
				// The exception text is put in front of the step trail so the last step reached
				// shows where it failed.
				ErrMessage = ex.Message + "; " + ErrMessage;

				return 0;
			}
			finally
			{
				if (msg != null) msg.Dispose();
				if (smtpclient != null) smtpclient.Dispose();
			}
		}

		/// <summary>
		/// Returns 0 only when the service call yields an empty string; a parse failure or any
		/// non-empty reply or exception text returns 1 with that text in res.
		/// </summary>
		[Microsoft.SqlServer.Server.SqlProcedure]
		public static int xp_SendTelrelioInvoice(SqlDecimal InvoiceNumber, string ArtVchNumbers, string ArtVchValues, out string res)
		{
			res = string.Empty;

			// Parse vaucher numbers
			List<decimal> vchnumbers = new List<decimal>();
			// Numbers and values are parsed separately; an entry that fails to parse ends the call
			// with 1 and names it in res, so the two arrays can differ in length but not shift.
			string[] vchnums = ArtVchNumbers.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);

			decimal val;

			foreach (string vchnumber in vchnums)
			{
				if (Decimal.TryParse(vchnumber, out val)) vchnumbers.Add(val);
				else { res = "Invalid voucher number: " + vchnumber; return 1; }
			}


			// Parse Vaucher Values
			List<decimal> vchvalues = new List<decimal>();
			string[] vchvals = ArtVchValues.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);

			foreach (string vchvalue in vchvals)
			{
				if (Decimal.TryParse(vchvalue, out val)) vchvalues.Add(val);
				else { res = "Invalid voucher value: " + vchvalue; return 1; }
			}


			// Send request to Service
			try
			{
                // Exceptions from the service call become the result text instead of SQL errors.
                res = DalsaZaCommons.SendTelrelioInvoice(InvoiceNumber, vchnumbers.ToArray(), vchvalues.ToArray());
			}
			catch (Exception ex)
			{
				res = ex.Message;
			}

            if (String.IsNullOrEmpty(res)) return 0;
            else return 1;
		}

		/// <summary>
		/// A non-empty result from Decode is trimmed, while a null or empty one is returned
		/// unchanged.
		/// </summary>
		[Microsoft.SqlServer.Server.SqlFunction(DataAccess = DataAccessKind.None, IsDeterministic=true)]
		public static string fn_DecodePass(string ShortName, string EncodedPass)
		{
			string resPass = new DecodeUserPass().Decode(ShortName, EncodedPass);

			if (!String.IsNullOrEmpty(resPass)) resPass = resPass.Trim();

			return resPass;
		}
	}
}
