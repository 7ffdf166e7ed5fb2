/*
 * Moves every file of a source folder tree into a destination folder, keeps each destination file
 * it replaces under the destination's "Old" folder, then hands over to eBraraVio.exe in the
 * destination. With two folder arguments it builds parallel path lists, connects to a local named
 * pipe, moves the files, writes a byte, waits for a reply and starts the destination program with
 * the same folders plus "clean". With "clean" as a third argument it instead waits and deletes the
 * backup and source folders. A wrong argument count, a missing folder, a listing failure or a pipe
 * timeout ends the run before anything moves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Diagnostics;

namespace BraraVio
{
    class Program
    {
        /// <summary>
        /// Counts the trailing backslashes and appends as many again, so a closing backslash cannot
        /// escape the closing quote under Windows command-line parsing: C:\Src\ becomes "C:\Src\\".
        /// </summary>
        private static string QuoteArg(string argument_in)
        {
            return "\"" + argument_in + new string('\\', argument_in.Length - argument_in.TrimEnd('\\').Length) + "\"";
        }

        static void Main(string[] args_in)
        {

            if (args_in.Length < 2 || args_in.Length > 3)
            {
                return;
            }

            string source_fld = args_in[0];
            string destination_fld = args_in[1];


            if (!Directory.Exists(source_fld) || !Directory.Exists(destination_fld))
            {
                return;
            }
            // The backup folder sits inside the destination, so the "clean" run deletes it there.
            string backup_fld = Path.Combine(destination_fld, "Old");

            if (args_in.Length == 3)
            {
                if (String.Compare(args_in[2], "clean", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Waits 5 seconds before deleting, and each delete has its own empty catch, so
                    // a failed backup delete does not stop the source delete.
                    Thread.Sleep(5000);

                    try 
                    {
                        Directory.Delete(backup_fld, true);
                    }
                    catch (Exception )
                    {
                    }

                    try
                    {
                         Directory.Delete(source_fld, true);
                    }
                    catch (Exception)
                    {
                    }
                }
                // A third argument other than "clean" also ends the run with nothing done.
                return;                
            }


            // The three file lists are parallel, so index i in each refers to the same relative
            // path.
            List<string> src_file_list = new List<string>();
            List<string> des_file_list = new List<string>();
            List<string> bkp_file_list = new List<string>();
            List<string> des_folder_list = new List<string>();
            List<string> bkp_folder_list = new List<string>();

            int file_count = 0;
            bool go_ahead_sent = false;


            try
            {
                string[] fileEntries = Directory.GetFiles(source_fld, "*", SearchOption.AllDirectories );

                file_count = fileEntries.Length;

                foreach (string fileName in fileEntries)
                {
                    src_file_list.Add(fileName);
                    // The source prefix is cut off and the rest, leading separator included, is
                    // appended: source C:\New, file C:\New\a\b.txt and destination C:\App give
                    // C:\App\a\b.txt and backup C:\App\Old\a\b.txt.
                    des_file_list.Add(destination_fld + fileName.Substring(source_fld.Length));
                    bkp_file_list.Add(backup_fld + fileName.Substring(source_fld.Length));
                }

                string[] subdir_Entries = Directory.GetDirectories(source_fld, "*", SearchOption.AllDirectories);
                foreach (string folderName in subdir_Entries)
                {
                    des_folder_list.Add(destination_fld + folderName.Substring(source_fld.Length));
                    bkp_folder_list.Add(backup_fld + folderName.Substring(source_fld.Length));
                }

            }
            catch (Exception)
            {
                return;
            }

            // "." is the local machine, and Connect waits up to 10 seconds. Only a timeout is
            // caught here.
            NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", "eSporDiaPipe", PipeDirection.InOut, PipeOptions.Asynchronous);
            try
            {
                pipeClient.Connect(10000);
            }
            catch (System.TimeoutException )
            {
                return;
            }

            try
            {

                  // An earlier backup is discarded, so "Old" holds only the files replaced by this
                  // run.
                  if (Directory.Exists(backup_fld))
                  {
                     Directory.Delete(backup_fld, true);
                  }
                  Directory.CreateDirectory(backup_fld);

                  // Every target folder is created first, because File.Move needs the target
                  // directory to exist.
                  foreach (string folderName in des_folder_list )
                  {
                      Directory.CreateDirectory(folderName);
                  }
                  foreach (string folderName in bkp_folder_list)
                  {
                      Directory.CreateDirectory(folderName);
                  }

                  // All replaced files go to the backup before any new file moves in, since
                  // File.Move fails when the target already exists.
                  for (int i = 0; i < file_count; i++)
                  {

                      if (File.Exists(des_file_list[i]))
                      {
                          File.Move(des_file_list[i], bkp_file_list[i]);
                      }
                  }

                  for (int i = 0; i < file_count; i++)
                  {
                      File.Move(src_file_list[i], des_file_list[i]);
                  }

                  pipeClient.WriteByte((byte)11);
                  // From here on, a failure no longer moves files back.
                  go_ahead_sent = true;

                  // Blocks until the pipe peer sends a byte or closes the pipe.
                  pipeClient.ReadByte();

                  Thread.Sleep(10000);

                  ProcessStartInfo startInfo = new ProcessStartInfo();
                  startInfo.WorkingDirectory = destination_fld;

                  startInfo.FileName = Path.Combine(destination_fld, @"eBraraVio.exe");
                  startInfo.Arguments = QuoteArg(source_fld) + " " + QuoteArg(destination_fld) + " \"clean\"";
                  Process.Start(startInfo);

            }
            catch (Exception)
            {
                // before the go-ahead a failed step puts moved files back: the new ones into the
                // source folder, the replaced ones from the backup into the destination
                if (!go_ahead_sent)
                {
                    // Each index has its own try, so one failed move back does not stop the
                    // others.
                    for (int i = 0; i < file_count; i++)
                    {
                        try
                        {
                            if (!File.Exists(src_file_list[i]) && File.Exists(des_file_list[i]))
                            {
                                File.Move(des_file_list[i], src_file_list[i]);
                            }
                            if (File.Exists(bkp_file_list[i]))
                            {
                                File.Move(bkp_file_list[i], des_file_list[i]);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            // Reached on success and after a failure, but not after the early returns above.
            pipeClient.Dispose();

           
        }
    }
}
