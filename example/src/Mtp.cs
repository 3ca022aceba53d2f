/*
 * Runs one action against an MTP device added by the id given as DEVICE-FOLDER. Run adds the
 * device and returns 1 if none is connected. Otherwise it makes device 0 active, fetches it and
 * dispatches on the action. Only send registers the Progress object, so progress lines appear for
 * uploads alone. Every action ends with a "done" line, and the exit code is 0 whenever a device
 * was connected.
 */
using System;
using System.IO;
using ArgonLibrary;
using ZenvaZa;

namespace Example
{
    /// <summary>
    /// mtp DEVICE-FOLDER info | list OBJECT LEVELS | send PARENT FILE ARTIST TITLE | get OBJECT FOLDER |
    ///     mkdir PARENT NAME | rename OBJECT NAME | delete OBJECT | icon FOLDER   (J25-J28)
    /// OBJECT and PARENT are object ids as list prints them ("STORAGE" is the storage).
    /// </summary>
    static class Mtp
    {
        /// <summary>
        /// Prints each progress report as current/max, with no state kept between calls.
        /// </summary>
        class Progress : IBradevexNotificationObject
        {
            public void NotifyClient(int currentValue, int maxValue)
            {
                Console.WriteLine("progress {0}/{1}", currentValue, maxValue);
            }
        }

        public static int Run(string[] args)
        {
            ZenvaZa.ZenvaZa zen = new ZenvaZa.ZenvaZa();
            zen.AddDeviceByKnownId(args[0]);
            // The result of AddDeviceByKnownId is not checked; AnyConnectedDevices is the only
            // test that the id gave a device.
            if (!zen.AnyConnectedDevices())
            {
                Console.WriteLine("no device at " + args[0]);
                return 1;
            }
            // Index 0 is made active before getActiveDevice, and the device it returns is used by
            // every action below.
            zen.SetActiveDevice(0);
            BradevexMTPDevice device = zen.getActiveDevice();
            switch (args[1])
            {
                case "info":
                    Console.WriteLine("{0} ({1} by {2}), serial {3}, battery {4}%, id {5}", device.FriendlyName, device.ModelName,
                        device.ManufacturerName, device.SerialNumber, device.BatteryLevel, device.DeviceID);
                    Console.WriteLine("capacity {0} KB, free {1} KB, file system {2}", device.DeviceCapacity, device.DeviceFreeSpace, device.DeviceFileSystem);
                    for (int i = 0; i < device.StoragesCount(); i++)
                        Console.WriteLine("storage {0}: {1}", i, device.StorageName(i));
                    for (int i = 0; i < device.SupportedAudioFormatsCount(); i++)
                        Console.WriteLine("audio format: {0}", device.SupportedAudioFormat(i));
                    break;
                case "list":
                    // EnumerateFolder fills the device's object list starting from OBJECT, with
                    // args[3] parsed as the level count; ObjectsCount and GetObject then read that
                    // list by index.
                    device.EnumerateFolder(args[2], int.Parse(args[3]));
                    for (int i = 0; i < device.ObjectsCount(); i++)
                    {
                        BradevexMTPObject item = device.GetObject(i);
                        Console.WriteLine("{0}\tlevel {1}\t{2}\t{3}\t{4}\t{5} bytes\tparent {6}", item.ObjectID, item.ObjectLevel, item.FriendlyName,
                            item.FileName, item.IsFolder ? "folder" : "file", item.Size, item.ParentID);
                        string key, value;
                        // Each GetProperty call yields the next key/value pair, and the loop stops
                        // at the first empty key.
                        for (item.GetProperty(out key, out value); key.Length > 0; item.GetProperty(out key, out value))
                            Console.WriteLine("\t{0} = {1}", key, value);
                    }
                    break;
                case "send":
                    BradevexTransferObject transfer = new BradevexTransferObject();
                    string extension = Path.GetExtension(args[3]).ToLowerInvariant();
                    // The extension is lowercased first, so the match ignores case; e.g.
                    // "song.MP3" gives ".mp3", which leaves the image format at iftUnknown, so the
                    // transfer type is ttAudio with aftMP3.
                    transfer.ImageFormat = extension == ".jpg" || extension == ".jpeg" ? ImageFormatTypes.iftJPEG : extension == ".png" ? ImageFormatTypes.iftPNG
                        : extension == ".bmp" ? ImageFormatTypes.iftBMP : ImageFormatTypes.iftUnknown;
                    transfer.TransferType = transfer.ImageFormat != ImageFormatTypes.iftUnknown ? DataTransferTypes.ttImage : DataTransferTypes.ttAudio;
                    // AudioFormat is set for images too; a file such as ".ogg" is sent as ttAudio
                    // with aftUnknown.
                    transfer.AudioFormat = extension == ".mp3" ? AudioFormatTypes.aftMP3 : extension == ".wma" ? AudioFormatTypes.aftWMA : AudioFormatTypes.aftUnknown;
                    transfer.Artist = args[4];
                    transfer.Title = args[5];
                    device.SetNotificationObject(new Progress());
                    // The library takes a Windows path (run with MONO_IOMAP=all).
                    device.TransferToDevice(args[2], Path.GetFullPath(args[3]).Replace('/', '\\'), transfer);
                    break;
                case "get":
                    // A separator is appended so that the folder path always ends with one, as it
                    // does for icon below.
                    device.TransferFromDevice(args[2], Path.GetFullPath(args[3]) + Path.DirectorySeparatorChar);
                    break;
                case "mkdir":
                    Console.WriteLine(device.CreateFolder(args[2], args[3]));
                    break;
                case "rename":
                    device.RenameObject(args[2], args[3]);
                    break;
                case "delete":
                    device.DeleteObject(args[2]);
                    // ObjectExists is checked on the same id after the delete, so the line shows
                    // whether the object is gone.
                    Console.WriteLine("exists: {0}", device.ObjectExists(args[2]));
                    break;
                case "icon":
                    Console.WriteLine(device.GetDeviceIcon(Path.GetFullPath(args[2]) + Path.DirectorySeparatorChar));
                    break;
            }
            Console.WriteLine(args[1] + " done");
            return 0;
        }
    }
}
