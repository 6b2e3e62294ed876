/*
 * Event arguments that carry a single success flag to handlers.
 */
using System;

public class SuccessArgs : EventArgs
{
    public bool Success;
    public SuccessArgs(bool success)
    {
        this.Success = success;
    }
}
