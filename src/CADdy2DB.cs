/*
 * Reads and writes Windows INI files through the Win32 private-profile functions, and holds a
 * debug helper for CADdy model objects. Each INI read fills a space-padded string buffer and
 * splits it on null characters. PrintDebug casts its argument to the component interface before
 * its try block, and the catch prints an exception's message to the debug output.
 */
using System;
using System.Windows.Forms;

using ACIS = CADDYACISLib;
using COMPONENT = CADDYCOMPONENTLib;
using CADDYDATATYPESLib;
using CADDYENGINE = CADDYLib;
using CADDYFRAMELib;
using DIMENSION = CADDYDIMENSIONLib;
using MODEL = CADDYMODELLib;
using PARTS = CADDYPARTSLib;
using LVUI = CADDYUILib;


namespace CADdyAddIn
{
    class COMUtils
    {
        static internal void PrintDebug(MODEL.ICADdyObject obj)
        {
            COMPONENT.ICADdyComponent componentObj = (COMPONENT.ICADdyComponent)obj;
            try
            {
          }
          catch (Exception ex)
          {
            System.Diagnostics.Debug.Print(ex.Message);
          }
        }

    } /* class COMUtils */
} /* namespace CADdyAddIn */

internal class IniFile
{
    [System.Runtime.InteropServices.DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileStringW", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    static private extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, string lpReturnString, int nSize, string lpFilename);

    [System.Runtime.InteropServices.DllImport("KERNEL32.DLL", EntryPoint = "WritePrivateProfileStringW", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    static private extern int WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFilename);

    /// <summary>
    /// With a null section, GetPrivateProfileString lists every section name, each ending in a
    /// null, with one more null after the last. For example, "A\0B\0\0" plus the leftover spaces
    /// splits into "A", "B", "" and the padding, so removing the last two entries leaves "A" and
    /// "B".
    /// </summary>
    static public System.Collections.Generic.List<string> GetCategories(string iniFile)
    {
        string returnString = new string(' ', 65536);
        GetPrivateProfileString(null, null, null, returnString, 65536, iniFile);
        var list = new System.Collections.Generic.List<string>(returnString.Split('\0'));
        list.RemoveRange(list.Count - 2, 2);
        return list;

    }
    
    /// <summary>
    /// Uses the same double-null list layout as GetCategories, but with a null key, so it lists the
    /// key names of one section.
    /// </summary>
    static public System.Collections.Generic.List<string> GetKeys(string iniFile, string category)
    {
        string returnString = new string(' ', 32768);
        GetPrivateProfileString(category, null, null, returnString, 32768, iniFile);
        var list = new System.Collections.Generic.List<string>(returnString.Split('\0'));
        list.RemoveRange(list.Count - 2, 2);
        return list;
    }
    
    static public string GetIniFileString(string iniFile, string category, string key, string defaultValue)
    {
        string returnValue = new string(' ', 2048);
        GetPrivateProfileString(category, key, defaultValue, returnValue, returnValue.Length, iniFile);
        // Only the text before the first null is the value; the rest of the 2048-character buffer
        // is padding.
        return returnValue.Split('\0')[0];
    }
    
    static public void SetIniFileString(string iniFile, string category, string key, string value)
    {
        // The return value of WritePrivateProfileString is not checked.
        WritePrivateProfileString(category, key, value, iniFile);
    }

}
