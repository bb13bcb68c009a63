/*
 * Exposes a native pen recognition engine to managed code: points are added one at a time and
 * grouped into strokes, then recognized or used for training, and results are copied back into a
 * managed array. Two pieces of instance state tie the calls together. A session flag is set by
 * Init and cleared by Close, and RecognizeData and ResetData require it. A description of natively
 * allocated library blocks is freed and reallocated by every load path before it is handed to the
 * engine. SaveLibrary writes those blocks to a file back to back, and LoadLibrary(string) reads
 * them back in the same order.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Calbelia.Pen.SmartWriterWrapper {
	sealed public partial class Ahr {
		
		/// <summary>
		/// Language flags passed to SetLanguages as a uint; French through Dutch each take one bit,
		/// while English is 0 and so adds nothing when values are combined.
		/// </summary>
		public enum LangEnum {
			English = 0,
			French = 1, //0x00000001
			German = 2,
			Italian = 4,
			Spanish = 16,
			Dutch = 32,
			All = 63 // 0x0000003f
		} // LangEnum


		/// <summary>
		/// Character category bits where the combined members are unions of smaller ones, for
		/// example Alpha 3 = LCAlpha 1 | UCAlpha 2 and Alphanumeric 7 = Alpha 3 | Numeric 4.
		/// </summary>
		public enum AlcConstraintEnum {
			None = 0,
			LCAlpha = 1,
			UCAlpha = 2,
			Alpha = 3,
			Numeric = 4,
			Alphanumeric = 7,
			Punc = 8,
			Other = 16,// 0x00000010
			Gesture = 64,// 0x00000040
			User = 128, // 0x00000080
			All = 255 // 0x000000ff
		} // AlcConstraintEnum


		/// <summary>
		/// Tells the engine whether the blocks handed to it are fresh (default and new libraries)
		/// or hold a library read back from a file by LoadLibrary(string).
		/// </summary>
		public enum LibLoadInitTypeEnum {
			StartWithNewLibrary = 0x00000000,
			StartWithExistingLibrary = 0x00000001
		} // LibLoadInitTypeEnum



		/// <summary>
		/// Native int codes are cast straight to this enum; the wrapper also returns Error itself,
		/// without calling the engine, when a session check or a file open fails.
		/// </summary>
		public enum ReturnTypeEnum {
			Error = 0x00000000,
			Success = 0x00000001,
			NoResults = 0x00000002,
			MemoryNotSufficient = 0x00000003,
			MemoryCorrupt = 0x00000004,
			GeneralMemoryError = 0x00000005,
			LibBlocksError = 0x00000006,
			NoMoreModels = 0x00000007
		} // ReturnTypeEnum



		/// <summary>
		/// FullSeed is what LoadDefaultLibrary passes, NoSeed is what a library read from a file
		/// gets, and LoadNewLibrary lets the caller choose.
		/// </summary>
		public enum SeedTypeEnum {
			NoSeed = 0x00000000,
			MinimalSeed = 0x00000001,
			FullSeed = 0x00000002
		} // SeedTypeEnum

		/// <summary>
		/// Passed as an int together with a BoxInfoStruct to SetSegmentation.
		/// </summary>
		public enum SegTypeEnum {
			RunonSeg = 0x00000000,
			BoxSeg = 0x00000001,
			UserSeg = 0x00000002
		} // SegTypeEnum

  /// <summary>
  /// Passed by address to the engine in SetSegmentation, so the sequential field order and int
  /// widths are the layout the native side reads; Module refers to it as AHR_BOX_INFO.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
        public struct BoxInfoStruct {
            public int cxBox;
            public int cyBox;
            public int cyBase;
            public int cySize;
            public int xOrigin;
            public int yOrigin;
            public int cHorzBoxes;
            public int cVertBoxes;
        } // BoxInfoStruct



		/// <summary>
		/// A 4-byte pair of ushorts; SetConstraint copies arrays of these into native memory, and
		/// an entry with start and end both 0 ends the list.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct CodeRangeType 
		{
			public ushort start;
			public ushort end;
		} 	// CodeRangeType
		
		
		
		/// <summary>
		/// Filled in place by the engine through a pinned array in GetRecognitionResults; Module
		/// knows it as AHR_RESULTS.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
        public struct ResultStruct {
            public short Res;
            public ushort FirstBoxIndex;
        } // ResultStruct

		/// <summary>
		/// Starts the native session once; a second call while the flag is set returns Error
		/// without reaching the engine, and the flag is set only on Success so a failed Init can be
		/// retried.
		/// </summary>
		public ReturnTypeEnum Init()
		{
			ReturnTypeEnum num1 = ReturnTypeEnum.Error;
			if (!m_recSessionInitialized)
			{
				num1 = (ReturnTypeEnum) Module.AHR_Init();
				if (num1 == ReturnTypeEnum.Success)
				{
					m_recSessionInitialized = true;
				}
			}
			return num1;
		}
		
		public unsafe ReturnTypeEnum SetConstraint(uint categories, CodeRangeType[] codesArray)
		{
			int num1;
			int num2 = 0;
			// The caller's array must contain a {0,0} entry; the scan stops at its index, and
			// without one it runs past the end and throws IndexOutOfRangeException.
			while ((codesArray[num2].start != 0) || (codesArray[num2].end != 0))
			{
				num2++;
			}
			// Four bytes per range plus four for the terminator: for {{65,90},{0,0}} the scan
			// gives num2 = 1, so 8 bytes are allocated.
			void *ptr1 = Module.@new((uint) ((num2 * 4) + 4));
			// The <= bound copies the terminator as well, so the native list ends with the same
			// zero pair; each range fills two consecutive ushort slots.
			for (num1 = 0; num1 <= num2; num1++)
			{
				((ushort*) ptr1)[num1 * 2] = codesArray[num1].start;
				((ushort*) ptr1)[(num1 * 2) + 1] = codesArray[num1].end;
			}
			return (ReturnTypeEnum) Module.AHR_Config_SetConstraint((int) categories, (AHR_CODE_RANGE_TYPE*) ptr1);
		}
		
		public ReturnTypeEnum SetMaxXY(int xMax, int yMax)
		{
			// Casts are unchecked by default, so values outside 0..65535 wrap, e.g. 70000 becomes
			// 4464 and -1 becomes 65535.
			return (ReturnTypeEnum) Module.AHR_Config_SetMaxXY((ushort) xMax, (ushort) yMax);
		}
		
		/// <summary>
		/// The engine takes flags as an int, so true becomes 1 and false 0; SetDrift and
		/// SetEnableNewLine convert the same way.
		/// </summary>
		public ReturnTypeEnum SetLing(bool on)
		{
			int num1;
			if (!on)
			{
				num1 = 0;
			}
			else
			{
				num1 = 1;
			}
			return (ReturnTypeEnum) Module.AHR_Config_SetLing(num1);
		}
		
		public ReturnTypeEnum SetDrift(bool drift)
		{
			int num1;
			if (!drift)
			{
				num1 = 0;
			}
			else
			{
				num1 = 1;
			}
			return (ReturnTypeEnum) Module.AHR_Config_SetDrift(num1);
		}
		
		public ReturnTypeEnum SetEnableNewLine(bool enableNewLine)
		{
			int num1;
			if (!enableNewLine)
			{
				num1 = 0;
			}
			else
			{
				num1 = 1;
			}
			return (ReturnTypeEnum) Module.AHR_Config_SetEnableNewline(num1);
		}
		
		/// <summary>
		/// Mirrors Init: Error without a native call when no session is open, and the flag is
		/// cleared only on Success. The library blocks stay allocated after closing.
		/// </summary>
		public ReturnTypeEnum Close()
		{
			ReturnTypeEnum num1 = ReturnTypeEnum.Error;
			if (m_recSessionInitialized)
			{
				num1 = (ReturnTypeEnum) Module.AHR_Close();
				if (num1 == ReturnTypeEnum.Success)
				{
					m_recSessionInitialized = false;
				}
			}
			return num1;
		}
		
		/// <summary>
		/// Unlike RecognizeData and ResetData, this and StartTraining reach the engine without
		/// checking the session flag.
		/// </summary>
		public ReturnTypeEnum EndOfStroke()
		{
			return (ReturnTypeEnum) Module.AHR_EndOfStroke();
		}
		
		public ReturnTypeEnum StartTraining()
		{
			return (ReturnTypeEnum) Module.AHR_StartTraining();
		}
		
		/// <summary>
		/// Gives Error without calling the engine when Init has not succeeded or Close has since
		/// succeeded.
		/// </summary>
		public ReturnTypeEnum RecognizeData()
		{
			ReturnTypeEnum num1 = ReturnTypeEnum.Error;
			if (m_recSessionInitialized)
			{
				num1 = (ReturnTypeEnum) Module.AHR_RecognizeData();
			}
			return num1;
		}
		
		public ReturnTypeEnum ResetData()
		{
			ReturnTypeEnum num1 = ReturnTypeEnum.Error;
			if (m_recSessionInitialized)
			{
				num1 = (ReturnTypeEnum) Module.AHR_ResetData();
			}
			return num1;
		}
		
		public ReturnTypeEnum LoadDefaultLibrary()
		{
			// Freeing first matters: the Init helpers overwrite the block pointers, so calling
			// them first would lose the old blocks.
			this.ReleaseLibBlocks();
			this.InitDefaultLibraryBlocks();
			return this.LoadLibrary(LibLoadInitTypeEnum.StartWithNewLibrary, SeedTypeEnum.FullSeed);
		}
		
		/// <summary>
		/// extraMemory picks the trained layout, which adds room for NUM_TRAINED_MODELS models next
		/// to the first block; otherwise only the first block is allocated.
		/// </summary>
		public ReturnTypeEnum LoadNewLibrary(SeedTypeEnum seedType, bool extraMemory)
		{
			this.ReleaseLibBlocks();
			if (extraMemory)
			{
				this.InitTrainedLibraryBlocks();
			}
			else
			{
				this.InitDefaultLibraryBlocks();
			}
			return this.LoadLibrary(LibLoadInitTypeEnum.StartWithNewLibrary, seedType);
		}
		
		public ReturnTypeEnum ClearLibrary()
		{
			// Only the engine is called; the wrapper's blocks in m_libLoadInfo stay allocated.
			return (ReturnTypeEnum) Module.AHR_ClearLibrary();
		}
		
		public ReturnTypeEnum SetLanguages(LangEnum language)
		{
			return (ReturnTypeEnum) Module.AHR_Config_SetLanguages((uint) language);
		}

		/// <summary>
		/// One pen point; the coordinates are cast to ushort as in SetMaxXY.
		/// </summary>
		public unsafe ReturnTypeEnum AddPoint(int x, int y)
		{
			AHR_POINT ahr_point1;
			ahr_point1.x = (ushort) x;
			ahr_point1.y = (ushort) y;
			// The point is a stack local, so its address is valid only for the duration of this
			// call.
			return (ReturnTypeEnum) Module.AHR_AddPoint(&ahr_point1);
		}
		
		/// <summary>
		/// Asked with null, the engine answers the number of results; asked again, it fills them.
		/// </summary>
		public unsafe ResultStruct[] GetRecognitionResults()
		{
			// The count comes back as a short. A count of 0 yields an empty array, and fixed on an
			// empty array gives a null pointer, so the second call again receives null.
			ResultStruct[] structArray1 = new ResultStruct[Module.AHR_GetRecognitionResults(null)];
			fixed (ResultStruct* structPtr1 = structArray1)
			{
				Module.AHR_GetRecognitionResults(structPtr1);
			}
			return structArray1;
		}
		
		/// <summary>
		/// modelNumber receives the number of the model just trained.
		/// </summary>
		public unsafe ReturnTypeEnum FinishTraining(ushort code, out ushort modelNumber)
		{
			// Starts at 0 so that modelNumber is 0 if the engine writes nothing through the
			// pointer.
			ushort num1 = 0;
			int num2 = Module.AHR_FinishTraining(code, &num1);
			modelNumber = num1;
			return (ReturnTypeEnum) num2;
		}
		
		public unsafe ReturnTypeEnum SetSegmentation(SegTypeEnum segType, BoxInfoStruct boxInfo)
		{
			// boxInfo is this method's own copy, so its address can be taken without fixed.
			return (ReturnTypeEnum) Module.AHR_Config_SetSegmentation((int) segType, &boxInfo);
		}
		
		/// <summary>
		/// Writes the blocks that hold the loaded library, and gives Success only when all of
		/// their bytes reach the file.
		/// </summary>
		public unsafe ReturnTypeEnum SaveLibrary(string fileName)
		{
			AHR_LIB_LOAD_INFO ahr_lib_load_info1;
			uint num1;
			int num2;
			uint num3 = 0;
			uint num4 = 0;
			// Fills a local struct, not m_libLoadInfo, with the blocks to write, and fills num1
			// with the total byte count that the written pieces are checked against.
			ReturnTypeEnum num5 = (ReturnTypeEnum) Module.AHR_GetLibrarySaveInfo(&ahr_lib_load_info1, &num1, &num2);
			if (num5 != ReturnTypeEnum.Success)
			{
				return num5;
			}
			void* voidPtr1 = this.OpenFile(fileName, 0x40000000, 2);
			// OpenFile's result is compared with -1 to detect a failed open; nothing has been
			// written at that point.
			if (voidPtr1 == (void*) -1)
			{
				return ReturnTypeEnum.Error;
			}
			// The first block and then the models are written back to back with no header, the
			// same order LoadLibrary(string) reads them in.
			Module.WriteFile(voidPtr1, ahr_lib_load_info1.p1stBlock, ahr_lib_load_info1.size1stBlock, &num3, null);
			Module.WriteFile(voidPtr1, ahr_lib_load_info1.pModels, ahr_lib_load_info1.sizeModels, &num4, null);
			Module.CloseHandle(voidPtr1);
			// Success rests on the byte counts, not on WriteFile's return values. With a 512-byte
			// first block, 2048 model bytes and num1 = 2560, a model write that stops at 1000
			// bytes gives 1512 and so Error. The handle is closed in either case.
			return ((num3 + num4) == num1) ? ReturnTypeEnum.Success : ReturnTypeEnum.Error;
		}
		
		/// <summary>
		/// Reads a saved library into the trained layout. The first block's size becomes the
		/// number of bytes read into it, so the engine refuses a file too short to hold one.
		/// </summary>
		public unsafe ReturnTypeEnum LoadLibrary(string fileName)
		{
			// Opening comes before ReleaseLibBlocks, so a failed open returns Error with the
			// current blocks untouched.
			void* voidPtr1 = this.OpenFile(fileName, 0x80000000, 3);
			if (voidPtr1 == (void*) -1)
			{
				return ReturnTypeEnum.Error;
			}
			this.ReleaseLibBlocks();
			this.InitTrainedLibraryBlocks();
			m_libLoadInfo.size1stBlock = this.ReadBlock(voidPtr1, m_libLoadInfo.p1stBlock, m_libLoadInfo.size1stBlock);
			// The models block keeps its full allocated size whatever this read returns.
			this.ReadBlock(voidPtr1, m_libLoadInfo.pModels, m_libLoadInfo.sizeModels);
			Module.CloseHandle(voidPtr1);
			return this.LoadLibrary(LibLoadInitTypeEnum.StartWithExistingLibrary, SeedTypeEnum.NoSeed);
		}
		
		private unsafe void* OpenFile(string fileName, uint access, uint creation)
		{
			// The ANSI copy lives in unmanaged memory only for the CreateFileA call and is freed
			// right after it.
			sbyte* numPtr1 = (sbyte*) Marshal.StringToHGlobalAnsi(fileName);
			void* voidPtr1 = Module.CreateFileA(numPtr1, access, 0, null, creation, 0x80, null);
			Marshal.FreeHGlobal((System.IntPtr) numPtr1);
			return voidPtr1;
		}
		
		/// <summary>
		/// Reads on until the block is full or the file ends, and returns the bytes read.
		/// </summary>
		private unsafe uint ReadBlock(void* handle, void* block, uint size)
		{
			uint num1 = 0;
			uint num2 = 0;
			// Each pass asks for the remaining bytes at offset num1. The loop ends when the block
			// is full, when ReadFile returns 0, or when a read delivers 0 bytes; for example, size
			// 1000 with reads of 600 then 0 returns 600.
			while ((num1 < size) && (Module.ReadFile(handle, ((byte*) block) + num1, size - num1, &num2, null) != 0) && (num2 != 0))
			{
				num1 += num2;
			}
			return num1;
		}
		
		/// <summary>
		/// Sets only the first block fields; pModels and sizeModels keep their previous values,
		/// which callers clear by calling ReleaseLibBlocks first.
		/// </summary>
		private unsafe void InitDefaultLibraryBlocks()
		{
			int num1;
			Module.AHR_GetMinimal1stBlockSize(&num1);
			m_libLoadInfo.size1stBlock = (uint) num1;
			m_libLoadInfo.p1stBlock = Module.malloc((uint) num1);
		}
		
		private unsafe void InitTrainedLibraryBlocks()
		{
			int num1;
			this.InitDefaultLibraryBlocks();
			Module.AHR_GetMaximalModelSize(&num1);
			// Room for NUM_TRAINED_MODELS models of the largest size: a maximal model size of 300
			// gives 30000 bytes.
			m_libLoadInfo.sizeModels = (uint) (num1 * NUM_TRAINED_MODELS);
			m_libLoadInfo.pModels = Module.malloc(m_libLoadInfo.sizeModels);
		}
		
		/// <summary>
		/// Blocks from malloc go back with free, and nothing stays loaded.
		/// </summary>
		private unsafe void ReleaseLibBlocks()
		{
			Module.free(m_libLoadInfo.p1stBlock);
			Module.free(m_libLoadInfo.pModels);
			// Resetting the struct nulls both pointers and zeroes both sizes, so a later release
			// does not hand the same pointers to free again.
			m_libLoadInfo = new AHR_LIB_LOAD_INFO();
		}
		
		private unsafe ReturnTypeEnum LoadLibrary(LibLoadInitTypeEnum initType, SeedTypeEnum seedType)
		{
			// m_libLoadInfo is a field of a movable managed object, so it is pinned while the
			// engine holds its address; the blocks it points to come from malloc and do not move.
			fixed (AHR_LIB_LOAD_INFO* ahr_lib_load_infoPtr1 = &m_libLoadInfo)
			{
				return (ReturnTypeEnum) Module.AHR_LoadLibrary(ahr_lib_load_infoPtr1, (int) initType, (int) seedType);
			}
		}

		/// <summary>
		/// Owns the blocks it describes; every load path replaces them through ReleaseLibBlocks and
		/// the Init helpers.
		/// </summary>
		private AHR_LIB_LOAD_INFO m_libLoadInfo;
		/// <summary>
		/// Set by a successful Init and cleared by a successful Close; it gates only Init, Close,
		/// RecognizeData and ResetData.
		/// </summary>
		private bool m_recSessionInitialized;
		/// <summary>
		/// Used only to size the models block in InitTrainedLibraryBlocks.
		/// </summary>
		private const int NUM_TRAINED_MODELS = 100;
	} // Ahr
}
