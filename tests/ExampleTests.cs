/*
 * Runs the example program twice as a child process with the same app-data root, and checks that
 * the second run finds the value the first run cached.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Windows8Accelerator.Core.Xaml.Tests
{
    public class ExampleTests
    {
        static string Run(string appDataRoot, string arguments)
        {
            // dotnet runs the example DLL from the test output folder. Output and error text are
            // redirected so they can be read here.
            var start = new ProcessStartInfo("dotnet", "Windows8Accelerator.Core.Xaml.Example.dll " + arguments)
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // The WINDOWS_APPDATA_ROOT environment variable is set so the child process uses the
            // given folder for its app data.
            start.Environment["WINDOWS_APPDATA_ROOT"] = appDataRoot;
            using (var process = Process.Start(start))
            {
                // The output is read to the end before waiting. If the child filled the pipe, it
                // could not exit while no one was reading.
                var output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                // The error output becomes the failure message when the exit code is not zero.
                Assert.True(process.ExitCode == 0, process.StandardError.ReadToEnd());
                return output;
            }
        }

        [Fact]
        public void ExampleShowsTheStartPageAndFindsItsCachedValueOnTheNextRun()
        {
            // A new folder named with a GUID makes sure the first run starts with an empty cache.
            var root = Path.Combine(Path.GetTempPath(), "w8a-example-" + Guid.NewGuid().ToString("N"));

            var first = Run(root, "hello");
            Assert.Contains("Page: StartPage, parameter: \"hello\"", first);
            Assert.Contains("List items: 170.75 x 50", first);
            Assert.Contains("Bar Month 4: value 60, left 305, top 0, height 200", first);
            Assert.Contains("from RetrievalFunction", first);

            var second = Run(root, "again");
            Assert.Contains("parameter: \"again\"", second);
            Assert.Contains("from FileCache", second);
            // Splitting on quotes puts the second quoted text at index 3. For example, 'parameter:
            // "hello" … "v"' gives v. The two runs must match there, which shows the second run
            // read what the first stored.
            Assert.Equal(first.Split('"')[3], second.Split('"')[3]);
        }
    }
}
