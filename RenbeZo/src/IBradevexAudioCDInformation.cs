namespace RenbeZo
{
    /// <summary>
    /// Returns an XML album result for the disc in the given drive.
    /// </summary>
    public interface IBradevexAudioCDInformation
    {
        /// <summary>
        /// Method to get album CD information for audio CD
        /// </summary>
        /// <param name="cdDrive">Audio CD drive letter</param>
        /// <returns></returns>
        string GetAudioCDInformation(string cdDrive);
    }
}
