/*
 * Plain data object that BradevexDBLibrary.GetImporter fills with a copy of one discovered
 * importer's display name and dll path. Both properties store whatever they are given, null
 * included, with no checks.
 */
using System;
using System.Runtime.InteropServices;

namespace RenbeZo.Helium.DB.COM
{
    /// <summary>
    /// ClassInterfaceType.None means COM clients reach this only through IBradevexDBImporter.
    /// </summary>
    [ComVisible(true)]
    [Guid("1FFCD19D-7FDF-42bc-BFE5-B208AA64567F")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Bradevex.Importer")]
    public class BradevexDBImporter : IBradevexDBImporter
    {
        private string importerName;
        private string filename;

        public string Filename
        {
            get { return filename; }
            set { filename = value; }
        }

        public string ImporterName
        {
            get { return importerName; }
            set { importerName = value; }
        }
    }
}
