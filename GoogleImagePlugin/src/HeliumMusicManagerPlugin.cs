/*
 * Exposes the image search as a multi-download plug-in. The album and artist entry points both
 * build one search string and call MultiDownload, which runs a single page of the search and hands
 * each result to the host callback. Each thumbnail is fetched through WebUtils.GetImageFromURL to
 * a temp path named with a new GUID, and a result is skipped when that call returns false.
 */
using System;
using RenbeZo;

using System.IO;


namespace GoogleImagePlugin
{
	public class HeliumMusicManagerPlugin : IBradevexPluginInterface, IBradevexMultiDownloadAlbum, IBradevexMultiDownloadArtist
	{
		public string PluginName()
		{
			return "GoogleImage Plug-in";
		}

		public string PluginVersion()
		{
			return "1.2.0.0";
		}

		public BradevexPluginType InternalPluginType()
		{
			return BradevexPluginType.MultiDownloader;
		}

		#region IBradevexMultiDownloadAlbum Members

		private void MultiDownload(int page, string searchexpr, IBradevexPluginCallback callback)
		{
			GoogleImageSearch search = new GoogleImageSearch();

			search.AllWords.Add(searchexpr);

			// A page holds 8 results, so page n asks for offset n * 8: page 0 starts at 0 and page 1 at 8.
			search.grabData(page * GoogleImageSearch.ITEM_PER_PG);
			// One instance is reused and overwritten for every result, so the callback must copy
			// anything it keeps beyond its own call.
			BradevexImageMatchInfo imageInfo = new BradevexImageMatchInfo();
	
			foreach (GoogleImage image in search.resultList)
			{
				string thumburl = image.ThumbnailURL;
				string filename = Guid.NewGuid().ToString();
				string localthumb = Path.GetTempPath() + Path.GetFileName(filename) + ".jpg";
				if (WebUtils.GetImageFromURL(thumburl, ref localthumb))
				{
					imageInfo.ThumbnailFile = localthumb;
					imageInfo.FullSizeURL = image.Url.ToString();
					imageInfo.SourceURL = image.Url.ToString();
					imageInfo.Description = image.Description;
	                imageInfo.Width = image.Width;
	                imageInfo.Height = image.Height;
                    imageInfo.ImageType = (byte)BradevexPictureType.Front;
	                imageInfo.Source = "Google";
					// A false return from the host stops the loop, so the remaining results on the
					// page are neither downloaded nor reported.
					bool result = callback.NotifyClient(imageInfo);
					if (result == false)
						break;
				}
			}
		}

		public void MultiDownloadAlbum(int page, string artist, string album, IBradevexPluginCallback callback)
		{
			// Artist and album are joined by one space, so "Abba" and "Gold" search for "Abba
			// Gold".
			MultiDownload(page, artist + " " + album, callback);
		}

		#endregion

		#region IBradevexMultiDownloadArtist Members

		public void MultiDownloadArtist(int page, string artist, IBradevexPluginCallback callback)
		{
			MultiDownload(page, artist, callback);
		}

		#endregion
	}
}
