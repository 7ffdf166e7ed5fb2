/*
 * Checks a web server for a newer release and can download every file the server lists into a Temp
 * folder beside the configuration file. GetLatestVersion reads a short version reply, and
 * IsThisNewer compares it with the built-in 1.0. StartAsynchronousDownload empties the folder,
 * reads an XML file list into a queue of name and subfolder pairs, and starts the first download.
 * DownloadFileCompleted then takes the finished entry off the queue and starts the next one with a
 * new WebClient, until the queue is empty or a file fails. Either ending raises DownloadFinished,
 * and Error then tells which ending it was.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Cache;
using System.IO;
using System.ComponentModel;
using System.Xml;
using System.Globalization;
using Selnodex.Properties;

using SpordiaConfiguration;


namespace Selnodex
{
    public sealed class BraraVior : IDisposable
    {

        /// <summary>
        /// Raised once when a run ends, whether every file arrived or one failed;
        /// StopAsynchronousDownload detaches the handler first, so a stopped run does not raise it.
        /// </summary>
        public event EventHandler DownloadFinished;

        public BraraVior()
        {
            // IsThisNewer compares against this built-in 1.0.
            myMainVersion = 1;
            mySubVersion = 0;

            SpordiaConfigurationManager config_manager = SpordiaConfigurationManager.Instance;
            myDownloadTempDirectory = Path.Combine(config_manager.ConfigFileDirectory, "Temp");
            // Removes any folder left by an earlier run so that old files never mix with a new
            // download.
            Clean();

            myFiles = new List<SpordiaTwoStrings>();
        }


        /// <summary>
        /// Returns true only when the reply starts with the expected 17-character prefix and parses
        /// to a main version of 1-9 and a sub version of 0-99. A parse failure or network failure
        /// returns false with both outs at -1. A matching prefix whose values fail the range check
        /// returns false but keeps the parsed values.
        /// </summary>
        public static bool GetLatestVersion(out int main_version, out int sub_version)
        {
            main_version = -1;
            sub_version = -1;

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://updates.example/update/");
                request.MaximumAutomaticRedirections = 1;
                request.MaximumResponseHeadersLength = 4;
                request.Credentials = CredentialCache.DefaultCredentials;
                string version_string;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    Stream receiveStream = response.GetResponseStream();
                    StreamReader readStream = new StreamReader(receiveStream);
                    // Reads only 21 characters: the prefix, one main digit, a separator that is
                    // not checked, and two sub digits. For example, the prefix followed by 2.05
                    // gives main 2 and sub 5.
                    char[] buffer = new char[21];
                    readStream.Read(buffer, 0, 21);
                    version_string = new string(buffer);
                    response.Close();
                    readStream.Close();
                }

                if (version_string.StartsWith("eSporDia version ", StringComparison.Ordinal))
                {
                    main_version = Convert.ToInt32(version_string.Substring(17, 1), CultureInfo.InvariantCulture);
                    sub_version = Convert.ToInt32(version_string.Substring(19, 2), CultureInfo.InvariantCulture);
                    if (main_version > 0 && main_version < 10 && sub_version >= 0 && sub_version < 100)
                        return true;
                }
            }
            catch (System.Exception)
            {
                main_version = -1;
                sub_version = -1;
                return false;
            }
            return false;
        }


        /// <summary>
        /// Compares the main versions first and looks at the sub version only on a tie. Against
        /// 1.0, both 1.01 and 2.0 count as newer, while 1.0 and 0.99 do not.
        /// </summary>
        public bool IsThisNewer(int main_version, int sub_version)
        {
            if (main_version > myMainVersion)
                return true;
            if (main_version < myMainVersion)
                return false;

            if (sub_version > mySubVersion)
                return true;
            return false;
        }


        /// <summary>
        /// Returns false if the folder cannot be rebuilt, the list cannot be fetched or parsed, an
        /// entry lacks Subdir or Name, or any entry resolves outside Temp. It also returns false
        /// when there are no File entries, because reading myFiles[0] then throws into the catch.
        /// True means only that the first download has started.
        /// </summary>
        public bool StartAsynchronousDownload()
        {
            try
            {
                // Starting from an empty folder means every file found there afterwards came from
                // this run.
                if (Directory.Exists(myDownloadTempDirectory))
                    Directory.Delete(myDownloadTempDirectory, true);
                Directory.CreateDirectory(myDownloadTempDirectory);

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://updates.example/update/file_list.xml");
                request.MaximumAutomaticRedirections = 1;
                request.MaximumResponseHeadersLength = 4;
                request.Credentials = CredentialCache.DefaultCredentials;

                XmlDocument document = new XmlDocument();
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream receiveStream = response.GetResponseStream())
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.ConformanceLevel = ConformanceLevel.Fragment;
                    settings.IgnoreWhitespace = true;
                    settings.IgnoreComments = true;
                    using (XmlReader reader = XmlReader.Create(receiveStream, settings))
                    {
                        reader.Read();

                        document.Load(reader);
                        reader.Close();
                    }
                    response.Close();
                    receiveStream.Close();
                }

                // Uses only the direct File children of the first FileList element and skips any
                // other children.
                XmlNode file_list = document.GetElementsByTagName("FileList")[0];
                XmlNodeList list_of_nodes = file_list.ChildNodes;
                myFiles.Clear();
                foreach (XmlNode node in list_of_nodes)
                    if (node.Name == "File")
                    {
                        string subdir = node.Attributes["Subdir"].Value;
                        string name = node.Attributes["Name"].Value;
                        // Both the full target and its subfolder must resolve inside Temp, so a
                        // name using .. or a rooted path rejects the whole list. The subfolder
                        // check is skipped when Subdir is empty, because Temp itself would fail
                        // the trailing-separator test.
                        if (!IsInsideTempDirectory(Path.Combine(myDownloadTempDirectory, subdir, name)) ||
                            (!string.IsNullOrEmpty(subdir) && !IsInsideTempDirectory(Path.Combine(myDownloadTempDirectory, subdir))))
                        {
                            myFiles.Clear();
                            return false;
                        }

                        myFiles.Add(new SpordiaTwoStrings(name, subdir));

                        // Each download writes to a path under its subfolder, so the subfolder is
                        // created before any transfer starts.
                        if (!string.IsNullOrEmpty(node.Attributes["Subdir"].Value))
                            Directory.CreateDirectory(Path.Combine(myDownloadTempDirectory, node.Attributes["Subdir"].Value));
                    }

                myWebClient = new WebClient();
                // Reload skips any cached copy, so every file is fetched again from the server.
                RequestCachePolicy noCachePolicy = new RequestCachePolicy(RequestCacheLevel.Reload);
                myWebClient.CachePolicy = noCachePolicy;
                myDownloadRunning = true;
                myError = false;


                myWebClient.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadFileCompleted);
                // Only the head of the queue is requested here; each later file is started from
                // DownloadFileCompleted, so the files arrive one after another.
                myWebClient.DownloadFileAsync(
                    new Uri("http://updates.example/update/" + myFiles[0].RelativePath),
                    Path.Combine(myDownloadTempDirectory, myFiles[0].Subdir, myFiles[0].Name));
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// On an error, marks the run failed, deletes the whole Temp folder and reports. On
        /// success, drops the head of myFiles and either starts the next file or, when the queue is
        /// empty, reports success.
        /// </summary>
        private void DownloadFileCompleted( object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // Each WebClient serves exactly one file, so its handler is detached and the client
            // disposed before the next step.
            myWebClient.DownloadFileCompleted -= new AsyncCompletedEventHandler(DownloadFileCompleted);

            myWebClient.Dispose();
            myWebClient = null;

            if (e.Error != null)
            {
                myError = true;
                myDownloadRunning = false;
                Clean();

                if (DownloadFinished != null)
                    DownloadFinished(this, new System.EventArgs());
                return;
            }

            // The file that just finished is always at index 0, so removing it makes the next
            // pending file the head.
            myFiles.RemoveAt(0);
            if (myFiles.Count > 0)
            {
                myWebClient = new WebClient();
                RequestCachePolicy noCachePolicy = new RequestCachePolicy(RequestCacheLevel.Reload);
                myWebClient.CachePolicy = noCachePolicy;

                myWebClient.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadFileCompleted);
                myWebClient.DownloadFileAsync(
                    new Uri("http://updates.example/update/" + myFiles[0].RelativePath ),
                    Path.Combine(myDownloadTempDirectory, myFiles[0].Subdir, myFiles[0].Name));
                return;
            }

            myError = false;
            myDownloadRunning = false;

            if (DownloadFinished != null)
                DownloadFinished(this, new System.EventArgs());
        }


        /// <summary>
        /// Does nothing unless a run is active with a live client. Detaching the handler before
        /// CancelAsync keeps the cancelled file from reaching DownloadFileCompleted. Files already
        /// on disk stay there until Clean is called.
        /// </summary>
        public void StopAsynchronousDownload() 
        {
            if (myDownloadRunning && myWebClient != null)
            {
                myWebClient.DownloadFileCompleted -= new AsyncCompletedEventHandler(DownloadFileCompleted);
                myWebClient.CancelAsync();
                myWebClient.Dispose();
                myDownloadRunning = false;
                myWebClient = null;

                myFiles.Clear();
            }
        }


        /// <summary>
        /// Resolves both paths to absolute form, which collapses segments such as .., then checks
        /// that the candidate starts with the Temp folder plus a separator, ignoring case. With a
        /// base of C:\cfg\Temp\, the path C:\cfg\Temp\a passes but the sibling C:\cfg\Temp2\a does
        /// not.
        /// </summary>
        private bool IsInsideTempDirectory(string path)
        {
            string base_path = Path.GetFullPath(myDownloadTempDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full_path = Path.GetFullPath(path);
            return full_path.StartsWith(base_path, StringComparison.OrdinalIgnoreCase);
        }


        /// <summary>
        /// Errors such as a locked file are ignored, so the folder may partly remain afterwards.
        /// </summary>
        public void Clean()
        {
            try
            {
                if (Directory.Exists(myDownloadTempDirectory))
                    Directory.Delete(myDownloadTempDirectory, true);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Releases only the client of an active download and leaves downloaded files in place.
        /// </summary>
        public void Dispose()
        {
            if (myWebClient != null)
            {
                myWebClient.Dispose();
                myWebClient = null;
            }
        }

        /// <summary>
        /// Meaningful only after DownloadFinished: true when a file failed, false when every file
        /// arrived.
        /// </summary>
        public bool Error { get { return myError; } }
        public string DownloadTempDirectory { get { return myDownloadTempDirectory; } }


        private int myMainVersion;
        private int mySubVersion;
        private string myDownloadTempDirectory;
        /// <summary>
        /// Queue of the files still to fetch; its head is the file currently downloading.
        /// </summary>
        private List<SpordiaTwoStrings> myFiles;
        private bool myDownloadRunning;
        private WebClient myWebClient;
        private bool myError;
    }


    /// <summary>
    /// Pairs a file name with its subfolder; the pair is used both below the update URL and below
    /// the Temp folder.
    /// </summary>
    public class SpordiaTwoStrings
    {
        public SpordiaTwoStrings()
        {
        }

        public SpordiaTwoStrings(string name_in, string subdir_in)
        {
            myName = name_in;
            mySubdir = subdir_in;
        }

        public string Name { get { return myName; } set { myName = value; } }
        public string Subdir { get { return mySubdir; } set { mySubdir = value; } }
        /// <summary>
        /// Joins the parts with a forward slash for use in a URL, so Subdir data with Name a.dll
        /// gives data/a.dll.
        /// </summary>
        public string RelativePath { get { return mySubdir + "/" + myName; } }


        private string myName;
        private string mySubdir;
    }
}
