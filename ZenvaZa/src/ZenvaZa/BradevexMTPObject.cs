/*
 * Carries a snapshot of one device object to COM clients. BradevexMTPDevice copies the plain
 * values into the properties and calls setInternalObject, which keeps the object's property table
 * and opens an enumerator over it. GetProperty then returns one table entry per call from that
 * shared cursor. The plain properties do not follow later changes on the device.
 */
using System;
using System.Runtime.InteropServices;
using ArgonLibrary;
using System.Collections;

namespace ZenvaZa
{
    [Guid("E8FD4D51-019A-4a51-87C0-C3EF54078735")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Bradevex.MTPObject")]
    public class BradevexMTPObject : IBradevexMTPObject
    {
        /// <summary>
        /// One-pass cursor over the table; it is created in setInternalObject and never reset, so a
        /// second walk needs a new wrapper.
        /// </summary>
        private IDictionaryEnumerator enumerator;
        private Hashtable properties;
        private ArgonObject internalObject;
        /// <summary>
        /// Must run before GetProperty, which otherwise finds no enumerator and throws.
        /// </summary>
        public void setInternalObject(ArgonObject theObject)
        {
            internalObject = theObject;
            properties = internalObject.getProperties();
            enumerator = properties.GetEnumerator();
        }


        #region IBradevexMTPObject Members

        private bool isFolder;
        public bool IsFolder
        {
            get
            {
                return isFolder;
            }
            set
            {
                isFolder = value;
            }
        }

        private string fileName;
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }

        private string friendlyName;
        public string FriendlyName
        {
            get
            {
                return friendlyName;
            }
            set
            {
                friendlyName = value;
            }
        }

        private string objectID;
        public string ObjectID
        {
            get
            {
                return objectID;
            }
            set
            {
                objectID = value;
            }
        }

        private int objectLevel;
        public int ObjectLevel
        {
            get
            {
                return objectLevel;
            }
            set
            {
                objectLevel = value;
            }
        }

        private int size;
        public int Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }

        /// <summary>
        /// Returns the next entry as strings, in the table's own unspecified order; after the last
        /// entry, both outputs are "" on this and every later call.
        /// </summary>
        public void GetProperty(out string Key, out string Value)
        {
            if (enumerator.MoveNext())
            {
                Key = enumerator.Key.ToString();
                Value = enumerator.Value.ToString();
            }
            else
            {
                Key = "";
                Value = "";
            }
        }

        private string parentID;
        public string ParentID
        {
            get
            {
                return parentID;
            }
            set
            {
                parentID= value;
            }
        }

        #endregion
    }
}
