// STAND-IN (stubs/PortableDevice): a portable device that is a folder on disk.
//  - The device id is the folder's path. Its own properties come from device.xml in it:
//      <device friendlyName="..." model="..." manufacturer="..." serialNumber="..." batteryLevel="80" />
//  - It has one storage, "STORAGE", whose capacity, free space and file system are the disk's.
//  - Its objects are the files and folders below, with ids kept in .portabledevice.xml, the
//    stand-in's own file, together with every property a transfer, a rename or a new object sets
//    (a playlist's references too). Content types and formats come from the file's kind; audio
//    objects report track 0 until one is set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using PortableDeviceTypesLib;

namespace PortableDeviceApiLib
{
    class FolderDevice : IPortableDeviceCapabilities, IPortableDeviceContent, IPortableDeviceProperties, IPortableDeviceResources
    {
        public const string DeviceId = "DEVICE", StorageId = "STORAGE", InfoFile = "device.xml", StateFile = ".portabledevice.xml";

        private class Entry
        {
            public string Id, Path, Persistent;
            public PortableDeviceValuesClass Kept = new PortableDeviceValuesClass();
        }

        private readonly string root;
        private readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();
        private int next = 1;

        public FolderDevice(string folder)
        {
            if (!Directory.Exists(folder))
                throw new COMException("No device " + folder, unchecked((int)0x80070002));
            root = Path.GetFullPath(folder);
            Sync();
        }

        #region state

        /// <summary>
        /// The ids and kept properties as the state file holds them now (another handle on the
        /// same device may have changed them).
        /// </summary>
        private void Load()
        {
            entries.Clear();
            string state = Path.Combine(root, StateFile);
            if (!File.Exists(state))
                return;
            XElement saved = XElement.Load(state);
            next = (int)saved.Attribute("next");
            foreach (XElement e in saved.Elements("object"))
            {
                Entry entry = new Entry { Id = (string)e.Attribute("id"), Path = (string)e.Attribute("path"), Persistent = (string)e.Attribute("persistent") };
                foreach (XElement p in e.Elements("property"))
                    entry.Kept.Set(Keys.Key(new Guid((string)p.Attribute("fmtid")), (uint)p.Attribute("pid")), Load(p));
                entries[entry.Id] = entry;
            }
        }

        private static object Load(XElement p)
        {
            string text = p.Value;
            switch ((string)p.Attribute("type"))
            {
                case "guid": return new Guid(text);
                case "date": return DateTime.FromOADate(double.Parse(text, System.Globalization.CultureInfo.InvariantCulture));
                case "ui4": return uint.Parse(text);
                case "ui8": return ulong.Parse(text);
                case "float": return float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                case "bool": return bool.Parse(text);
                case "refs":
                    PortableDevicePropVariantCollectionClass refs = new PortableDevicePropVariantCollectionClass();
                    refs.Values.AddRange(p.Elements("ref").Select(r => (object)r.Value));
                    return refs;
            }
            return text;
        }

        private static XElement Save(_tagpropertykey key, object value)
        {
            XElement p = new XElement("property", new XAttribute("fmtid", key.fmtid), new XAttribute("pid", key.pid));
            if (value is PortableDevicePropVariantCollectionClass)
                p.Add(new XAttribute("type", "refs"), ((PortableDevicePropVariantCollectionClass)value).Values.Select(v => new XElement("ref", v)));
            else if (value is DateTime)
                p.Add(new XAttribute("type", "date"), ((DateTime)value).ToOADate().ToString("R", System.Globalization.CultureInfo.InvariantCulture));
            else if (value is float)
                p.Add(new XAttribute("type", "float"), ((float)value).ToString("R", System.Globalization.CultureInfo.InvariantCulture));
            else
                p.Add(new XAttribute("type", value is Guid ? "guid" : value is uint ? "ui4" : value is ulong ? "ui8" : value is bool ? "bool" : "string"), value);
            return p;
        }

        private void Save()
        {
            new XElement("device", new XAttribute("next", next), entries.Values.OrderBy(e => e.Path, StringComparer.Ordinal).Select(e =>
                new XElement("object", new XAttribute("id", e.Id), new XAttribute("path", e.Path), new XAttribute("persistent", e.Persistent),
                    e.Kept.Values.Select(v => Save(v.Key, v.Value))))).Save(Path.Combine(root, StateFile));
        }

