/*
 * Static helpers shared by the device code: millisecond time formatting, an in-place list shuffle,
 * parsing of the device's date strings, wrapping a string in a PROPVARIANT, and zero-padding track
 * numbers. No method keeps state between calls.
 */
namespace ArgonLibrary
{
    using System;
    using System.Collections.Generic;
    using PortableDeviceApiLib;
    using PortableDeviceTypesLib;
    using System.Runtime.InteropServices;

    //==== <summary>
    //==== Common helper routines.
    //==== </summary>
    [ComVisible(false)]
    public class ArgonUtilities
    {
        /// <summary>
        /// Durations here are in milliseconds.
        /// </summary>
        private static int ONE_HOUR = 3600000;
        private static int ONE_MINUTE = 60000;
        private static int ONE_SECOND = 1000;
        //==== <summary>
        //==== Useful milliseconds to seconds
        //==== </summary>
        public static int millisecondsToSeconds(int milli)
        {
            return milli / ONE_SECOND;
        }

        /// <summary>
        /// Splits into hours, minutes and seconds and pads each part below 10 with a zero, e.g.
        /// 3725000 gives hours 1, minutes 2, seconds 5 and so "01:02:05"; hours of 100 or more
        /// print with all their digits.
        /// </summary>
        public static string formatTrackLength(int milliseconds)
        {
            int hours = milliseconds / ONE_HOUR;
            int remainder = milliseconds % ONE_HOUR;
            int minutes = remainder / ONE_MINUTE;
            // Taking this remainder from the full value gives the same result as from the hour
            // remainder, because an hour is a whole number of minutes.
            remainder = milliseconds % ONE_MINUTE;
            int seconds = remainder / ONE_SECOND;

            String result = "";
            if (hours < 10)
            {
                result = result + "0" + hours.ToString();
            }
            else
            {
                result = result + hours.ToString();
            }

            if (minutes < 10)
            {
                result = result + ":0" + minutes.ToString();
            }
            else
            {
                result = result + ":" + minutes.ToString();
            }

            //==== tidy up the seconds too
            if (seconds < 10)
            {
                result = result + ":0" + seconds.ToString();
            }
            else
            {
                result = result + ":" + seconds.ToString();
            }

            return result;
        }

        // *-------------------------------------------------------
        // * This will randomise a list...
        // *-------------------------------------------------------
        public static List<T> randomiseList<T>(List<T> list)
        {
            // The input list is consumed: each pass moves one random element to the result, shifts
            // the later elements down one slot and removes the last slot, so the caller's list
            // ends empty and every element appears once in the result.
            Random random = new Random();
            List<T> returnList = new List<T>();

            while (list.Count > 0)
            {
                int theIndex = random.Next(0, list.Count);

                returnList.Add(list[theIndex]);
                for (int i = theIndex + 1; i < list.Count; i++)
                {
                    list[i - 1] = list[i];
                }
                if (list.Count > 0)
                    list.RemoveAt(list.Count - 1);
            }
            return returnList;
        }

        // *-------------------------------------------------------
        // * This will parse a DateTime value thats been returned as
        // * a Argon style string from the device...
        // * Returns the current time if the string cannot be parsed.
        // *-------------------------------------------------------
        public static DateTime parseArgonDateStr(String str)
        {
            // The device form uses "_" in place of "/", "X" in place of ":" and may end in ".zhs";
            // these are undone before parsing, which follows the current culture. A null str
            // throws here, outside the try.
            String inStr = str.Replace(".zhs", "");
            inStr = inStr.Replace("X", ":");
            inStr = inStr.Replace("_", "/");


            try
            {
                return DateTime.Parse(inStr);
            }
            catch (Exception)
            {
                return DateTime.Now;
            }

        }

        //==== <summary>
        //==== Useful routine to convert a string value into a PROPVARIANT
        //==== </summary>

        public static void StringToPropVariant(
            string value,
            out tag_inner_PROPVARIANT propvarValue
            )
        {
            // The values object serves only as a converter: the string is stored under the object
            // ID key so that GetValue can hand it back as a PROPVARIANT.
            IPortableDeviceValues pdValues = (IPortableDeviceValues)new PortableDeviceValuesClass();

            pdValues.SetStringValue(ref PortableDevicePKeys.WPD_OBJECT_ID, value);
            pdValues.GetValue(ref PortableDevicePKeys.WPD_OBJECT_ID, out propvarValue);
        }

        //==== <summary>
        //==== Pad the track number with a leading zero below 10.
        //==== </summary>
        public static String formatTrackNumber(int trackNumber)
        {

            // Any value under 10 gets the zero, so 7 gives "07" and -1 gives "0-1".
            if (trackNumber < 10)
            {
                return "0" + trackNumber.ToString();
            }
            return trackNumber.ToString();
        }

    }
}
