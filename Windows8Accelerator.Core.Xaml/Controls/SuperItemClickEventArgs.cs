/*
 * Event data carrying the clicked item as a plain object.
 */
using System;

namespace Windows8Accelerator.Core.Xaml.Controls
{
    public class SuperItemClickEventArgs : EventArgs
    {
        public object Item { get; set; }
    }
}
