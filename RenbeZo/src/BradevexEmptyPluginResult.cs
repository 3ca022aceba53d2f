using System.Xml.Serialization;
using System.Xml.Schema;

namespace RenbeZo
{
	/// <summary>
	/// Defines properties object class
	/// </summary>
	public class BradevexEmptyPluginResult
	{
		/// <summary>
		/// Selects which XML root toXML returns, "empty" or "cancelled".
		/// </summary>
		private bool cancelled;

		/// <summary>
		/// Allocates memory for internal data members
		/// </summary>
		public BradevexEmptyPluginResult()
		{			
			this.cancelled = false;		
		}

		public BradevexEmptyPluginResult(bool cancelledArg)
		{			
			this.cancelled = cancelledArg;		
		}

		/// <summary>
		/// Helper method to return XML results from releases object
		/// </summary>
		/// <returns></returns>
		public string toXML()
		{
			// The version is written as a literal 2. Keep it in step with FRAMEWORK_VERSION in
			// BradevexPluginResult.
			if (!this.cancelled)
				return "<empty><framework-version>2</framework-version>No data found</empty>";
			else
				return "<cancelled><framework-version>2</framework-version>No data found</cancelled>";
		}
	}
}
