/*
 * File-system helpers that normalise paths so they end with the platform separator, create
 * directories, delete, write and read text files, find the newest file timestamps and start
 * processes. FixPath feeds GetPathOnly and MostRecentDate, and GetPathOnly feeds CreateDirectory.
 * Most methods swallow exceptions and report failure through a bool, a default value or null.
 * WriteAllLines and the directory scan in MostRecentDate let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Symenex.Common {
  public static class PathAndFileHelper {

    //-----------------------------------------------------------------------------------------------

    public static string GetPathOnly(string pathAndOrFileName) {
      pathAndOrFileName = StringHelper.TrimSafe(pathAndOrFileName);
      // A value that already ends in either separator is kept as a directory. Otherwise
      // Path.GetDirectoryName drops the last segment, so on Windows "C:/data/file.txt" becomes
      // "C:\data\" after FixPath. If GetDirectoryName throws, the trimmed input is kept.
      if (!(string.IsNullOrEmpty(pathAndOrFileName)) && !(StringHelper.EndsWith(pathAndOrFileName, Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))) {
        try {
          pathAndOrFileName = Path.GetDirectoryName(pathAndOrFileName);
        } catch (Exception) {
          // ignored
        }
      }
      return FixPath(pathAndOrFileName);
    }

    public static string FixPath(string path) {
      path = StringHelper.TrimSafe(path);
      // Alternate separators become the primary one. An empty result stays empty instead of
      // turning into a lone separator.
      path = path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
      if (!string.IsNullOrEmpty(path))
        path = StringHelper.AppendIfDoesNotEndWith(path, Path.DirectorySeparatorChar);
      return path;
    }

    public static bool CreateDirectory(string pathAndOrFileName) {
      string pathOnly = GetPathOnly(pathAndOrFileName);
      // Returns true when the directory already existed or was just created, and false for an
      // empty path or any failure.
      if (!string.IsNullOrEmpty(pathOnly)) {
        try {
          if (!Directory.Exists(pathOnly))
            Directory.CreateDirectory(pathOnly);
          return true;
        } catch (Exception) {
          // ignored
        }
      }
      return false;
    }

    //-----------------------------------------------------------------------------------------------

    public static bool DeleteSafe(string pathAndFilename) {
      // A file that is missing counts as success. Only an exception from Exists or Delete gives
      // false.
      try {
        if (File.Exists(pathAndFilename))
          File.Delete(pathAndFilename);
      } catch (Exception) {
        return false;
      }
      return true;
    }

    //-----------------------------------------------------------------------------------------------

    public static void WriteAllLines(string pathAndFilename, List<string> content, string header = null, bool sort = false) {
      WriteAllLines(pathAndFilename, content, Encoding.UTF8, header, sort);
    }

    public static void WriteAllLines(string pathAndFilename, List<string> content, Encoding encoding, string header = null, bool sort = false) {
      if (string.IsNullOrWhiteSpace(pathAndFilename))
        return;
      try {
        // A blank path returns without writing. Null or empty content writes an empty file, and no
        // header is written in that case.
        if (content == null || content.Count <= 0)
          File.WriteAllText(pathAndFilename, string.Empty, encoding);
        else {
          StringBuilder builder = new StringBuilder();
          if (!string.IsNullOrWhiteSpace(header))
            builder.AppendLine(header);
          // Sorting reorders the caller's own list in place.
          if (sort)
            content.Sort();
          // The old file is removed first because the content is then added in chunks with
          // AppendAllText.
          DeleteSafe(pathAndFilename);
          int i = 0;
          foreach (string value in content) {
            builder.AppendLine(value ?? string.Empty);
            ++i;
            // Every 10,000 lines the builder is flushed to disk and cleared, which bounds its
            // size. Example: 25,000 lines are written at 10,000 and 20,000, and the last 5,000 are
            // written after the loop. The header goes out with the first chunk.
            if (i % 10000 == 0) {
              File.AppendAllText(pathAndFilename, builder.ToString(), encoding ?? Encoding.UTF8);
              builder.Clear();
            }
          }
          if (i > 0)
            File.AppendAllText(pathAndFilename, builder.ToString(), encoding ?? Encoding.UTF8);
        }
      } catch (Exception) {
        throw;
      }
    }

    //-----------------------------------------------------------------------------------------------

    public static string ReadAllText(string pathAndFileName) {
      return ReadAllText(pathAndFileName, Encoding.UTF8, string.Empty);
    }

    public static string ReadAllText(string pathAndFileName, Encoding encoding, string defaultValue) {
      string result = defaultValue;
      if (File.Exists(pathAndFileName)) {
        try {
          // FileShare.ReadWrite lets the read go ahead while another process holds the file open
          // for writing.
          using (FileStream stream = new FileStream(pathAndFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
            // A byte order mark in the file overrides the given encoding. A null encoding falls
            // back to the reader's default, UTF-8, with the same BOM detection. A missing file or
            // any failure returns defaultValue.
            if (encoding == null) {
              using (StreamReader reader = new StreamReader(stream, true))
                result = reader.ReadToEnd();
            } else {
              using (StreamReader reader = new StreamReader(stream, encoding, true))
                result = reader.ReadToEnd();
            }
          }
        } catch (Exception) {
          // ignored
        }
      }
      return result;
    }

    //-----------------------------------------------------------------------------------------------

    public static DateTime MostRecentFileDate(string pathAndFileName) {
      // Takes the later of the creation and last-write times, because a copied file can have a
      // creation time newer than its last write. DateTime.MinValue means the file is missing or
      // its details could not be read.
      DateTime result = DateTime.MinValue;
      if (File.Exists(pathAndFileName)) {
        try {
          FileInfo info = new FileInfo(pathAndFileName);
          if (result < info.CreationTime)
            result = info.CreationTime;
          if (result < info.LastWriteTime)
            result = info.LastWriteTime;
        } catch {
        }
      }
      return result;
    }

    public static DateTime MostRecentDate(string path, string searchPattern, SearchOption searchOption) {
      DateTime result = DateTime.MinValue;
      path = FixPath(path);
      // A missing or empty directory gives DateTime.MinValue. Errors raised while enumerating are
      // not caught here.
      if (Directory.Exists(path)) {
        foreach (string pathAndFileName in Directory.EnumerateFiles(path, searchPattern, searchOption)) {
          DateTime date = MostRecentFileDate(pathAndFileName);
          if (result < date)
            result = date;
        }
      }
      return result;
    }

    //-----------------------------------------------------------------------------------------------

    public static Process Start(string pathAndFileName, string arguments = null) {
      // Returns the started Process for the caller to wait on or dispose. A blank name or a failed
      // start gives null.
      pathAndFileName = StringHelper.TrimSafe(pathAndFileName);
      if (!string.IsNullOrEmpty(pathAndFileName)) {
        try {
          ProcessStartInfo startInfo = new ProcessStartInfo {
            FileName = pathAndFileName,
            Arguments = StringHelper.TrimSafe(arguments)
          };
          Process process = new Process {
            StartInfo = startInfo
          };
          process.Start();
          return process;
        } catch (Exception) {
          // ignored
        }
      }
      return null;
    }

    //-----------------------------------------------------------------------------------------------

  }

}
