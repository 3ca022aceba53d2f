using System.Collections.Generic;
using System.Xml.Linq;
using RenbeZo;

namespace BackEnd.Tests
{
    /// <summary>
    /// The client program's side of the plugin manager: it creates the manager on the plugins
    /// folder, finds a plugin by name, and receives image matches.
    /// </summary>
    static class Client
    {
        public static BradevexPluginManager Manager(out int index, string pluginName)
        {
            StandIn.Start();
            BradevexPluginManager manager = new BradevexPluginManager();
            manager.Initialize(Paths.Plugins);
            index = -1;
            for (int i = 0; i < manager.PluginCount(); i++)
                if (manager.GetPlugin(i).PluginName == pluginName)
                    index = i;
            return manager;
        }

        /// <summary>
        /// The (id, data) of every item of a search's XML.
        /// </summary>
        public static List<KeyValuePair<string, string>> Items(string searchXml)
        {
            List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
            foreach (XElement result in XDocument.Parse(searchXml).Root.Element("results").Elements("result"))
                items.Add(new KeyValuePair<string, string>((string)result.Element("id"), (string)result.Element("data")));
            return items;
        }
    }

    /// <summary>
    /// Keeps every match it is handed and answers true for the first "Accept" of them.
    /// </summary>
    class RecordingCallback : IBradevexPluginCOMCallback
    {
        public List<IBradevexImageMatchInfoCOM> Matches = new List<IBradevexImageMatchInfoCOM>();
        public int Accept = int.MaxValue;

        public bool NotifyClient(IBradevexImageMatchInfoCOM imageMatch)
        {
            Matches.Add(imageMatch);
            return Matches.Count < Accept;
        }
    }
}
