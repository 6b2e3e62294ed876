/*
 * Event data carrying one URL, fixed at construction; handlers can only read it.
 */
using System;

namespace Uniject
{
    public class UrlEventArgs : EventArgs
    {
        public UrlEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }
    }
}
