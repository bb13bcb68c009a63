/*
 * Declares the native entry points the Ahr wrapper calls, each imported from the library named
 * ahr. These are the engine's AHR_ calls together with memory functions (malloc, free, new,
 * delete) and file functions (CreateFileA, ReadFile, WriteFile, CloseHandle). The global aliases
 * make the AHR_ names in these signatures the same types as Ahr's nested structs, so the wrapper
 * hands its own structs to the engine without conversion. The structs at the end are the remaining
 * pointer targets; C# lays structs out sequentially by default, so their field order is the layout
 * the native side reads.
 */
global using AHR_BOX_INFO = Calbelia.Pen.SmartWriterWrapper.Ahr.BoxInfoStruct;
global using AHR_CODE_RANGE_TYPE = Calbelia.Pen.SmartWriterWrapper.Ahr.CodeRangeType;
global using AHR_RESULTS = Calbelia.Pen.SmartWriterWrapper.Ahr.ResultStruct;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

/// <summary>
/// Every member is a static extern with PreserveSig, so each native return value comes back
/// unchanged as the declared type; the wrapper casts the int results to ReturnTypeEnum.
/// </summary>
internal class Module
{
    // Methods
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void delete(void* p0);
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AHR_Init();
    /// <summary>
    /// Called only by SetConstraint, to hold the constraint range list.
    /// </summary>
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* @new(uint p0);
    /// <summary>
    /// Both size queries write their answer through the int pointer; the wrapper reads that value
    /// and does not look at the returned int.
    /// </summary>
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AHR_GetMinimal1stBlockSize(int* p0);
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AHR_GetMaximalModelSize(int* p0);
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AHR_Config_SetSegmentation(int p0, AHR_BOX_INFO* p1);
    /// <summary>
    /// Receives the {0,0}-terminated range list built by SetConstraint; the int is SetConstraint's
    /// uint category mask cast to int.
    /// </summary>
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AHR_Config_SetConstraint(int p0, AHR_CODE_RANGE_TYPE* p1);
    /// <summary>
    /// Coordinates arrive already cast to ushort by the wrapper.
    /// </summary>
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AHR_Config_SetMaxXY(ushort p0, ushort p1);
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AHR_Config_SetLing(int p0);
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AHR_Config_SetDrift(int p0);
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AHR_Config_SetEnableNewline(int p0);
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AHR_Close();
    /// <summary>
    /// Takes the address of a stack AHR_POINT built in AddPoint.
    /// </summary>
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AHR_AddPoint(AHR_POINT* p0);
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AHR_EndOfStroke();
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AHR_StartTraining();
    /// <summary>
    /// The second parameter receives the number of the trained model.
    /// </summary>
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AHR_FinishTraining(ushort p0, ushort* p1);
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AHR_RecognizeData();
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AHR_ResetData();
    /// <summary>
    /// The two ints are LibLoadInitTypeEnum and SeedTypeEnum values, and the pointer is to the
    /// pinned m_libLoadInfo.
    /// </summary>
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AHR_LoadLibrary(AHR_LIB_LOAD_INFO* p0, int p1, int p2);
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CloseHandle(void* p0);
    /// <summary>
    /// The wrapper always passes null as the last parameter, here and in WriteFile, so the empty
    /// struct type is never dereferenced on the managed side.
    /// </summary>
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ReadFile(void* p0, void* p1, uint p2, uint* p3, _OVERLAPPED* p4);
    /// <summary>
    /// The wrapper compares the returned pointer with -1 to detect failure; OpenFile passes 0 as
    /// the third argument and null for the security attributes.
    /// </summary>
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* CreateFileA(sbyte* p0, uint p1, uint p2, _SECURITY_ATTRIBUTES* p3, uint p4, uint p5, void* p6);
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void free(void* p0);
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int WriteFile(void* p0, void* p1, uint p2, uint* p3, _OVERLAPPED* p4);
    /// <summary>
    /// Fills the block description and the total byte count that SaveLibrary checks the written
    /// bytes against.
    /// </summary>
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AHR_GetLibrarySaveInfo(AHR_LIB_LOAD_INFO* p0, uint* p1, int* p2);
    /// <summary>
    /// Pairs with free in ReleaseLibBlocks for both library blocks.
    /// </summary>
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* malloc(uint p0);
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AHR_ClearLibrary();
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AHR_Config_SetLanguages(uint p0);
    /// <summary>
    /// Returns the result count as a short; when the wrapper passes a null pointer, it uses the
    /// count only to size the array.
    /// </summary>
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe short AHR_GetRecognitionResults(AHR_RESULTS* p0);
    [DllImport("ahr")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int b(void* p0, uint p1, void* p2);
}

/// <summary>
/// Built on the stack in AddPoint and passed by address; the two ushorts match the wrapper's casts.
/// </summary>
internal struct AHR_POINT
{
    public ushort x;
    public ushort y;
}

/// <summary>
/// The library blocks that the wrapper allocates and hands the engine: the first block, and the
/// room for trained models (null and 0 in the default layout).
/// </summary>
internal unsafe struct AHR_LIB_LOAD_INFO
{
    /// <summary>
    /// The size fields count bytes, since they are the values passed to malloc, ReadFile and
    /// WriteFile.
    /// </summary>
    public void* p1stBlock;
    public uint size1stBlock;
    public void* pModels;
    public uint sizeModels;
}

/// <summary>
/// Appears only as a null pointer argument, so no fields are needed.
/// </summary>
internal struct _OVERLAPPED
{
}

/// <summary>
/// Likewise passed only as null, from OpenFile.
/// </summary>
internal struct _SECURITY_ATTRIBUTES
{
}
