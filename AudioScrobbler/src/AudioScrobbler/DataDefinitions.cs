/*
 * Enumerations shared by the submitter and its callers, covering handshake results, submission
 * results and the kinds of submission Submit accepts.
 */
namespace AudioScrobbler
{
	#region Enumerations


	public enum HandshakeResponse
	{
		Ok,
		Banned,
		Badauth,
		BadTime,
		Failed,
		Unreachable,
		Unknown
	}


	public enum Response
	{
		Submitted,
		Failed,
		Unknown,
		Present,
		Unreachable,		
		XML_Error		
	}

    /// <summary>
    /// The type of submit
    /// </summary>
    public enum SubmitType
    {
        Artist,
        Album,
        Track,
        Love,
        Ban,
        AddToPlaylist,
        Unknown
    }

	#endregion
}
