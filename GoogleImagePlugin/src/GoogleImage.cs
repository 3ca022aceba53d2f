/*
 * Describes one image search hit. The abstract Result base holds the rank, link, domain and
 * description, and GoogleImage adds the dimensions, the filter settings and a thumbnail link. Each
 * enum uses Any as zero, so a field left unset means no filter. The thumbnail is downloaded only
 * when first requested and then kept for later calls.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Drawing;

namespace GoogleImagePlugin
{
	public abstract class Result
	{
		public int Rank { get; internal set; }
		
		public Uri Url { get; internal set; }
		
		public string Domain { get; internal set; }
		
		public string Description { get; internal set; }
	}
	
	public enum ImageSize
	{
		Any = 0,
		Large,
		Medium,
		Small
	}
	
	public enum ImageFormat
	{
		Any = 0,
		JPG,
		PNG,
		GIF
	}
	
	public enum ImageColor
	{
		Any = 0,
		BlackWhite,
		Greyscale,
		Color
	}
	
	public class GoogleImage : Result
	{
		/// <summary>
		/// Cache filled by GetThumbnailImage. It stays null until a download succeeds, so a failed
		/// fetch is tried again on the next call.
		/// </summary>
		private Image thumbnail;
		
		#region Properties
		public ImageFormat Format { get; internal set; }
		
		public ImageSize Size { get; internal set; }
		
		public ImageColor Color { get; internal set; }
		
		public int Width { get; internal set; }
		public int Height { get; internal set; }
		
		public int FileSize { get; internal set; }
		
		public string ThumbnailURL { get; internal set; }
		
		public int ThumbnailWidth { get; internal set; }
		public int ThumbnailHeight { get; internal set; }
		#endregion

		public bool RelatesTo(string key)
		{
			throw new ApplicationException("This method is not intended to be called in your code.");
		}
		
		public override string ToString()
		{
			StringBuilder result = new StringBuilder();
			
			// Rank is argument 9 but is printed first, so a third hit starts with "3 --> " and its
			// description, followed by one tab-indented line per field.
			result.AppendFormat("{9} --> {0}\n" +
			                    "\tUrl:            {1}\n" +
			                    "\tSize:           {2} X {3}\n" +
			                    "\tThumbnail:      {4}\n" +
			                    "\tThumbnail Size: {5} X {6}\n" +
			                    "\tFormat:         {7}\n" +
			                    "\tDomain:         {8}", 
			                    Description, Url, Width, Height, ThumbnailURL, ThumbnailWidth, ThumbnailHeight, Format, Domain, Rank);
			
			return result.ToString();
		}
		
		private static Image GetImage(string url)
		{
			try 
			{
				WebRequest request = WebRequest.Create(url);
				
				//fetch the image
				using (WebResponse response = request.GetResponse())
				{
					return Image.FromStream(response.GetResponseStream());
				}
			}
			catch (WebException ex)
			{
				// Both catch blocks rethrow as a WebException that carries the URL, so callers
				// handle a single exception type. The ArgumentException comes from
				// Image.FromStream when the bytes are not a readable image.
				throw new WebException(string.Format("Failed to download the image at '{0}'", url), ex);
			}
			catch (ArgumentException ex)
			{
				throw new WebException(string.Format("Failed to retrieve the image at '{0}'", url), ex);
			}
		}
		
		public Image GetThumbnailImage()
		{
			if (thumbnail == null)
			{
				thumbnail = GetImage(ThumbnailURL);
			}
			
			return thumbnail;
		}
	}
}
