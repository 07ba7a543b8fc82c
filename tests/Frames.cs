using System;
using System.IO;
using com.seldelix.reader.api;
using com.seldelix.reader.core;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Each test starts on an empty scene with its own persistent data folder, catches what the program
	/// prints, and runs frames until what it waits for has happened.
	/// </summary>
	public abstract class Frames : IDisposable
	{
		protected readonly string Temp;
		protected readonly StringWriter Output = new Printed();
		readonly TextWriter console = Console.Out;

		protected Frames()
		{
			Console.SetOut(Output);
			FrameLoop.Reset();
			// The games shuffle with Random: each test sees the same draws.
			UnityEngine.Random.seed = 1;
			Temp = Path.Combine(Path.GetTempPath(), "reader-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Temp);
			Application.persistentDataPath = Temp;
		}

		/// <summary>The sample book the app bundles.</summary>
		protected static string Book { get { return Application.streamingAssetsPath + "/ePub"; } }

		/// <summary>A copy of the sample book in the test's folder (the persistent data folder), under that name.</summary>
		protected string CopyOfBook(string name)
		{
			string copy = Path.Combine(Temp, name);
			foreach (string file in Directory.GetFiles(Book, "*", SearchOption.AllDirectories)) {
				string target = Path.Combine(copy, Path.GetRelativePath(Book, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
			return copy;
		}

		/// <summary>Steps frames until the condition holds, for at most the given wall time.</summary>
		protected static bool RunUntil(Func<bool> condition, double seconds = 5)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!condition()) {
				if (DateTime.Now > end) {
					return false;
				}
				FrameLoop.Step();
				System.Threading.Thread.Sleep(5);
			}
			return true;
		}

		/// <summary>The reader on the player's scene with a book loaded through ReaderAPI.</summary>
		protected Reader LoadBook(string book, string imprint)
		{
			Reader reader = Player.ReaderScene.Build();
			FrameLoop.Step();
			bool loaded = false;
			ReaderAPI.Instance.Bookloading.FinishedLoadingBook += () => loaded = true;
			ReaderAPI.Instance.Bookloading.LoadBook(book, imprint);
			Assert.True(RunUntil(() => loaded, 20), Output.ToString());
			return reader;
		}

		/// <summary>What the program prints, safe to read while its threads write.</summary>
		protected class Printed : StringWriter
		{
			public override void Write(char value) { lock (this) base.Write(value); }
			public override void Write(string value) { lock (this) base.Write(value); }
			public override void Write(char[] buffer, int index, int count) { lock (this) base.Write(buffer, index, count); }
			public override void Write(ReadOnlySpan<char> buffer) { lock (this) base.Write(buffer); }
			public override void WriteLine(string value) { lock (this) base.WriteLine(value); }
			public override void WriteLine(ReadOnlySpan<char> buffer) { lock (this) base.WriteLine(buffer); }
			public override string ToString() { lock (this) return base.ToString(); }
		}

		public void Dispose()
		{
			FrameLoop.Reset();
			Console.SetOut(console);
			try {
				Directory.Delete(Temp, true);
			} catch (IOException) {
			}
		}
	}
}
