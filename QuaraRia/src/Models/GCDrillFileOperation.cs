/*
 * Recursively mirrors a folder tree into a destination. It creates the destination, descends into
 * each subfolder first, and then copies the current folder's files with overwrite on, adding each
 * copied file to the caller's set.
 */
using System.IO;
using System.Collections.Generic;

namespace QuaraRia.Models
{
    public class GCDrillFileOperation
    {
        public static void CopyAllFilesAndDirectories(string sourceFolder, string destinationFolder, ref HashSet<string> copyFiles)
        {
            if (!Directory.Exists(destinationFolder))
            {
                Directory.CreateDirectory(destinationFolder);
            }
            foreach (string subFolder in Directory.GetDirectories(sourceFolder))
            {
                string destinationSubFolder = Path.Combine(destinationFolder, Path.GetFileName(subFolder));
                CopyAllFilesAndDirectories(subFolder, destinationSubFolder, ref copyFiles);
            }
            foreach (string file in Directory.GetFiles(sourceFolder))
            {
                string destinationFile = Path.Combine(destinationFolder, Path.GetFileName(file));
                // Existing destination files are replaced, and the set collects source paths, not
                // destination paths.
                File.Copy(file, destinationFile, true);
                copyFiles.Add(file);
            }
        }
    }
}
