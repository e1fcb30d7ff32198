using System.Runtime.InteropServices;

namespace WelvoRix.Core;

/// <summary>
/// Callbacks is a struct passed from WelvoRixManager to the ResipInterop
/// layer to register the functions that are invoked by the ReSIP UserAgent
/// when ReSIP events are occuring.
/// This struct is analogous to the struct defined in CallbackInfoForInterop.h
/// line 102
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct Callbacks
{
    /// <summary>
    /// Must match the native struct layout; the five register callbacks share one signature, and
    /// native code tells them apart only by field position.
    /// </summary>
    [MarshalAs(UnmanagedType.LPStr)] public string name;
    [MarshalAs(UnmanagedType.FunctionPtr)] public RegisterCallback success;
    [MarshalAs(UnmanagedType.FunctionPtr)] public RegisterCallback reregister;
    [MarshalAs(UnmanagedType.FunctionPtr)] public RegisterCallback registerretry;
    [MarshalAs(UnmanagedType.FunctionPtr)] public RegisterCallback fail;
    [MarshalAs(UnmanagedType.FunctionPtr)] public RegisterCallback removereg;
    [MarshalAs(UnmanagedType.FunctionPtr)] public IncomingBLFDelegate incomingBLF;
    [MarshalAs(UnmanagedType.FunctionPtr)] public IncomingBLFError incomingBLFError;
    [MarshalAs(UnmanagedType.FunctionPtr)] public SetPushProfile setPushProfile;
}
