namespace RenbeZo
{
	/// <summary>
	/// Constants valid for ConfigurePlugin return value
	/// </summary>
	public static class BradevexPluginConstants
	{
		/// <summary>
		/// User accepted the dialog box
		/// </summary>
		public const int PLUGIN_CONFIG_OK = 0;

		/// <summary>
		/// User cancelled dialog box
		/// </summary>
		public const int PLUGIN_CONFIG_CANCEL = 1;
	};


	/// <summary>
	/// Returns one of the BradevexPluginConstants values.
	/// </summary>
	public interface IBradevexConfigurePlugin
	{
		/// <summary>
		/// Returns PLUGIN_CONFIG_OK (0) when the dialog is accepted, or PLUGIN_CONFIG_CANCEL (1)
		/// when it is cancelled.
		/// </summary>
		int ConfigurePlugin();
	}
}
