using System;
using System.IO;
using Xunit;

// The tests share the process's working directory, where the programs write their output.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Each test runs in a fresh working directory, removed afterwards.</summary>
    public abstract class Job : IDisposable
    {
        readonly string previous = Environment.CurrentDirectory;

        protected Job()
        {
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }

        /// <summary>Starts a program as its command line does.</summary>
        protected static void Run(Type program, params string[] args)
        {
            program.Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        public void Dispose()
        {
            var folder = Environment.CurrentDirectory;
            Environment.CurrentDirectory = previous;
            Directory.Delete(folder, true);
        }
    }
}
