/*
 * Dispatch interface through which COM clients see an importer entry; the DispIds fix the member
 * ids that late-bound callers use.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;

namespace RenbeZo.Helium.DB.COM
{
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("9A0F4A37-0BA6-42ae-B665-B6002EF9A419")]
    [ComVisible(true)]

    public interface IBradevexDBImporter
    {
        /// <summary>
        /// The Named type
        /// </summary>
        [DispId(1)]
        string ImporterName { get; set; }

        /// <summary>
        /// Importers File Name
        /// </summary>
        [DispId(2)]
        string Filename { get; set; }
    }
}
