/// <summary>
/// Interface to be implemented by anything that can be interrupted or shut down.
/// Have put it in an Interface to keep this to one method. Each Controller has different Destroy() calls. 
/// This is an attempt to have a common call. 
/// </summary>
public interface IInterruptible
{
    /// <summary>
    /// Called when an Activity needs to be ended abruptly. Implementers of this interface 
    /// should start the shutdown process and exit gracefully.
    /// </summary>
    void Interrupt();
}
