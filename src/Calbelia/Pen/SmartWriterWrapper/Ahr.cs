using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.VisualC;

namespace Calbelia.Pen.SmartWriterWrapper {
	sealed public partial class Ahr {
		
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
		/// Alpha is LCAlpha | UCAlpha (1 | 2 = 3), and Alphanumeric adds Numeric (3 | 4 = 7).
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


		public enum LibLoadInitTypeEnum {
			StartWithNewLibrary = 0x00000000,
			StartWithExistingLibrary = 0x00000001
		} // LibLoadInitTypeEnum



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



		public enum SeedTypeEnum {
			NoSeed = 0x00000000,
			MinimalSeed = 0x00000001,
			FullSeed = 0x00000002
		} // SeedTypeEnum

		public enum SegTypeEnum {
			RunonSeg = 0x00000000,
			BoxSeg = 0x00000001,
			UserSeg = 0x00000002
		} // SegTypeEnum

  /// <summary>
  /// Sequential layout keeps the field order the same as the native struct that the engine reads.
  /// </summary>
  [StructLayout(LayoutKind.Sequential), MiscellaneousBits(1)]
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



		[StructLayout(LayoutKind.Sequential), MiscellaneousBits(1)]
		public struct CodeRangeType 
		{
			public ushort start;
			public ushort end;
		} 	// CodeRangeType
		
		
		
		[StructLayout(LayoutKind.Sequential), MiscellaneousBits(1)]
        public struct ResultStruct {
            public short Res;
            public ushort FirstBoxIndex;
        } // ResultStruct

		/// <summary>
		/// Calls the native init only when no session is open, so a second Init returns Error (0)
		/// without touching the engine. The flag is set only when the engine reports Success (1).
		/// </summary>
		public ReturnTypeEnum Init()
		{
			int num1 = 0;
			if (!m_recSessionInitialized)
			{
				num1 = Module.AHR_Init();
				if (num1 == 1)
				{
					m_recSessionInitialized = true;
				}
			}
			return (ReturnTypeEnum)num1;
		}
		
		public unsafe ReturnTypeEnum SetConstraint(uint categories, CodeRangeType[] codesArray)
		{
			int num1;
			int num2 = 0;
			// The array must end with an entry whose start and end are both 0. Without one, the
			// scan runs past the end and throws IndexOutOfRangeException.
			while ((codesArray[num2].start != 0) || (codesArray[num2].end != 0))
			{
				num2++;
			}
			// Each native range is 4 bytes, with start at offset 0 and end at offset 2. The extra
			// 4 bytes hold the zero terminator. For example, two ranges give num2 = 2 and a
			// 12-byte block.
			void *ptr1 = Module.@new((uint) ((num2 * 4) + 4));
			// The loop uses <= so that the terminator entry is copied too.
			for (num1 = 0; num1 <= num2; num1++)
			{
				((ushort*) ((num1 * 4) + ((long) ptr1)))[0] = codesArray[num1].start;
				((ushort*) ((((long) ptr1) + (num1 * 4)) + 2))[0] = codesArray[num1].end;
			}
			return (ReturnTypeEnum) Module.AHR_Config_SetConstraint((int) categories, (AHR_CODE_RANGE_TYPE*) ptr1);
		}
		
		/// <summary>
		/// The values are cast to ushort, so anything above 65535 or below 0 wraps around before it
		/// reaches the engine.
		/// </summary>
		public ReturnTypeEnum SetMaxXY(int xMax, int yMax)
		{
			return (ReturnTypeEnum) Module.AHR_Config_SetMaxXY((ushort) xMax, (ushort) yMax);
		}
		
		/// <summary>
		/// The engine takes an int flag, where 1 means on and 0 means off.
		/// </summary>
		public ReturnTypeEnum SetLing([MarshalAs(UnmanagedType.U1)] bool on)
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
		
		public ReturnTypeEnum SetDrift([MarshalAs(UnmanagedType.U1)] bool drift)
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
		
		public ReturnTypeEnum SetEnableNewLine([MarshalAs(UnmanagedType.U1)] bool enableNewLine)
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
		/// Mirrors Init: it returns Error if no session is open, and clears the flag only on
		/// Success.
		/// </summary>
		public ReturnTypeEnum Close()
		{
			int num1 = 0;
			if (m_recSessionInitialized)
			{
				num1 = Module.AHR_Close();
				if (num1 == 1)
				{
					m_recSessionInitialized = false;
				}
			}
			return (ReturnTypeEnum) num1;
		}
		
		public ReturnTypeEnum EndOfStroke()
		{
			return (ReturnTypeEnum) Module.AHR_EndOfStroke();
		}
		
		public ReturnTypeEnum StartTraining()
		{
			return (ReturnTypeEnum) Module.AHR_StartTraining();
		}
		
		/// <summary>
		/// Returns Error (0) without calling the engine while no session is open.
		/// </summary>
		public ReturnTypeEnum RecognizeData()
		{
			int num1 = 0;
			if (m_recSessionInitialized)
			{
				num1 = Module.AHR_RecognizeData();
			}
			return (ReturnTypeEnum) num1;
		}
		
		public ReturnTypeEnum ResetData()
		{
			int num1 = 0;
			if (m_recSessionInitialized)
			{
				num1 = Module.AHR_ResetData();
			}
			return (ReturnTypeEnum) num1;
		}
		
		/// <summary>
		/// The old blocks are released before new ones are set up, so the engine never sees both
		/// sets.
		/// </summary>
		public ReturnTypeEnum LoadDefaultLibrary()
		{
			this.ReleaseLibBlocks();
			this.InitDefaultLibraryBlocks();
			return this.LoadLibraryA(LibLoadInitTypeEnum.StartWithNewLibrary, SeedTypeEnum.FullSeed);
		}
		
		/// <summary>
		/// When extraMemory is true, the trained-library block layout is used instead of the
		/// default one.
		/// </summary>
		public ReturnTypeEnum LoadNewLibrary(SeedTypeEnum seedType, [MarshalAs(UnmanagedType.U1)] bool extraMemory)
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
			return this.LoadLibraryA(LibLoadInitTypeEnum.StartWithNewLibrary, seedType);
		}
		
		public ReturnTypeEnum ClearLibrary()
		{
			return (ReturnTypeEnum) Module.AHR_ClearLibrary();
		}
		
		public ReturnTypeEnum SetLanguages(LangEnum language)
		{
			return (ReturnTypeEnum) Module.AHR_Config_SetLanguages((uint) ((int) language));
		}

		private AHR_LIB_LOAD_INFO m_libLoadInfo;
		private bool m_recSessionInitialized;
		private const int NUM_TRAINED_MODELS = 100;
	} // Ahr
}
