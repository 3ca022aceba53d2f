using System.Runtime.InteropServices;

namespace RenbeZo.Helium.DB.ManagerLibrary
{
    /// <summary>
    /// The kinds of database server the library reaches.
    /// </summary>
    [ComVisible(true)]
    public enum DatabaseType
    {
        MSSQL,
        MySQL
    }
}