        private string Full(string path)
        {
            return Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar));
        }

        private Entry Add(string path)
        {
            Entry entry = new Entry { Id = "o" + next++, Path = path, Persistent = Guid.NewGuid().ToString() };
            entries[entry.Id] = entry;
            return entry;
        }

        /// <summary>
        /// Objects for what is on disk now: new files get new ids, vanished ones lose theirs.
        /// </summary>
        private void Sync()
        {
            Load();
            HashSet<string> onDisk = new HashSet<string>();
            foreach (string full in Directory.GetFileSystemEntries(root, "*", SearchOption.AllDirectories))
            {
                string path = full.Substring(root.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
                if (path != InfoFile && path != StateFile && !path.StartsWith(".partial"))
                    onDisk.Add(path);
            }
            bool changed = false;
            foreach (Entry gone in entries.Values.Where(e => !onDisk.Contains(e.Path)).ToList())
                changed = entries.Remove(gone.Id);
            HashSet<string> known = new HashSet<string>(entries.Values.Select(e => e.Path));
            foreach (string path in onDisk.Where(p => !known.Contains(p)).OrderBy(p => p, StringComparer.Ordinal))
            {
                Add(path);
                changed = true;
            }
            if (changed || !File.Exists(Path.Combine(root, StateFile)))
                Save();
        }

        private Entry Find(string id)
        {
            Sync();
            Entry entry;
            if (id == null || !entries.TryGetValue(id, out entry))
                throw new COMException("Element not found: " + id, unchecked((int)0x80070490));
            return entry;
        }

        /// <summary>
        /// The folder (relative path, "" for the storage) that a parent id stands for.
        /// </summary>
        private string FolderOf(string parentId)
        {
            if (parentId == StorageId)
                return string.Empty;
            Entry parent = Find(parentId);
            if (!Directory.Exists(Full(parent.Path)))
                throw new COMException("Not a folder: " + parentId, unchecked((int)0x80070057));
            return parent.Path;
        }

        private string ParentOf(Entry entry)
        {
            int slash = entry.Path.LastIndexOf('/');
            if (slash < 0)
                return StorageId;
            string folder = entry.Path.Substring(0, slash);
            return entries.Values.First(e => e.Path == folder).Id;
        }

        #endregion

        #region capabilities

        /// <summary>
        /// Only the storage category gives an id, the single storage. Any other category GUID,
        /// including the all-categories one, gives an empty collection, whereas a real device lists
        /// its functional objects for that category.
        /// </summary>
        public void GetFunctionalObjects(ref Guid Category, out IPortableDevicePropVariantCollection ppObjectIDs)
        {
            PortableDevicePropVariantCollectionClass ids = new PortableDevicePropVariantCollectionClass();
            if (Category == Keys.FUNCTIONAL_CATEGORY_STORAGE)
                ids.Values.Add(StorageId);
            ppObjectIDs = ids;
        }

        public void GetSupportedFormats(ref Guid ContentType, out IPortableDevicePropVariantCollection ppFormats)
        {
            PortableDevicePropVariantCollectionClass formats = new PortableDevicePropVariantCollectionClass();
            Guid contentType = ContentType;
            formats.Values.AddRange(Keys.Formats.Where(f => f.Value[1] == contentType).Select(f => (object)f.Value[0]).Distinct());
            ppFormats = formats;
        }

        public void GetSupportedFormatProperties(ref Guid Format, out IPortableDeviceKeyCollection ppKeys)
        {
            PortableDeviceKeyCollectionClass keys = new PortableDeviceKeyCollectionClass();
            Guid format = Format;
            if (Keys.Formats.Any(f => f.Value[0] == format && f.Value[1] == Keys.CONTENT_TYPE_AUDIO))
                keys.Keys.AddRange(Keys.AudioProperties);
            ppKeys = keys;
        }

        #endregion

        #region content

        private class Children : IEnumPortableDeviceObjectIDs
        {
            public Queue<string> Ids;

            /// <summary>
            /// cObjects is ignored. Each call hands back at most one id and sets pcFetched to 1, or
            /// to 0 with a null id once the queue is empty, whereas the real enumerator can fetch
            /// up to cObjects ids in one call.
            /// </summary>
            public void Next(uint cObjects, out string pObjIDs, ref uint pcFetched)
            {
                pObjIDs = Ids.Count > 0 ? Ids.Dequeue() : null;
                pcFetched = pObjIDs == null ? 0u : 1u;
            }
        }

        public void EnumObjects(uint dwFlags, string pszParentObjectID, IPortableDeviceValues pFilter, out IEnumPortableDeviceObjectIDs ppenum)
        {
            Sync();
            IEnumerable<string> ids;
            if (pszParentObjectID == DeviceId)
                ids = new string[] { StorageId };
            else if (pszParentObjectID == StorageId || Directory.Exists(Full(Find(pszParentObjectID).Path)))
            {
                string folder = pszParentObjectID == StorageId ? string.Empty : Find(pszParentObjectID).Path + "/";
                ids = entries.Values.Where(e => e.Path.StartsWith(folder) && e.Path.IndexOf('/', folder.Length) < 0)
                    .OrderBy(e => e.Path, StringComparer.Ordinal).Select(e => e.Id);
            }
            else
                ids = new string[0];
            ppenum = new Children { Ids = new Queue<string>(ids) };
        }

        public void Properties(out IPortableDeviceProperties ppProperties)
        {
            ppProperties = this;
        }

        public void Transfer(out IPortableDeviceResources ppResources)
        {
            ppResources = this;
        }

        /// <summary>
        /// A new object under the parent, named by its original file name: a folder, or a file
        /// with the data written through the stream. Its properties are kept.
        /// </summary>
        private Entry Create(PortableDeviceValuesClass values, bool folder, byte[] data)
        {
            string parent = FolderOf((string)values.Get(Keys.OBJECT_PARENT_ID));
            string name = (string)values.Get(Keys.OBJECT_ORIGINAL_FILE_NAME) ?? (string)values.Get(Keys.OBJECT_NAME);
            string path = parent.Length == 0 ? name : parent + "/" + name;
            if (folder)
                Directory.CreateDirectory(Full(path));
            else
                File.WriteAllBytes(Full(path), data);
            foreach (Entry replaced in entries.Values.Where(e => e.Path == path).ToList())
                entries.Remove(replaced.Id);
            Entry entry = Add(path);
            foreach (KeyValuePair<_tagpropertykey, object> value in values.Values)
                if (!Keys.Derived(value.Key))
                    entry.Kept.Set(value.Key, value.Value);
            Save();
            return entry;
        }

        public void CreateObjectWithPropertiesOnly(IPortableDeviceValues pValues, ref string ppszObjectID)
        {
            PortableDeviceValuesClass values = (PortableDeviceValuesClass)pValues;
            object contentType = values.Get(Keys.OBJECT_CONTENT_TYPE);
            ppszObjectID = Create(values, contentType is Guid && (Guid)contentType == Keys.CONTENT_TYPE_FOLDER, new byte[0]).Id;
        }

        public void CreateObjectWithPropertiesAndData(IPortableDeviceValues pValues, out IStream ppData, ref uint pdwOptimalWriteBufferSize, ref string ppszCookie)
        {
            PortableDeviceValuesClass values = (PortableDeviceValuesClass)pValues;
            FolderOf((string)values.Get(Keys.OBJECT_PARENT_ID));
            // The write buffer size is fixed at 4096 rather than chosen by a driver, and
            // ppszCookie is never assigned, so the caller gets back whatever it passed in.
            pdwOptimalWriteBufferSize = 4096;
            ppData = new DeviceStream(new MemoryStream(), written => Create(values, false, written));
        }

        public void Delete(uint dwOptions, IPortableDevicePropVariantCollection pObjectIDs, ref IPortableDevicePropVariantCollection ppResults)
        {
            foreach (object id in ((PortableDevicePropVariantCollectionClass)pObjectIDs).Values)
            {
                string full = Full(Find((string)id).Path);
                if (Directory.Exists(full))
                    Directory.Delete(full, dwOptions == 1);
                else
                    File.Delete(full);
                // Each deleted object adds a VT_BOOL true to the results, and only when the caller
                // passed a collection in. The real call reports a VT_ERROR result for each object.
                // Here, an unknown id throws from Find and stops the loop, leaving earlier
                // deletions done.
                tag_inner_PROPVARIANT done = Variant.From(true);
                if (ppResults != null)
                    ppResults.Add(ref done);
            }
            Sync();
        }

        #endregion

        #region properties

        /// <summary>
        /// pKeys is ignored: every property the stub knows for the object comes back, whereas the
        /// real call returns only the keys asked for, or all of them when pKeys is null.
        /// </summary>
        public void GetValues(string pszObjectID, IPortableDeviceKeyCollection pKeys, out IPortableDeviceValues ppValues)
        {
            PortableDeviceValuesClass values = new PortableDeviceValuesClass();
            values.Set(Keys.OBJECT_ID, pszObjectID);
            if (pszObjectID == DeviceId)
            {
                values.Set(Keys.OBJECT_PARENT_ID, string.Empty);
                values.Set(Keys.OBJECT_CONTENT_TYPE, Keys.CONTENT_TYPE_FUNCTIONAL_OBJECT);
                string info = Path.Combine(root, InfoFile);
                XElement device = File.Exists(info) ? XElement.Load(info) : new XElement("device");
                foreach (XAttribute a in device.Attributes())
                {
                    _tagpropertykey key;
                    if (Keys.DeviceInfo.TryGetValue(a.Name.LocalName, out key))
                        values.Set(key, a.Name.LocalName == "batteryLevel" ? (object)uint.Parse(a.Value) : a.Value);
                }
            }
            else if (pszObjectID == StorageId)
            {
                DriveInfo drive = DriveInfo.GetDrives().Where(d => root.StartsWith(d.RootDirectory.FullName))
                    .OrderByDescending(d => d.RootDirectory.FullName.Length).First();
                values.Set(Keys.OBJECT_PARENT_ID, DeviceId);
                values.Set(Keys.OBJECT_NAME, "Storage");
                values.Set(Keys.OBJECT_CONTENT_TYPE, Keys.CONTENT_TYPE_FUNCTIONAL_OBJECT);
                values.Set(Keys.STORAGE_CAPACITY, (ulong)drive.TotalSize);
                values.Set(Keys.STORAGE_FREE_SPACE_IN_BYTES, (ulong)drive.AvailableFreeSpace);
                values.Set(Keys.STORAGE_FILE_SYSTEM_TYPE, drive.DriveFormat);
            }
            else
            {
                Entry entry = Find(pszObjectID);
                string full = Full(entry.Path);
                bool folder = Directory.Exists(full);
                string file = Path.GetFileName(full);
                Guid[] kind = folder ? new Guid[] { Keys.FORMAT_PROPERTIES_ONLY, Keys.CONTENT_TYPE_FOLDER } : Keys.Kind(file);
                values.Set(Keys.OBJECT_PARENT_ID, ParentOf(entry));
                values.Set(Keys.OBJECT_NAME, folder ? file : Path.GetFileNameWithoutExtension(file));
                values.Set(Keys.OBJECT_PERSISTENT_UNIQUE_ID, entry.Persistent);
                values.Set(Keys.OBJECT_ORIGINAL_FILE_NAME, file);
                values.Set(Keys.OBJECT_FORMAT, kind[0]);
                values.Set(Keys.OBJECT_CONTENT_TYPE, kind[1]);
                values.Set(Keys.OBJECT_SIZE, folder ? 0UL : (ulong)new FileInfo(full).Length);
                values.Set(Keys.OBJECT_DATE_MODIFIED, folder ? Directory.GetLastWriteTime(full) : File.GetLastWriteTime(full));
                // A player's music objects carry a track number: 0 until one is set.
                if (kind[1] == Keys.CONTENT_TYPE_AUDIO)
                    values.Set(Keys.MUSIC_TRACK, 0u);
                foreach (KeyValuePair<_tagpropertykey, object> kept in entry.Kept.Values)
                    values.Set(kept.Key, kept.Value);
            }
            ppValues = values;
        }

        /// <summary>
        /// Keeps the values; a new original file name renames the file or folder.
        /// </summary>
        public void SetValues(string pszObjectID, IPortableDeviceValues pValues, out IPortableDeviceValues ppResults)
        {
            Entry entry = Find(pszObjectID);
            foreach (KeyValuePair<_tagpropertykey, object> value in ((PortableDeviceValuesClass)pValues).Values)
            {
                if (value.Key.Equals(Keys.OBJECT_ORIGINAL_FILE_NAME))
                {
                    int slash = entry.Path.LastIndexOf('/');
                    string path = entry.Path.Substring(0, slash + 1) + (string)value.Value;
                    if (Directory.Exists(Full(entry.Path)))
                        Directory.Move(Full(entry.Path), Full(path));
                    else
                        File.Move(Full(entry.Path), Full(path));
                    foreach (Entry below in entries.Values.Where(e => e.Path.StartsWith(entry.Path + "/")))
                        below.Path = path + below.Path.Substring(entry.Path.Length);
                    entry.Path = path;
                }
                else if (!Keys.Derived(value.Key))
                    entry.Kept.Set(value.Key, value.Value);
            }
            Save();
            // ppResults comes back empty rather than holding a result for each property that was
            // set.
            ppResults = new PortableDeviceValuesClass();
        }

        #endregion

        /// <summary>
        /// key and dwMode are ignored. Whatever resource or access mode is asked for, the stream
        /// starts with the object's whole file, read into memory when this call is made.
        /// </summary>
        public void GetStream(string pszObjectID, ref _tagpropertykey key, uint dwMode, ref uint pdwOptimalBufferSize, out IStream ppStream)
        {
            pdwOptimalBufferSize = 4096;
            ppStream = new DeviceStream(new MemoryStream(File.ReadAllBytes(Full(Find(pszObjectID).Path))), null);
        }
    }
}
