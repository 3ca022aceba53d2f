using System;
using System.Reflection;
using FN2TComWrapper;

namespace Example
{
    /// <summary>
    /// fn2t SETTINGS FILENAME [TEMPLATE]: the templates that fit the file name, and what the given
    /// template (else the first that fits) takes from it (J29).
    /// </summary>
    static class FilenameToTag
    {
        public static int Run(string[] args)
        {
            BradevexFN2TLib library = new BradevexFN2TLib();
            library.LoadSettings(args[0]);
            Console.WriteLine("stripped: {0}", library.GetStrippedFilename(args[1]));
            Console.Write("templates that fit:\n{0}", library.GetTemplates(args[1]));
            string template = args.Length > 2 ? args[2] : library.GetTemplate(args[1]);
            Console.WriteLine("template: \"{0}\", fits: {1}", template, template.Length > 0 && library.CheckTemplateMatch(template, args[1]));
            IBradevexFN2TResultSet result = library.GetResultSet(template, args[1]);
            Console.WriteLine("Match: {0}", result.Match);
            foreach (PropertyInfo value in typeof(IBradevexFN2TResultSet).GetProperties())
            {
                if (value.PropertyType == typeof(string) && value.GetValue(result, null) != null)
                    Console.WriteLine("{0}: {1}", value.Name, value.GetValue(result, null));
            }
            return result.Match ? 0 : 1;
        }
    }
}
