/*
 * Runs the built merger tool under mono in a fresh temporary folder that holds an empty parts
 * subfolder, then checks the merged file and the console messages. xUnit creates a new instance
 * for each test, so each test gets its own folder, and Dispose deletes that folder with everything
 * in it.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Merger.Tests
{
    /// <summary>
    /// Runs the built merger tool under Mono, as the README starts it, in a folder made for the test.
    /// </summary>
    public class MergerToolTests : IDisposable
    {
        string folder = Path.Combine(Path.GetTempPath(), "merger-tool-" + Guid.NewGuid().ToString("N"));

        public MergerToolTests()
        {
            Directory.CreateDirectory(Path.Combine(folder, "parts"));
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        string RunTool(params string[] arguments)
        {
            // The tool is built beside this test project, in the same configuration.
            string configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            string tool = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../src/merger/bin", configuration, "net48/merger.exe"));

            // The arguments are joined with spaces and are not quoted, so each argument must be
            // free of spaces.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + tool + "\" " + string.Join(" ", arguments));
            start.WorkingDirectory = folder;
            start.RedirectStandardOutput = true;
            start.Environment["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                // Reading all output before WaitForExit keeps the tool from blocking on a full
                // output pipe.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim();
            }
        }

        [Fact]
        public void MergesEveryFileButTheUnderscoredOnesIntoTheParentFolder()
        {
            File.WriteAllText(Path.Combine(folder, "parts", "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(folder, "parts", "b.txt"), "beta\n");
            File.WriteAllText(Path.Combine(folder, "parts", "__notes.txt"), "skip");

            // all.txt is written in the working folder, the parent of parts.
            Assert.Equal("File created successfully!", RunTool("all.txt", "parts"));
            string merged = File.ReadAllText(Path.Combine(folder, "all.txt"));
            // __notes.txt is skipped, and each file follows a newline: 1 + 5 + 1 + 5 newline
            // included = 13 characters. The file order is not checked.
            Assert.Equal("\nalpha\nbeta\n".Length, merged.Length);
            Assert.Contains("\nalpha", merged);
            Assert.Contains("\nbeta\n", merged);
        }

        [Fact]
        public void AMissingFolderOrArgumentIsReported()
        {
            Assert.Equal("Directory not found.", RunTool("all.txt", "nothere"));
            Assert.StartsWith("Falsche oder keine Parameter angegeben.", RunTool("all.txt"));
            // Neither failure creates the output file.
            Assert.False(File.Exists(Path.Combine(folder, "all.txt")));
        }
    }
}
