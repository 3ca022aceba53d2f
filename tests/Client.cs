using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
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
        /// Sets one of a plugin's settings (the "Default" of its settings class, in the plugin's
        /// own assembly) and returns the value it had.
        /// </summary>
        public static object Setting(BradevexPluginManager manager, int index, string settingsClass, string name, object value)
        {
            Assembly plugin = Assembly.LoadFile(manager.GetPlugin(index).Filename);
            object settings = plugin.GetType(settingsClass).GetProperty("Default").GetValue(null, null);
            PropertyInfo property = settings.GetType().GetProperty(name);
            object old = property.GetValue(settings, null);
            property.SetValue(settings, value, null);
            return old;
        }

        /// <summary>
        /// A started timer that, on the message loop of the dialog about to open, hands the first
        /// open form to the action, once. Dispose it after the call that shows the dialog.
        /// </summary>
        public static Timer WhenAFormOpens(Action<Form> action)
        {
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                if (Application.OpenForms.Count == 0)
                    return;
                timer.Stop();
                action(Application.OpenForms[0]);
            };
            timer.Start();
            return timer;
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
