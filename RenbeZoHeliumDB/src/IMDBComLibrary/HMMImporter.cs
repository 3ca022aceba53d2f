using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using RenbeZo.Helium.DB.Import;


namespace IMDBComLibrary
{
    /// <summary>
    /// Lightweight record of a discovered plug-in; no instance stays loaded, only the name and path
    /// needed to reload it.
    /// </summary>
    public class HMMImporter
    {
        public string ImporterName { get; set; }
        public string Filename { get; set; }
    }

    //=================================================================
    // Handle needing to import from a dll
    //=================================================================

    public class HMMImporterFramework
    {
        /// <summary>
        /// Plug-ins must expose a type with exactly this simple name, compared case-sensitively
        /// without its namespace.
        /// </summary>
        private const string DLLMethod = "HeliumImporter";

        private IHMMImportNotification _listener;
        private List<HMMImporter> importerCache = new List<HMMImporter>();

        //---------------------------------------------------------
        // Public Methods
        public void setListener(IHMMImportNotification listener)
        {
            _listener = listener;
        }

        //---------------------------------------------------------
        // From our loaded assemblies, lets load
        // an instance of the type requested
        //---------------------------------------------------------
        private static Object loadType(string fileName, string typeToLoad)
        {
            // sets up a null object return
            Object instance = null;
            
            try
            {
                // LoadFile needs an absolute path, and an assembly loaded this way stays in the
                // process until it exits.
                Assembly assembly = Assembly.LoadFile(fileName);

                // get list of types in each dll file
                foreach (Type type in assembly.GetTypes())
                {
                    if (type.Name == typeToLoad)
                    {
                        instance = Activator.CreateInstance(type);
                        return instance;
                    }
                }
            }
            catch (Exception ex)
            {
                instance = null;
            }
            return instance;
        }

        //---------------------------------------------------------
        // Walk the import directory and find suitable dlls that
        // are importers. Add to the list to be returned
        //---------------------------------------------------------
        public void loadAvailableImporters(string path)
        {
            try
            {
                // Only files matching imp_*.dll in the top directory are probed; subfolders are
                // not searched.
                string[] pluginFiles = Directory.GetFiles(Path.GetFullPath(path), "imp_*.dll");
                IHMMImportInterface instance;
                HMMImporter importer;

                // for each file get a list of classes inside it
                foreach (string filename in pluginFiles)
                {
                    // Reset on each pass so a failure on this file cannot leave the previous
                    // file's instance in place.
                    instance = null;

                    importer = new HMMImporter();
                    // try/catch is because some DLLs may not have an instance
                    // this is nice, because it allows for dlls of the same type
                    // to have private instances used
                    try
                    {
                        // The cast throws if the matched type does not implement
                        // IHMMImportInterface, and that file is then skipped.
                        instance = (IHMMImportInterface)loadType(filename, DLLMethod);
                    }
                    catch (Exception ex)
                    {}

                    // Only files that produce an instance are cached, so cache indexes do not
                    // match the position of files on disk.
                    if (instance != null)
                    {
                        importer.ImporterName = instance.ImporterName();
                        importer.Filename = filename;
                        // Calling this again adds duplicates, since the cache is never cleared or
                        // checked.
                        importerCache.Add(importer);
                        // The probe instance is only used for its name; importing later builds a
                        // fresh one from the stored filename.
                        if (instance is IDisposable)
                            (instance as IDisposable).Dispose();
                        instance = null;
                    }
                }
            }
            catch (Exception ex)
            { throw ex; }
        }

        public int importerCount()
        {
            return importerCache.Count;
        }

        public HMMImporter getImporter(int index)
        {
            // Throws ArgumentOutOfRangeException for an index outside 0 to importerCount() minus
            // one.
            return importerCache[index];
        }

        // method to load a given dll, and then import with it
        public bool ImportData(int index)
        {
            string filename = importerCache[index].Filename;
            IHMMImportInterface reader = (IHMMImportInterface)loadType(filename, DLLMethod);

            // A DLL that no longer loads or has no matching type gives false instead of an
            // exception.
            if (reader != null)
            {
                // Progress notices go to whatever listener is set now; with none set, the importer
                // receives null.
                bool result = reader.importData(_listener);
                if (reader is IDisposable)
                    (reader as IDisposable).Dispose();
                reader  =null;
                return result;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same as ImportData but skips the cache, so any path works even if it was never found by
        /// a scan.
        /// </summary>
        public bool ImportDataByFilename(string filename)
        {
            IHMMImportInterface reader = (IHMMImportInterface)loadType(filename, DLLMethod);

            if (reader != null)
            {
                bool result = reader.importData(_listener);
                if (reader is IDisposable)
                    (reader as IDisposable).Dispose();
                reader = null;
                return result;
            }
            else
            {
                return false;
            }
        }
    }
}
