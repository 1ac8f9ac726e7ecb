/*
 * Holds a version list that maps resource paths to md5 hashes, read from and written to per-group
 * .ver files. A path's group is its first folder, so common/a.txt belongs to common.ver. ResInfo
 * entries are shared with ResmgrNative, which queues their downloads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

//版本列表：每组一个 <group>.ver，每行 md5sum 的输出“<md5>  <path>”
public class LocalVersion
{
    public class ResInfo
    {
        public string path;
        public string md5;

        public void Download(Action<ResInfo, Exception> onDown, bool unused, bool fromPackage)
        {
            // fromPackage makes the queued download read the streaming-assets copy instead of the
            // server one.
            ResmgrNative.Instance.Download(this, onDown, fromPackage);
        }
    }

    public Dictionary<string, ResInfo> entries = new Dictionary<string, ResInfo>();

    public static string Group(string path)
    {
        return path.Split('/')[0];
    }

    public void Parse(string text)
    {
        foreach (string line in text.Split('\n'))
        {
            int space = line.IndexOf(' ');
            // Lines with no space, or starting with one, are skipped; this includes the empty line
            // after a final newline.
            if (space > 0)
            {
                // For "abc  common/a.txt" the space is at 3, the rest is " common/a.txt", and
                // trimming spaces, md5sum's binary '*' marker and a CRLF '\r' leaves common/a.txt.
                string path = line.Substring(space + 1).TrimStart(' ', '*').TrimEnd('\r');
                // A path listed twice keeps its later md5.
                entries[path] = new ResInfo { path = path, md5 = line.Substring(0, space) };
            }
        }
    }

    public void Read(string root, string[] groups)
    {
        foreach (string group in groups)
        {
            string file = Path.Combine(root, group + ".ver");
            if (File.Exists(file))
            {
                Parse(File.ReadAllText(file));
            }
        }
    }

    public void Save(string[] groups)
    {
        foreach (string group in groups)
        {
            // Always writes to the cache folder, whatever root was read, and rewrites each group
            // file with only that group's entries.
            File.WriteAllLines(Path.Combine(Application.persistentDataPath, group + ".ver"), entries.Values.Where(r => Group(r.path) == group).Select(r => r.md5 + "  " + r.path));
        }
    }
}
