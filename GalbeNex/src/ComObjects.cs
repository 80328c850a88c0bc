using System.Runtime.InteropServices;

namespace GalbeNex
{
    /// <summary>
    /// Releases Outlook's COM objects. Marshal throws ArgumentException for an object that is not
    /// a COM object, so only real COM objects are handed to it.
    /// </summary>
    static class ComObjects
    {
        public static int Release(object o)
        {
            return Marshal.IsComObject(o) ? Marshal.ReleaseComObject(o) : 0;
        }

        public static int FinalRelease(object o)
        {
            return Marshal.IsComObject(o) ? Marshal.FinalReleaseComObject(o) : 0;
        }
    }
}
