namespace Windows8Accelerator.Core.Xaml.Storage
{
    public enum StorageLocation
    {
        Local,
        Roaming,
        Cache,
        Install,
        /// <summary>
        /// The path is absolute.
        /// </summary>
        External,
    }
}
