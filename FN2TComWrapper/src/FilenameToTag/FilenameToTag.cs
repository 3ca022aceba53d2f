using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Bradevex.FilenameToTag
{
    /// <summary>
    /// Takes tag values from file names by templates (see FilenameToTag.settings): "%Artist% -
    /// %Title%" is literal text with a field for each tag value. A template is matched against the
    /// file name without its extension and, for each "\" it holds, one folder above it.
    /// </summary>
    public class FilenameToTag
    {
        private static readonly Regex Field = new Regex("%(\\w+)%");

        /// <summary>
        /// Fields that take digits only.
        /// </summary>
        private static readonly List<string> Numbers = new List<string> {
            "CurrentTrack", "TotalTracks", "CurrentCD", "TotalCDs", "RecordingYear", "ReleaseYear", "OriginalYear", "BPM" };

        private List<string> templates = new List<string>();

        public FilenameToTag(string settingsFile)
        {
            LoadSettings(settingsFile);
        }

        /// <summary>
        /// Reads the templates ("template=" lines), in order, in place of those read before.
        /// </summary>
        public void LoadSettings(string settingsFile)
        {
            List<string> read = new List<string>();
            foreach (string line in File.ReadAllLines(settingsFile))
            {
                if (line.StartsWith("template="))
                    read.Add(line.Substring("template=".Length));
            }
            templates = read;
        }

        /// <summary>
        /// The template as a regular expression over a name whose folders are separated by "\".
        /// </summary>
        private static Regex Pattern(string template)
        {
            StringBuilder pattern = new StringBuilder("^");
            int at = 0;
            foreach (Match field in Field.Matches(template))
            {
                pattern.Append(Regex.Escape(template.Substring(at, field.Index - at).Replace('/', '\\')));
                string name = field.Groups[1].Value;
                pattern.AppendFormat("(?<{0}>{1})", name, Numbers.Contains(name) ? "\\d+" : "[^\\\\]+?");
                at = field.Index + field.Length;
            }
            pattern.Append(Regex.Escape(template.Substring(at).Replace('/', '\\'))).Append("$");
            return new Regex(pattern.ToString());
        }

        /// <summary>
        /// What the template is matched against: the stripped file name, with as many of its
        /// folders as the template has separators.
        /// </summary>
        private string Subject(string template, string filename)
        {
            string[] parts = filename.Replace('/', '\\').Split('\\');
            parts[parts.Length - 1] = GetStrippedFilename(filename);
            int folders = Math.Min(template.Replace('/', '\\').Split('\\').Length, parts.Length);
            return string.Join("\\", parts, parts.Length - folders, folders);
        }

        public bool CheckTemplateMatch(string template, string filename)
        {
            return template.Length > 0 && Pattern(template).IsMatch(Subject(template, filename));
        }

        /// <summary>
        /// Match, and the text that each field of the template takes from the file name.
        /// </summary>
        public ResultSet GetResultSet(string template, string filename)
        {
            ResultSet result = new ResultSet();
            Regex pattern = Pattern(template);
            Match match = pattern.Match(Subject(template, filename));
            result.Match = template.Length > 0 && match.Success;
            if (!result.Match)
                return result;
            foreach (string name in pattern.GetGroupNames())
            {
                PropertyInfo value = typeof(ResultSet).GetProperty(name);
                if (value != null && value.PropertyType == typeof(string))
                    value.SetValue(result, match.Groups[name].Value.Trim(), null);
            }
            return result;
        }

        /// <summary>
        /// The first template of the settings that fits the file name, "" when none does.
        /// </summary>
        public string GetTemplate(string filename)
        {
            foreach (string template in templates)
            {
                if (CheckTemplateMatch(template, filename))
                    return template;
            }
            return string.Empty;
        }

        /// <summary>
        /// Every template of the settings that fits the file name, in order.
        /// </summary>
        public List<string> GetTemplates(string filename)
        {
            return templates.FindAll(template => CheckTemplateMatch(template, filename));
        }

        /// <summary>
        /// The file name without its folders (separated by "\" or "/") and its extension.
        /// </summary>
        public string GetStrippedFilename(string filename)
        {
            string name = filename.Substring(filename.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
            int dot = name.LastIndexOf('.');
            return dot > 0 ? name.Substring(0, dot) : name;
        }
    }
}
