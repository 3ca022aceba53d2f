/*
 * Holds an artist, album and title that are set only in the constructor and read by the submitter
 * when it writes request bodies.
 */
namespace RenbeZo
{
	/// <summary>
	/// Summary description for ASTrack.
	/// </summary>
	public class ASTrack
	{
		private string title;
		private string artist;
		private string album;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ASTrack(string artist, string album, string title)
		{
			this.artist = artist;
			this.album = album;
			this.title = title;
		}

		#region Properties
		public string Title
		{
			get
			{
				return title;
			}
		}

		public string Artist
		{
			get
			{
				return artist;
			}
		}

		public string Album
		{
			get
			{
				return album;
			}
		}

		#endregion

		public override string ToString()
		{
			return "Artist: " + artist + ", Album: " + album + ", Track: " + title;
		}

        /// <summary>
        /// Returns the base hash, and with no Equals override, tracks compare by reference.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

	}
}
