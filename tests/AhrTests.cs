/*
 * Each test gets its own Ahr, which the constructor opens with Init and Dispose closes. Helpers
 * turn corner arrays into ink, train a new library with L, O and 1, and read back the first
 * recognized code. The tests check the return codes for session order, library loading and
 * clearing, setting bounds, boxed segmentation, training room, constraints, and saving and
 * loading.
 */
using System.IO;
using Calbelia.Pen.SmartWriterWrapper;
using Xunit;
using R = Calbelia.Pen.SmartWriterWrapper.Ahr.ReturnTypeEnum;

// One class, so that no two tests share the engine's one state at once.
public class AhrTests : System.IDisposable
{
	readonly Ahr ahr = new Ahr();
	/// <summary>
	/// Each array holds x, y pairs of corners on a 0 to 10 grid, used by Write.
	/// </summary>
	static readonly int[] L = { 0, 0, 0, 10, 6, 10 }, O = { 5, 0, 9, 5, 5, 10, 1, 5, 5, 0 }, One = { 5, 0, 5, 10 };

	public AhrTests() { Assert.Equal(R.Success, ahr.Init()); }

	public void Dispose() { ahr.Close(); }

	// One stroke through the corners (0 to 10), eight points a side, at (x, y) and size.
	void Write(int[] c, int x, int y, int size)
	{
		// Each segment adds eight points for k = 0 to 7, so a corner is only added as the start of
		// the next segment and the last corner is never added. For L at size 100, the points run
		// from (0, 0) to (0, 87), then from (0, 100) to (52, 100).
		for (int i = 2; i < c.Length; i += 2)
			for (int k = 0; k < 8; k++)
				ahr.AddPoint(x + (c[i - 2] * 8 + (c[i] - c[i - 2]) * k) * size / 80, y + (c[i - 1] * 8 + (c[i + 1] - c[i - 1]) * k) * size / 80);
		ahr.EndOfStroke();
	}

	void Train(char code, int[] c)
	{
		ahr.StartTraining();
		Write(c, 0, 0, 100);
		Assert.Equal(R.Success, ahr.FinishTraining(code, out _));
	}

	void TrainLO1()
	{
		Assert.Equal(R.Success, ahr.LoadNewLibrary(Ahr.SeedTypeEnum.NoSeed, true));
		Train('L', L);
		Train('O', O);
		Train('1', One);
	}

	// Written elsewhere and larger than the training ink.
	char Recognize(int[] c)
	{
		ahr.ResetData();
		// This ink is offset and drawn at 250 rather than 100, so a match cannot depend on where
		// or how large the training ink was.
		Write(c, 300, 200, 250);
		Assert.Equal(R.Success, ahr.RecognizeData());
		return (char) ahr.GetRecognitionResults()[0].Res;
	}

	[Fact]
	public void SessionOpensOnceAndClosesOnce()
	{
		// The constructor has already called Init, so a second Init fails. After Close, every call
		// fails until Init is called again.
		Assert.Equal(R.Error, ahr.Init());
		Assert.Equal(R.Success, ahr.Close());
		Assert.Equal(R.Error, ahr.Close());
		Assert.Equal(R.Error, ahr.RecognizeData());
		Assert.Equal(R.Error, ahr.ResetData());
	}

	[Fact]
	public void NewLibraryStartsEmptyAndClears()
	{
		Assert.Equal(R.Success, ahr.LoadDefaultLibrary());
		TrainLO1();
		// A new library replaces the trained models, so even with FullSeed, plain L ink gives
		// NoResults.
		Assert.Equal(R.Success, ahr.LoadNewLibrary(Ahr.SeedTypeEnum.FullSeed, true));
		Write(L, 0, 0, 100);
		Assert.Equal(R.NoResults, ahr.RecognizeData());
		Train('L', L);
		Assert.Equal(R.Success, ahr.ClearLibrary());
		Write(L, 0, 0, 100);
		Assert.Equal(R.NoResults, ahr.RecognizeData());
	}

