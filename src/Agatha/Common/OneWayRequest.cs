namespace Agatha.Common
{
	/// <summary>
	/// A Request that expects no response.
	/// </summary>
	/// <remarks>
	/// Inherit from this class when no response from the server is required.
	/// </remarks>
    public abstract class OneWayRequest : Request
    {
    }
}
