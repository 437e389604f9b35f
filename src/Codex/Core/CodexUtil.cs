using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    /// <summary>
    /// Logging and small helpers shared by the game. Other areas add their members in their own
    /// partial files.
    /// </summary>
    public static partial class CodexUtil
    {
        /// <summary>Folder that OutputLog writes its files to.</summary>
        public static string OutputLogFolder = Path.Combine(Path.GetTempPath(), "CodexLog");

        public static void DLog(string message)
        {
            Debug.Log(message);
        }

        public static void DError(string message)
        {
            Debug.LogError(message);
        }

        public static void WLog(string message)
        {
            Debug.LogWarning(message);
        }

        public static void WLogOnDebugClient(string message)
        {
            Debug.LogWarning(message);
        }

        public static void ELog(object message, Exception ex = null)
        {
            Debug.LogError(ex == null ? message : message + ex.ToString());
        }

        public static string DebugToJson(object obj)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Writes one line per entry to OutputLogFolder/fileName (characters not allowed in a file
        /// name become '_') and returns the file's path.
        /// </summary>
        public static string OutputLog(string fileName, IEnumerable<string> lines)
        {
            foreach (var c in Path.GetInvalidFileNameChars().Concat(new[] { ':' }))
            {
                fileName = fileName.Replace(c, '_');
            }
            Directory.CreateDirectory(OutputLogFolder);
            var path = Path.Combine(OutputLogFolder, fileName);
            File.WriteAllLines(path, lines.ToArray());
            DLog("OutputLog " + path);
            return path;
        }

        /// <summary>Fills the bar to value / max; a max of 0 or less empties it.</summary>
        public static void SetBarLength(Image bar, float value, float max)
        {
            bar.fillAmount = max > 0 ? Mathf.Clamp01(value / max) : 0f;
        }
    }

    public static class StringExtensions
    {
        /// <summary>Rich-text colour tag around the string, e.g. "a" red gives "&lt;color=#FF0000FF&gt;a&lt;/color&gt;".</summary>
        public static string Color(this string self, Color color)
        {
            Func<float, int> b = v => Mathf.RoundToInt(Mathf.Clamp01(v) * 255);
            return string.Format("<color=#{0:X2}{1:X2}{2:X2}{3:X2}>{4}</color>", b(color.r), b(color.g), b(color.b), b(color.a), self);
        }

        /// <summary>Fills the "{0}", "{1}"... placeholders with the words; no words keeps the text.</summary>
        public static string FormatMessage(this string self, params object[] words)
        {
            return words == null || words.Length == 0 ? self : string.Format(self, words);
        }
    }
}
