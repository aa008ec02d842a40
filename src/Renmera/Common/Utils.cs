using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Renmera.Common
{
    /// <summary>
    /// Small helpers shared by the service: settings file locations, id lists, enum conversions.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// The folder of the executable.
        /// </summary>
        internal static string GetExeFolder()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// officeapp_srv.ini beside the executable.
        /// </summary>
        public static string GetOfficeAppServerIni()
        {
            return Path.Combine(GetExeFolder(), "officeapp_srv.ini");
        }

        /// <summary>
        /// The folder of the stylesheets: the ini's [Web Service] StylesheetFolder, or the exe's
        /// folder when that is empty.
        /// </summary>
        public static string GetClinicalServerLocation()
        {
            string folder = IniFileUtils.GetIniSetting(GetOfficeAppServerIni(), "Web Service", "StylesheetFolder", "");
            return folder.Length > 0 ? Path.Combine(GetExeFolder(), folder) : GetExeFolder();
        }

        /// <summary>
        /// "1,2,3" gives {1,2,3}; null or "" gives an empty array. Blank items are skipped.
        /// </summary>
        public static int[] IntArrayFromString(string s)
        {
            List<int> result = new List<int>();
            if (!string.IsNullOrEmpty(s))
            {
                foreach (string item in s.Split(','))
                {
                    if (item.Trim().Length > 0)
                        result.Add(int.Parse(item.Trim(), System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// {1,2,3} gives "1,2,3"; null gives "".
        /// </summary>
        public static string CsvStringFromIntArray(int[] values)
        {
            if (values == null)
                return "";
            return string.Join(",", Array.ConvertAll(values, v => v.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }

        public static bool YNToBoolean(string value)
        {
            return string.Equals(value, "Y", StringComparison.OrdinalIgnoreCase);
        }

        public static T NumToEnum<T>(int value)
        {
            return (T)Enum.ToObject(typeof(T), value);
        }

        public static T ConvertStringToEnum<T>(string value)
        {
            return (T)Enum.Parse(typeof(T), value.Trim(), true);
        }

        public static string GetElementValueOrNull(XElement element)
        {
            return element == null ? null : element.Value;
        }

        /// <summary>
        /// Removes the tags and keeps the text; entities such as &amp;nbsp; are left as they are.
        /// </summary>
        public static string RemoveHTMLTags(string html)
        {
            if (html == null)
                return null;
            return Regex.Replace(html, "<[^>]*>", string.Empty);
        }

        /// <summary>
        /// Looks through the members of the enum type of e for one whose TAttr attribute has the
        /// property propName equal to value; on a match e is set to it and true is returned.
        /// </summary>
        public static bool GetEnumWithAttributeOf<TAttr>(string propName, string value, ref Enum e) where TAttr : Attribute
        {
            Type enumType = e.GetType();
            PropertyInfo property = typeof(TAttr).GetProperty(propName);
            if (property == null)
                return false;
            foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                foreach (TAttr attr in field.GetCustomAttributes(typeof(TAttr), false))
                {
                    object attrValue = property.GetValue(attr, null);
                    if (attrValue != null && string.Equals(attrValue.ToString(), value))
                    {
                        e = (Enum)field.GetValue(null);
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
