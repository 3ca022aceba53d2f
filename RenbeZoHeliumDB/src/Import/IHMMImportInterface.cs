/*
 * Contract that an importer dll's HeliumImporter object is cast to.
 */
using System;

namespace RenbeZo.Helium.DB.Import
{
    public interface IHMMImportInterface
    {
        String ImporterName();
        bool importData(IHMMImportNotification notificationObject);
    }
}
