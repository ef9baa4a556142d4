/*
 * A file's path, name and creation time, as plain settable properties.
 */
using System;

namespace Windows8Accelerator.Core.Xaml.Storage
{
    public class FileInfo
    {
        public string Path { get; set; }

        public string Name { get; set; }

        public DateTimeOffset DateCreated { get; set; }
    }
}
