/*
 * Callback through which importers report numeric codes with text.
 */
namespace RenbeZo.Helium.DB.Import
{
    //interface declarations
    public interface IHMMImportNotification
    {
    
        void ImportNotification(int NotifyCode, string StringValue); 
    }
    

}
