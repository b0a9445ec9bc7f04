using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace ToolBoxCreator
{
    /// <summary>A platform: products installed together, their toolbox tab and their assemblies' folder.</summary>
    public class Platform {
        public readonly string PlatformName;
        public readonly string ToolBoxPageName;
        public readonly string Path;
        public readonly string[] ProductNames;
        public Platform(string platformName, string toolBoxPageName, string path, string[] productNames) {
            PlatformName = platformName;
            ToolBoxPageName = toolBoxPageName;
            Path = path;
            ProductNames = productNames;
        }
    }
    /// <summary>A product and the toolbox components of each of its assemblies.</summary>
    public class ProductItem {
        public readonly string AppName;
        public readonly ToolBoxComponents[] Components;
        public ProductItem(string appName, ToolBoxComponents[] components) {
            AppName = appName;
            Components = components;
        }
    }
    /// <summary>An assembly (name without .dll) and the full names of its toolbox components.</summary>
    public class ToolBoxComponents {
        public readonly string Assembly;
        public readonly string[] Names;
        public ToolBoxComponents(string assembly, string[] names) {
            Assembly = assembly;
            Names = names;
        }
    }
    /// <summary>The WinForms controls' toolbox registration; this tool's products have none.</summary>
    public class WinFormControlsCreator {
        public WinFormControlsCreator(string[] args, ArrayList appNames) {
        }
    }
    /// <summary>The COM message filter interface (objidl.h).</summary>
    [ComImport, Guid("00000016-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IOleMessageFilter {
        [PreserveSig]
        int HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo);
        [PreserveSig]
        int RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType);
        [PreserveSig]
        int MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType);
    }
}
