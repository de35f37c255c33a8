/*
 * Gathers diagnostic text about an exception and the running process for error reports.
 * GetMessageText drives the full report: it passes the exception and each inner exception to
 * BuildAdvancedInfo, then appends machine details, the current call stack and the loaded assembly
 * versions. BuildAdvancedInfo chooses sections by AdvancedInfoType; with All each section gets a
 * dashed header, otherwise only that one section is returned bare. The class holds no state, so
 * the methods can be called in any order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Reflection;
using System.Text;

using log4net;

namespace Garlario.At.Common
{
	public static class CollectInformations
	{
		/// <summary>
		/// Gets the assembly version.
		/// </summary>
		/// <returns></returns>
		public static Dictionary<string, string> GetAssemblyVersions()
		{
			Dictionary<string, string> versionList = new Dictionary<string, string>();

			// Only assemblies already loaded into the current AppDomain are reported; ones
			// referenced but not yet loaded do not appear.
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly assembly in assemblies)
			{
				if (assembly == null)
				{
					continue;
				}


				AssemblyName assemblyName = assembly.GetName();

				// Keyed by simple name, so when two assemblies with the same name are loaded only
				// the first one from GetAssemblies is kept; the check also stops Add from throwing
				// on the duplicate key.
				if (!versionList.ContainsKey(assemblyName.Name))
					versionList.Add(assemblyName.Name, assemblyName.Version.ToString());
			}
			return versionList;
		}

		/// <summary>
		/// Builds the advanced information of the exception.
		/// </summary>
		/// <param name="ex">The exception.</param>
		/// <returns></returns>
		public static string BuildAdvancedInfo(Exception ex, AdvancedInfoType type)
		{
			StringBuilder messageTextPlus = new StringBuilder();
			// A null exception throws ArgumentException instead of returning empty text;
			// GetMessageText catches it, but direct callers must not pass null.
			if (ex == null)
			{
				throw new ArgumentException("Internal: Null Exception in BuildAdvancedInfo.");
			}

			string message = "";

			// The message is read only for All and Message; for the other types it stays empty and
			// is never written.
			if (type == AdvancedInfoType.All || type == AdvancedInfoType.Message)
			{
				GarlarioException tecEx = ex as GarlarioException;
				if (tecEx != null)
				{
					message = tecEx.Message;
				}
				else
				{
					message = ex.Message;
				}
			}

			// Only the All report gets the title line quoting the message and the underline;
			// single-section types return their section text alone.
			if (type == AdvancedInfoType.All)
			{
				messageTextPlus.AppendFormat("Error Information of \"{0}\"", message);
				messageTextPlus.Append(Environment.NewLine);
				messageTextPlus.Append("=============================================");
				messageTextPlus.Append(Environment.NewLine);
				messageTextPlus.Append(Environment.NewLine);
			}
			if (type == AdvancedInfoType.All || type == AdvancedInfoType.Message)
			{
				if (type == AdvancedInfoType.All)
				{
					messageTextPlus.Append("----------------------------------------");
					messageTextPlus.Append(Environment.NewLine);
					messageTextPlus.Append("Message");
					messageTextPlus.Append(Environment.NewLine);
					messageTextPlus.Append(Environment.NewLine);
				}

				if (!string.IsNullOrEmpty(message))
				{
					messageTextPlus.Append(message);
				}
				if (type == AdvancedInfoType.All)
				{
					messageTextPlus.Append(Environment.NewLine);
					messageTextPlus.Append(Environment.NewLine);
				}
			}
			// This section always ends with one line break, even when both Source and TargetSite
			// are missing; All adds two more.
			if (type == AdvancedInfoType.All || type == AdvancedInfoType.SpecialData)
			{
				if (type == AdvancedInfoType.All)
				{
					messageTextPlus.Append("----------------------------------------");
					messageTextPlus.Append(Environment.NewLine);
					messageTextPlus.Append("Source and TargetSite");
					messageTextPlus.Append(Environment.NewLine);
					messageTextPlus.Append(Environment.NewLine);
				}

				if (!string.IsNullOrEmpty(ex.Source))
				{
					messageTextPlus.AppendFormat("Source: ({0})", ex.Source);
					messageTextPlus.Append(Environment.NewLine);
				}

				if (null != ex.TargetSite)
				{
					messageTextPlus.AppendFormat("Target Site: ({0})", ex.TargetSite.ToString());
					messageTextPlus.Append(Environment.NewLine);
				}

				messageTextPlus.Append(Environment.NewLine);

				if (type == AdvancedInfoType.All)
				{
					messageTextPlus.Append(Environment.NewLine);
					messageTextPlus.Append(Environment.NewLine);
				}
			}
			if (type == AdvancedInfoType.All || type == AdvancedInfoType.Data)
			{
				// Empty for any exception that is not a GarlarioException, and then the whole
				// Advanced Info section, header included, is left out.
				string strMsg = BuildAdvancedInfoProperties(ex);

				if (!string.IsNullOrEmpty(strMsg))
				{
					if (type == AdvancedInfoType.All)
					{
						messageTextPlus.Append("----------------------------------------");
						messageTextPlus.Append(Environment.NewLine);
						messageTextPlus.Append("Advanced Info");
						messageTextPlus.Append(Environment.NewLine);
						messageTextPlus.Append(Environment.NewLine);
					}

					messageTextPlus.Append(strMsg);

					if (type == AdvancedInfoType.All)
					{
						messageTextPlus.Append(Environment.NewLine);
						messageTextPlus.Append(Environment.NewLine);
					}
				}
			}
			if (type == AdvancedInfoType.All || type == AdvancedInfoType.StackTrace)
			{
				// StackTrace is empty for an exception that was created but never thrown, so the
				// section is skipped entirely.
				if (!string.IsNullOrEmpty(ex.StackTrace))
				{
					if (type == AdvancedInfoType.All)
					{
						messageTextPlus.Append("----------------------------------------");
						messageTextPlus.Append(Environment.NewLine);
						messageTextPlus.Append("Stack Trace");
						messageTextPlus.Append(Environment.NewLine);
						messageTextPlus.Append(Environment.NewLine);
					}

					messageTextPlus.Append(ex.StackTrace);

					if (type == AdvancedInfoType.All)
					{
						messageTextPlus.Append(Environment.NewLine);
						messageTextPlus.Append(Environment.NewLine);
					}
				}
			}
			if (type == AdvancedInfoType.All || type == AdvancedInfoType.Versions)
			{
				if (type == AdvancedInfoType.All)
				{
					messageTextPlus.Append("----------------------------------------");
					messageTextPlus.Append(Environment.NewLine);
					messageTextPlus.Append("Versions");
					messageTextPlus.Append(Environment.NewLine);
					messageTextPlus.Append(Environment.NewLine);
				}

				// Passes false so the nested list carries no second header under the one written
				// just above.
				messageTextPlus.Append(BuildVersionsDetails(false));

				if (type == AdvancedInfoType.All)
				{
					messageTextPlus.Append(Environment.NewLine);
					messageTextPlus.Append(Environment.NewLine);
				}
			}

			return messageTextPlus.ToString();
		}

		public static string BuildAdvancedInfoProperties(Exception ex)
		{
			StringBuilder messageTextPlus = new StringBuilder();
			bool isTecEx = false;
			// Data entries are listed only for GarlarioException. For any other exception this
			// method returns an empty string.
			if ((ex as GarlarioException) != null)
				isTecEx = true;

			// Keys must be of exact type string and values must have non-empty text. For a key
			// "AdvancedInformation.UserId" with value 42 the output gains a line break followed by
			// "UserId = 42", so any non-empty result starts with a line break.
			foreach (DictionaryEntry oProp in ex.Data)
			{
				if (oProp.Key != null && oProp.Key.GetType() == typeof(String) && oProp.Value != null && oProp.Value.ToString().Length > 0)
				{
					if (isTecEx)
					{
						if (oProp.Key.ToString().StartsWith("AdvancedInformation."))
						{
							messageTextPlus.Append(Environment.NewLine);
							messageTextPlus.AppendFormat("{0} = {1}", oProp.Key.ToString().Replace("AdvancedInformation.", ""), oProp.Value.ToString());
						}
					}
				}
			}

			return messageTextPlus.ToString();
		}
		/// <summary>
		/// Builds the storage state technical details.
		/// </summary>
		/// <param name="withHeader">if set to <c>true</c> ADV_HEADER and ADV_EXT_HEADER is written.</param>
		/// <returns></returns>
		/// <remarks>Documented by Dev05 in 2009.</remarks>
		public static string BuildTechnicalDetails(bool withHeader)
		{
			StringBuilder messageTextPlus = new StringBuilder();

			if (withHeader)
			{
				messageTextPlus.Append("----------------------------------------");
				messageTextPlus.Append(Environment.NewLine);
				messageTextPlus.Append("Technical Details");
				messageTextPlus.Append(Environment.NewLine);
				messageTextPlus.Append(Environment.NewLine);
			}

			// Each value is read from Environment at the time of the call; WorkingSet is the
			// process's physical memory in bytes.
			messageTextPlus.AppendLine("CurrentDirectory = " + Environment.CurrentDirectory);
			messageTextPlus.AppendLine("MachineName = " + Environment.MachineName);

			messageTextPlus.AppendLine("OSVersion = " + Environment.OSVersion);
			messageTextPlus.AppendLine("ProcessorCount = " + Environment.ProcessorCount);
			messageTextPlus.AppendLine("SystemDirectory = " + Environment.SystemDirectory);

			messageTextPlus.AppendLine("UserDomainName = " + Environment.UserDomainName);
			messageTextPlus.AppendLine("UserInteractive = " + Environment.UserInteractive);
			messageTextPlus.AppendLine("UserName = " + Environment.UserName);
			messageTextPlus.AppendLine("Version = " + Environment.Version);
			messageTextPlus.AppendLine("WorkingSet = " + Environment.WorkingSet);

			ObjectQuery query = new ObjectQuery("select FreeSpace,Size,Name from Win32_LogicalDisk where DriveType=3");
			ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);

			// A WMI failure here is not caught and propagates to the caller, so nothing from this
			// method reaches the report.
			ManagementObjectCollection drives = searcher.Get();
			foreach (ManagementObject drive in drives)
			{
				// Each matching disk adds two lines prefixed with its name; FreeSpace and Size are
				// WMI values in bytes.
				string sName = drive["Name"].ToString();
				messageTextPlus.AppendLine(sName + " FreeSpace =" + drive["FreeSpace"]);
				messageTextPlus.AppendLine(sName + " Size =" + drive["Size"]);
			}

			if (withHeader)
			{
				messageTextPlus.Append(Environment.NewLine);
				messageTextPlus.Append(Environment.NewLine);
			}

			return messageTextPlus.ToString();
		}

		/// <summary>
		/// Builds the call stack.
		/// </summary>
		/// <param name="withHeader">if true writes the ADV_HEADER and ADV_EXT_HEADER</param>
		/// <returns></returns>
		/// <remarks>Documented by Dev05, 2009-10-08</remarks>
		public static string BuildCallStack(bool withHeader)
		{

			StringBuilder messageTextPlus = new StringBuilder();

			// A new StackTrace captures the current thread at this point, not the exception's
			// stack, so it starts at this method and its callers such as GetMessageText.
			StackTrace st = new StackTrace();
			if (st != null)
			{
				if (withHeader)
				{
					messageTextPlus.Append("----------------------------------------");
					messageTextPlus.Append(Environment.NewLine);
					messageTextPlus.Append("Call Stack");
					messageTextPlus.Append(Environment.NewLine);
					messageTextPlus.Append(Environment.NewLine);
				}

				messageTextPlus.Append(st.ToString());

				if (withHeader)
				{
					messageTextPlus.Append(Environment.NewLine);
					messageTextPlus.Append(Environment.NewLine);
				}
			}

			return messageTextPlus.ToString();
		}

		public static string BuildVersionsDetails(bool withHeader)
		{
			StringBuilder messageTextPlus = new StringBuilder();

			if (withHeader)
			{
				messageTextPlus.Append("----------------------------------------");
				messageTextPlus.Append(Environment.NewLine);
				messageTextPlus.Append("Versions");
				messageTextPlus.Append(Environment.NewLine);
				messageTextPlus.Append(Environment.NewLine);
			}

			Dictionary<string, string> v = GetAssemblyVersions();
			foreach (KeyValuePair<string, string> entry in v)
			{
				string sToShow = string.Format("{0}\t - \t{1}", entry.Key, entry.Value);
				messageTextPlus.AppendLine(sToShow);
			}

			if (withHeader)
			{
				messageTextPlus.Append(Environment.NewLine);
				messageTextPlus.Append(Environment.NewLine);
			}

			return messageTextPlus.ToString();
		}

		/// <summary>
		/// Tries to get the message of the exception with additional information.
		/// </summary>
		/// <param name="ex">The exception.</param>
		/// <returns>New detail message.</returns>
		/// <remarks>Documented by Dev05, 2008-06-13</remarks>
		public static string GetMessageText(Exception ex)
		{
			StringBuilder messageTextPlus = new StringBuilder();

			Exception currentException = ex;

			// Walks from the outermost exception inward, so the thrown exception comes first and
			// the root cause last; each one gets a full All report including its own versions
			// section.
			while (currentException != null)
			{
				try
				{
					// A failure while describing one exception is swallowed so the remaining inner
					// exceptions are still reported.
					messageTextPlus.Append(BuildAdvancedInfo(currentException, AdvancedInfoType.All));
				}
				catch (Exception)
				{
					//take everything you can get
				}

				currentException = currentException.InnerException;
			}

			// The three calls share one try: if BuildTechnicalDetails throws, for example on a WMI
			// error, the call stack and versions are skipped too, while text appended earlier
			// stays in the result.
			try
			{
				messageTextPlus.Append(BuildTechnicalDetails(true));
				messageTextPlus.Append(BuildCallStack(true));
				messageTextPlus.Append(BuildVersionsDetails(true));
			}
			catch
			{
			}

			return messageTextPlus.ToString();
		}
	}
}
