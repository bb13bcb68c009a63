using System;
using System.IO;
using Calbelia.Pen.SmartWriterWrapper;

// Trains L, O and 1 from ink written here, recognizes an L and an O in two boxes, saves the
// library to a file (the first argument, or library.ahr in the temp folder), loads it back and
// recognizes again.
static class Program
{
	static readonly Ahr ahr = new Ahr();
	static readonly int[] L = { 0, 0, 0, 10, 6, 10 }, O = { 5, 0, 9, 5, 5, 10, 1, 5, 5, 0 }, One = { 5, 0, 5, 10 };

	static void Step(string name, Ahr.ReturnTypeEnum result)
	{
		Console.WriteLine(name + ": " + result);
	}

	// One stroke through the corners (0 to 10), eight points a side, at (x, y) and size.
	static void Write(int[] c, int x, int y, int size)
	{
		for (int i = 2; i < c.Length; i += 2)
			for (int k = 0; k < 8; k++)
				ahr.AddPoint(x + (c[i - 2] * 8 + (c[i] - c[i - 2]) * k) * size / 80, y + (c[i - 1] * 8 + (c[i + 1] - c[i - 1]) * k) * size / 80);
		ahr.EndOfStroke();
	}

	static void Train(char code, int[] c)
	{
		ahr.StartTraining();
		Write(c, 0, 0, 100);
		Step("FinishTraining '" + code + "'", ahr.FinishTraining(code, out _));
	}

	static void Recognize()
	{
		ahr.ResetData();
		Write(L, 20, 10, 70);
		Write(O, 110, 20, 60);
		Step("RecognizeData", ahr.RecognizeData());
		foreach (Ahr.ResultStruct result in ahr.GetRecognitionResults())
			Console.WriteLine("  '" + (char) result.Res + "' in box " + result.FirstBoxIndex);
	}

	static void Main(string[] args)
	{
		string file = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "library.ahr");
		Step("Init", ahr.Init());
		Step("LoadNewLibrary", ahr.LoadNewLibrary(Ahr.SeedTypeEnum.NoSeed, true));
		Train('L', L);
		Train('O', O);
		Train('1', One);
		Step("SetSegmentation", ahr.SetSegmentation(Ahr.SegTypeEnum.BoxSeg, new Ahr.BoxInfoStruct { cxBox = 100, cyBox = 100, cHorzBoxes = 2, cVertBoxes = 1 }));
		Recognize();
		Step("SaveLibrary", ahr.SaveLibrary(file));
		Step("LoadLibrary", ahr.LoadLibrary(file));
		Recognize();
		Step("Close", ahr.Close());
	}
}
