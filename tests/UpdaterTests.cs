/*
 * Runs the eBraraVio updater as a separate dotnet process with a source folder, a destination
 * folder and, for cleanup, a "clean" argument. The test plays the other end of the named pipe
 * eSporDiaPipe. It creates the pipe server before starting the updater, waits for the connection
 * and reads the one byte the updater sends. The successful run expects 11 and answers with 'B';
 * the failing run expects some other value and sends nothing back. The test then checks the
 * destination files and the Old backup folder. After a second run with "clean", it checks that
 * both Old and the source folder are gone.
 */
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using Xunit;

namespace Spordia.Tests
{
    public class UpdaterTests
    {
        static Process RunUpdater(string workingDirectory_in, params string[] args_in)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet");
            // The working directory matters when the source is given as the relative name "Temp".
            info.WorkingDirectory = workingDirectory_in;
            info.ArgumentList.Add(Path.Combine(System.AppContext.BaseDirectory, "eBraraVio.dll"));
            foreach (string arg in args_in)
            {
                info.ArgumentList.Add(arg);
            }
            return Process.Start(info);
        }

        /// <summary>
        /// With relativeSource_in the source is named relative to the working directory, and that
        /// name shows again inside a file name.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MovesFilesKeepsReplacedOnesAndCleansUp(bool relativeSource_in)
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            string source = Path.Combine(root, "Temp");
            string destination = Path.Combine(root, "Install");
            Directory.CreateDirectory(Path.Combine(source, "Resources"));
            Directory.CreateDirectory(destination);
            File.WriteAllText(Path.Combine(source, "app.dll"), "new app");
            File.WriteAllText(Path.Combine(source, "Resources", "splash.png"), "new splash");
            File.WriteAllText(Path.Combine(destination, "app.dll"), "old app");
            File.WriteAllText(Path.Combine(source, "Resources", "Temp.png"), "new image");
            string sourceArgument = relativeSource_in ? "Temp" : source;

            byte received;
            // Created before the updater starts, with at most one instance, so the updater's
            // connection has a server to reach.
            using (NamedPipeServerStream server = new NamedPipeServerStream("eSporDiaPipe", PipeDirection.InOut, 1))
            {
                Process updater = RunUpdater(root, sourceArgument, destination);
                server.WaitForConnection();
                received = (byte)server.ReadByte();
                // The reply is only sent in this successful case.
                server.WriteByte((byte)'B');
                server.Flush();
                // Waits up to 60 seconds for the updater to exit.
                Assert.True(updater.WaitForExit(60000));
            }

            // The successful run must report 11.
            Assert.Equal(11, received);
            Assert.Equal("new app", File.ReadAllText(Path.Combine(destination, "app.dll")));
            Assert.Equal("new splash", File.ReadAllText(Path.Combine(destination, "Resources", "splash.png")));
            Assert.Equal("new image", File.ReadAllText(Path.Combine(destination, "Resources", "Temp.png")));
            // The replaced app.dll is kept under Old in the destination.
            Assert.Equal("old app", File.ReadAllText(Path.Combine(destination, "Old", "app.dll")));

            // The same source and destination plus "clean" remove the backup and the source folder
            // but leave the installed files.
            Process clean = RunUpdater(root, sourceArgument, destination, "clean");
            Assert.True(clean.WaitForExit(60000));
            Assert.False(Directory.Exists(Path.Combine(destination, "Old")));
            Assert.False(Directory.Exists(source));
            Assert.True(File.Exists(Path.Combine(destination, "app.dll")));
        }

        /// <summary>
        /// A source file meets a folder of the same name in the destination, so its move fails
        /// after the replaced file has gone to the backup.
        /// </summary>
        [Fact]
        public void FailedMoveRestoresTheInstall()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            string source = Path.Combine(root, "Temp");
            string destination = Path.Combine(root, "Install");
            Directory.CreateDirectory(source);
            Directory.CreateDirectory(Path.Combine(destination, "data"));
            File.WriteAllText(Path.Combine(source, "app.dll"), "new app");
            // A file named data meets the existing data folder in the destination.
            File.WriteAllText(Path.Combine(source, "data"), "new data");
            File.WriteAllText(Path.Combine(destination, "app.dll"), "old app");

            int received;
            using (NamedPipeServerStream server = new NamedPipeServerStream("eSporDiaPipe", PipeDirection.InOut, 1))
            {
                Process updater = RunUpdater(root, source, destination);
                server.WaitForConnection();
                received = server.ReadByte();
                Assert.True(updater.WaitForExit(60000));
            }

            // Any value other than 11 counts as the failure report.
            Assert.NotEqual(11, received);
            // The backup was moved back, so the old app.dll is installed again.
            Assert.Equal("old app", File.ReadAllText(Path.Combine(destination, "app.dll")));
            // The source files stay where they were.
            Assert.Equal("new app", File.ReadAllText(Path.Combine(source, "app.dll")));
            Assert.Equal("new data", File.ReadAllText(Path.Combine(source, "data")));
        }
    }
}
