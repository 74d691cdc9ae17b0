namespace IWshRuntimeLibrary {
    using System.Reflection;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Exposes the name of an arbitrary shortcut file target to the external application.
    /// </summary>
    [ComImport()]
    [DefaultMemberAttribute("FullName")]
    [GuidAttribute("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifierAttribute()]
    public interface IWshShortcut {
        
        /// <summary>
        /// Full path of the shortcut file object.
        /// </summary>
        [DispIdAttribute(0)]
        string FullName {
            // DispId 0 is the dispatch default member, matching DefaultMemberAttribute, so reading
            // the object's default value returns FullName.
            [DispIdAttribute(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// The shortcut file description.
        /// </summary>
        [DispIdAttribute(1001)]
        string Description {
            [DispIdAttribute(1001)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            // Calls go through IDispatch by these IDs rather than by slot order, so each
            // accessor's ID must equal its property's ID or the call fails at run time.
            [DispIdAttribute(1001)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// The path to the icon item's icon file.
        /// </summary>
        [DispIdAttribute(1003)]
        string IconLocation {
            [DispIdAttribute(1003)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            // In with BStr passes the string to the COM object as a BSTR for the call only.
            [DispIdAttribute(1003)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// The path for the shortcut file target.
        /// </summary>
        [DispIdAttribute(1005)]
        string TargetPath {
            [DispIdAttribute(1005)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            // Setting a property changes only the object in memory; the shortcut file is written
            // by Save.
            [DispIdAttribute(1005)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// Working directory the shortcut.
        /// </summary>
        [DispIdAttribute(1007)]
        string WorkingDirectory {
            [DispIdAttribute(1007)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispIdAttribute(1007)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// Saves a shortcut object to a file.
        /// </summary>
        [DispIdAttribute(2001)]
        void Save();
    }
}
