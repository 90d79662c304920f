/*
 * Runs as a Subversion post-commit hook that reads a service URL and log directory from the
 * registry and an INI file, then parses the hook arguments. It looks up the committed revision's
 * author, time, message and changed paths, wraps them in an XML document, and posts that XML as
 * one event over SOAP. Only then does it append a one-line summary to a local log file.
 * ReadConfiguration must run first, because SaveToEds and the log write both use the static fields
 * it sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Microsoft.Win32;
using SharpSvn;
using System.IO;
using System.ServiceModel;
using IniParser;
using Melnotro.Svn.DxpAppServer;

namespace Melnotro.Svn.Hooks
{
    class SvnLogInfo
    {
        public long Revision { get; set; }
        public string Author { get; set; }
        public DateTime Time { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// A List&lt;string&gt; that converts implicitly to the generated _StringList, so it can be
    /// passed straight to the proxy's PostEventsInternal.
    /// </summary>
    class StringList : List<string>
    {
        /// <summary>
        /// Copies the items into a new _StringList, so changes made to this list after conversion
        /// do not reach the converted one.
        /// </summary>
        public static implicit operator _StringList(StringList sList)
        {
            _StringList serverStrings = new _StringList();

            serverStrings.AddRange(sList);

            return serverStrings;
        }

        public StringList(List<string> sList)
        {
            this.AddRange(sList);
        }

        public StringList()
        { }
    }

    class Program
    {
        const string melnotroDxpKey = @"SOLIDWORKS\SOLIDWORKS PCB Services";
        const string melnotroDxpPathKey = "InstallPath";
        const string melnotroDxpDataPathKey = "DataBasePath";
        const string iniFileName = "LocalVault.ini";
        const string logsDir = "logs";
        const string svnLogsDir = "svn";
        const string serviceSectionName = "Services";
        const string edsUrlKey = "EDSServiceURL";
        const string edsChannelName = "svn";
        const string invalidConfFileErr = "Invalid configuration file format";

        static string edsUrl;
        static string logFile;

        private static void configSvnClient(SvnClientContext client)
        {
            // SharpSvn configuration comes from a private folder under the temp path, which is
            // created first so that LoadConfiguration always gets an existing directory.
            string tmpDir = Path.Combine(Path.GetTempPath(), "sharpsvn");

            if (!Directory.Exists(tmpDir))
            {
                Directory.CreateDirectory(tmpDir);
            }

            client.LoadConfiguration(tmpDir, true);
        }

        static void Main(string[] args)
        {
            ReadConfiguration();

            SvnHookArguments ha;

            // Any arguments that do not parse as a post-commit invocation end the process with
            // exit code 1, before anything is sent or logged.
            if (!SvnHookArguments.ParseHookArguments(args, SvnHookType.PostCommit, false, out ha))
            {
                Console.Error.WriteLine("Don`t run this programm directly!");
                Environment.Exit(1);
            }

            using (SvnLookClient client = new SvnLookClient())
            {
                configSvnClient(client);

                SvnChangeInfoEventArgs e;

                // LookOrigin comes from the hook arguments, so this reads the revision that was
                // just committed, including its changed paths.
                client.GetChangeInfo(ha.LookOrigin, out e);

                string repName = Path.GetFileName(ha.RepositoryPath);

                // ToString uses the current culture's format, so the Date element's text depends
                // on the machine running the hook.
                string changeDate = e.Time.ToString();

                XmlDocument result = GetResultXml(repName, e.Author, changeDate, e.LogMessage,
                    e.ChangedPaths.Select(m => m.Path).ToList()
                );

                SaveToEds(result.OuterXml);

                // This line is built only after SaveToEds returns, so a failed post throws out of
                // Main and leaves no log entry.
                string logMessage = "Repository: " + Path.GetFileName(ha.RepositoryPath) +
                                "; Author: " + e.Author +
                                "; Time: " + e.Time +
                                "; Comment: " + e.LogMessage + "\n";

                File.AppendAllText(logFile, logMessage);
            }
        }

        private static void ReadConfiguration()
        {
            string confFile;
            // Reads the 32-bit registry view under HKLM. If the subkey is absent, OpenSubKey
            // returns null and the next GetValue call throws.
            using (RegistryKey regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"Software\" + melnotroDxpKey))
            {
                string melnotroDxpHome = (string)regKey.GetValue(melnotroDxpPathKey);
                // The separator is appended by hand; for example, an install path of C:\Svc gives
                // C:\Svc\LocalVault.ini.
                confFile = melnotroDxpHome + Path.DirectorySeparatorChar + iniFileName;

                string dataDir = (string)regKey.GetValue(melnotroDxpDataPathKey);
                string logDir = dataDir + Path.DirectorySeparatorChar + logsDir + Path.DirectorySeparatorChar + svnLogsDir;

                if (!Directory.Exists(logDir))
                {
                    Directory.CreateDirectory(logDir);
                }

                logFile = logDir + Path.DirectorySeparatorChar + "post-commit.log";
            }


            FileIniDataParser parser = new FileIniDataParser();
            IniParser.Model.IniData data = parser.LoadFile(confFile);


            // Both a missing Services section and an empty EDSServiceURL raise the same generic
            // exception.
            if (!data.Sections.ContainsSection(serviceSectionName))
            {
                throw new Exception(invalidConfFileErr);
            }

            edsUrl = data.Sections[serviceSectionName][edsUrlKey];

            if (string.IsNullOrEmpty(edsUrl))
            {
                throw new Exception(invalidConfFileErr);
            }

        }

        private static void SaveToEds(string text)
        {
            EndpointAddress endpoint = new EndpointAddress(edsUrl);
            BasicHttpBinding binding = new BasicHttpBinding();
            // Equals 2^30 bytes (1 GiB), the largest reply this binding will accept.
            binding.MaxReceivedMessageSize = 1073741824;

            EDSPortClient client = new EDSPortClient(binding, endpoint);

            StringList events = new StringList();

            events.Add(text);

            try
            {
                // The whole commit XML travels as a single event on the "svn" channel. Close runs
                // only on success.
                client.PostEventsInternal(edsChannelName, events, 10);
                client.Close();
            }
            catch
            {
                // Abort drops the channel without a graceful close, and the bare throw rethrows
                // the original exception with its stack trace intact.
                client.Abort();
                throw;
            }
        }

        /// <summary>
        /// Builds a log root holding RepositoryName, Author, Date and Comment, followed by a Files
        /// element with one File child per path. An empty path list yields an empty Files element.
        /// Text nodes are escaped when the document is serialized through OuterXml.
        /// </summary>
        private static XmlDocument GetResultXml(string repositoryName, string author, string date, string comment, IEnumerable<string> files)
        {

            XmlDocument result = new XmlDocument();

            result.AppendChild(result.CreateXmlDeclaration("1.0", "UTF-8", null));

            XmlNode log = result.CreateElement("log");
            result.AppendChild(log);

            XmlNode repNameNode = result.CreateElement("RepositoryName");
            repNameNode.AppendChild(result.CreateTextNode(repositoryName));
            log.AppendChild(repNameNode);

            XmlNode authorNode = result.CreateElement("Author");
            authorNode.AppendChild(result.CreateTextNode(author));
            log.AppendChild(authorNode);

            XmlNode dateNode = result.CreateElement("Date");
            dateNode.AppendChild(result.CreateTextNode(date));
            log.AppendChild(dateNode);

            XmlNode commentNode = result.CreateElement("Comment");
            commentNode.AppendChild(result.CreateTextNode(comment));
            log.AppendChild(commentNode);

            XmlNode filesNode = result.CreateElement("Files");

            foreach (string fileName in files)
            {
                XmlNode file = result.CreateElement("File");
                file.AppendChild(result.CreateTextNode(fileName));
                filesNode.AppendChild(file);
            }

            log.AppendChild(filesNode);

            return result;
        }
    }
}
