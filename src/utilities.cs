/*
 * Extracts a zip archive with SharpZipLib into a folder, and supplies the path check that both
 * extraction and replaceHtml.copyFiles use to keep writes inside a root folder.
 */
using System;
using System.IO;

using ICSharpCode.SharpZipLib.Zip;

namespace testEditor
	{
	/// <summary>
	/// Summary description for utilities.
	/// </summary>
	public class utilities
		{
		public utilities()
			{
			}

        public static void unzipLOPackage(string zipfile, string unzipPath)
        {
            // The trailing backslash makes the prefix test require a separator, so "C:\lo2\x" is
            // not inside "C:\lo".
            string rootPath = Path.GetFullPath(unzipPath + "\\");
            using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipfile)))
            {
                ZipEntry entry;
                while ((entry = s.GetNextEntry()) != null)
                {
                    string directoryName = Path.GetDirectoryName(entry.Name);
                    string fileName = Path.GetFileName(entry.Name);
                    // Directory entries have an empty file name and are skipped; folders are
                    // created when a file needs them.
                    if (fileName != String.Empty)
                    {
                        string targetPath = directoryName != "" ? unzipPath + "\\" + directoryName + "\\" + fileName : unzipPath + "\\" + fileName;
                        // An entry resolving outside the folder, e.g. "..\x.txt", is skipped
                        // without error.
                        if (!isInsideFolder(rootPath, targetPath))
                            continue;
                        string newPath = "";
                        if (directoryName != "")
                        {
                            string tempPath = unzipPath + "\\" + directoryName;
                            if (!Directory.Exists(tempPath))
                            { Directory.CreateDirectory(tempPath); }
                            newPath = tempPath + "\\" + fileName;
                        }
                        else
                            newPath = unzipPath + "\\" + fileName;
                        // File.Create overwrites an existing file; the entry is copied through a
                        // 2048-byte buffer until Read returns 0.
                        using (FileStream streamWriter = File.Create(newPath))
                        {
                            int size = 2048;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                    streamWriter.Write(data, 0, size);
                                else
                                    break;
                            }
                        }
                    }
                }
            }
        }

        internal static bool isInsideFolder(string rootPath, string targetPath)
        {
            string fullPath = Path.GetFullPath(targetPath);
            // A case-insensitive prefix test on the resolved path; equal length is rejected, so
            // the root itself does not count as inside.
            return fullPath.Length > rootPath.Length
                && String.Compare(fullPath, 0, rootPath, 0, rootPath.Length, true) == 0;
        }
		}
	}
