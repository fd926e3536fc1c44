using System;
using System.IO;

namespace UpgradeUpdater
{
    class Program
    {
        static void Main(string[] args)
        {
            // Expects source then destination.
            string sourcePath = args[0].Trim();
            string destinationPath = args[1].Trim();

            // Get info about the source directory
            var dir = new DirectoryInfo(sourcePath);

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();

            // Only top-level files are copied; subfolders are skipped.
            foreach (FileInfo file in files)
            {
                string destinationFile = Path.Combine(destinationPath, file.Name);
                try
                {
                    File.Copy(file.FullName, destinationFile, true);
                }catch(UnauthorizedAccessException)
                {
                    // Clearing read-only lets the retry overwrite; a second failure is not caught
                    // and ends the run.
                    File.SetAttributes(destinationFile, FileAttributes.Normal);
                    File.Copy(file.FullName, destinationFile, true);
                }
                

            }
        }
    }
}