	[Fact]
	public void SettingsAreTakenWithinTheirBounds()
	{
		Assert.Equal(R.Success, ahr.SetLanguages(Ahr.LangEnum.All));
		Assert.Equal(R.Error, ahr.SetLanguages((Ahr.LangEnum) 64));
		Assert.Equal(R.Success, ahr.SetLing(true));
		Assert.Equal(R.Success, ahr.SetDrift(true));
		Assert.Equal(R.Success, ahr.SetEnableNewLine(true));
		Assert.Equal(R.Success, ahr.SetMaxXY(100, 100));
		// Coordinates up to the maximum itself are taken, and one past it is refused.
		Assert.Equal(R.Success, ahr.AddPoint(100, 100));
		Assert.Equal(R.Error, ahr.AddPoint(101, 5));
	}

	[Fact]
	public void RecognizesRunOnAndBoxedInk()
	{
		TrainLO1();
		Assert.Equal('L', Recognize(L));
		Assert.Equal('O', Recognize(O));
		ahr.ResetData();
		Assert.Equal(R.Success, ahr.SetSegmentation(Ahr.SegTypeEnum.BoxSeg, new Ahr.BoxInfoStruct { cxBox = 100, cyBox = 100, cHorzBoxes = 2, cVertBoxes = 1 }));
		// The O is written first but falls in box 1 (x from 100), and the expected results are
		// ordered by box.
		Write(O, 110, 10, 80);
		Write(L, 10, 10, 80);
		Assert.Equal(R.Success, ahr.RecognizeData());
		Assert.Equal(new[] { new Ahr.ResultStruct { Res = (short) 'L', FirstBoxIndex = 0 }, new Ahr.ResultStruct { Res = (short) 'O', FirstBoxIndex = 1 } }, ahr.GetRecognitionResults());
		ahr.ResetData();
		Assert.Equal(R.NoResults, ahr.RecognizeData());
	}

	[Fact]
	public void TrainingNeedsInkAndRoom()
	{
		Assert.Equal(R.Success, ahr.LoadNewLibrary(Ahr.SeedTypeEnum.NoSeed, true));
		ahr.StartTraining();
		Assert.Equal(R.Error, ahr.FinishTraining('L', out _));
		Write(L, 0, 0, 100);
		Assert.Equal(R.Success, ahr.FinishTraining('L', out ushort first));
		Train('O', O);
		ahr.StartTraining();
		Write(One, 0, 0, 100);
		Assert.Equal(R.Success, ahr.FinishTraining('1', out ushort third));
		// The third model trained gets index 2.
		Assert.Equal(new[] { 0, 2 }, new int[] { first, third });
		// The default library has no room for new models.
		ahr.LoadDefaultLibrary();
		ahr.StartTraining();
		Write(L, 0, 0, 100);
		Assert.Equal(R.NoMoreModels, ahr.FinishTraining('L', out _));
	}

	[Fact]
	public void ConstraintRulesTrainedCodesOutAndRangesLetThemIn()
	{
		TrainLO1();
		// With only the numeric range, the O ink is read as the trained '1'.
		Assert.Equal(R.Success, ahr.SetConstraint((uint) Ahr.AlcConstraintEnum.Numeric, new Ahr.CodeRangeType[1]));
		Assert.Equal('1', Recognize(O));
		// The range from N to P adds 'O' back.
		ahr.SetConstraint((uint) Ahr.AlcConstraintEnum.Numeric, new[] { new Ahr.CodeRangeType { start = 'N', end = 'P' }, new Ahr.CodeRangeType() });
		Assert.Equal('O', Recognize(O));
	}

	[Fact]
	public void SavedLibraryLoadsBackAndOthersAreRefused()
	{
		TrainLO1();
		string file = Path.GetTempFileName();
		Assert.Equal(R.Success, ahr.SaveLibrary(file));
		ahr.Close();
		// Closing and reopening the session shows that the models come from the file.
		ahr.Init();
		Assert.Equal(R.Success, ahr.LoadLibrary(file));
		Assert.Equal('L', Recognize(L));
		Assert.Equal('O', Recognize(O));
		// Overwriting the file with text makes it unreadable as a library, and a missing file
		// gives Error.
		File.WriteAllText(file, "not a library");
		Assert.NotEqual(R.Success, ahr.LoadLibrary(file));
		Assert.Equal(R.Error, ahr.LoadLibrary(file + ".missing"));
		File.Delete(file);
	}
}
