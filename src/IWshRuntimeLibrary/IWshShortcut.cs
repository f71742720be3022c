namespace IWshRuntimeLibrary
{
    using System.Reflection;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Minimal COM view of the shortcut object, holding only the target path; calls go through
    /// IDispatch, so the DispId must match the COM type.
    /// </summary>
    [DefaultMember("FullName"), Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    public interface IWshShortcut
    {
        string TargetPath
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(1005)]
            get;
            [param: In, MarshalAs(UnmanagedType.BStr)]
            [DispId(1005)]
            set;
        }
    }
}
